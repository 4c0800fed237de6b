/*
 * Gives other scripts one reachable object that quits the application.
 */
using UnityEngine;

public class ExitGame : MonoBehaviour
{
    public static ExitGame Instance;

	void Awake ()
    {
        Instance = this;
	}

    public void Exit_Game()
    {
        Application.Quit();
    }
}
