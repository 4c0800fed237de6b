using UnityEngine;

public class Achivement : MonoBehaviour {

	public static Achivement Instance;

	void Awake(){
		Instance = this;
	}

	public void Betrue_Kill_Achivement(){
		// The result of the report is ignored, as Rank ignores its board's.
		Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER", 100.0, success => { return; });
	}
}
