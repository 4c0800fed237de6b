using UnityEngine;

public class StartPopUp : MonoBehaviour
{
	public static StartPopUp Instance;

	public GameObject[] StartPopUp_Ob;
	public int StartPopUp_Ob_Count;
	public int StartPopUpOrder;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		Check_Event_Daily();
	}
	
	/// <summary>
	/// Shows at most one pop-up per day, in sequence, and only after a player name exists.
	/// </summary>
	public void Check_Event_Daily() 
	{
		if (!ES2.Exists ("PlayerName")) {
			return;
		}
		
		if (!ES2.Exists("StartPopUpOrder")) {
			ES2.Save (0, "StartPopUpOrder"); 
			ES2.Save ("00", "didReviewTimeDay"); 
			StartPopUp_Ob[0].SetActive(true);
		} else { 
			StartPopUpOrder = ES2.Load<int>("StartPopUpOrder");
			StartPopUp_Ob_Count = StartPopUp_Ob.Length;

			// Compares the whole date, so only today counts as already shown.
			if (System.DateTime.Now.ToString ("yyyyMMdd") != ES2.Load<string> ("didReviewTimeDay") && StartPopUpOrder < StartPopUp_Ob_Count) {
				StartPopUp_Ob[StartPopUpOrder].SetActive(true);
			}
		}
	}

	/// <summary>
	/// Moves to the next pop-up and stamps today's date so no more pop-ups appear today.
	/// </summary>
	public void Plus_StartPopUpOrder()
	{
		StartPopUpOrder = ES2.Load<int>("StartPopUpOrder");
		StartPopUpOrder ++;

		ES2.Save (StartPopUpOrder, "StartPopUpOrder"); 
		string TimeDay = System.DateTime.Now.ToString("yyyyMMdd");
		ES2.Save (TimeDay, "didReviewTimeDay");
	}	
}
