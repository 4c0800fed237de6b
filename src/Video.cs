/*
 * Keeps a static Instance; Open_Video closes the current window and shows the video popup with its
 * backdrop, and Go_Video opens URL externally and closes the window.
 */
using UnityEngine;

public class Video : MonoBehaviour
{
    public static Video Instance;
    public GameObject Video_Window;
    public string URL;
    void Awake()
    {
        Instance = this;
    }
    public void Open_Video() {

        ModuleMaster.Instance.Close_Window();

        UI_OutGame.Instance.BackGroundButton_Popup.SetActive(true);
        
        Video_Window.SetActive(true);
    }

    public void Go_Video() {

        Application.OpenURL(URL);
        ModuleMaster.Instance.Close_Window();
    }
}
