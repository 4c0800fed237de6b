/*
 * Runs a four-step tutorial once per save: Check_Tutorial stores the "Tutorial" key before
 * starting, so later calls skip it, and each button press hides the current message and shows the
 * next until the last press closes the tutorial.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	public static Tutorial Instance;
	public GameObject[] Massage_ob;
	public GameObject Button_Tutorial;
	public int TutorialStep;
	public bool OnTutorial;
	
	void Awake()
	{
		Instance = this;
	}

	public void Check_Tutorial()
	{
		if(!ES2.Exists("Tutorial"))
		{
			ES2.Save (true, "Tutorial");
			OnTutorial = true;
			Tutorial_Start();
		}
	}

	public void Tutorial_Start()
	{
		Button_Tutorial.SetActive (true);
		Massage_ob  [0].SetActive (true);
		TutorialStep = 0;
	}

	public void Press_TutorialButton ()
	{
		Massage_ob  [TutorialStep].SetActive (false);

		// Steps run 0 to 3, so Massage_ob needs at least four entries.
		if (TutorialStep < 3) {
				TutorialStep++;
				Massage_ob  [TutorialStep].SetActive (true);
		} else {
			Button_Tutorial.SetActive (false);
			OnTutorial = false;
		}
	}
}
