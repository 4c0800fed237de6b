using UnityEngine;

/// <summary>
/// Opens, one at a time, the pop-ups whose condition holds.
/// </summary>
public class ConditionPopUp : MonoBehaviour {

	public static ConditionPopUp Instance;

	void Awake(){
		Instance = this;
	}

	void Start(){
		Check_Next();
	}

	/// <summary>
	/// The level reward window opens while the saved level is above the level last rewarded, which is
	/// then moved up, so each level is paid once.
	/// </summary>
	public void Check_Next(){
		if(ES2.Load<int>("PlayerLevel") > ES2.Load<int>("PlayerLevel_Before")){
			PlayerLevel.Instance.Check_Rewards();
			ES2.Save(ES2.Load<int>("PlayerLevel"), "PlayerLevel_Before");
			UI_OutGame.Instance.BackGroundButton_Popup.SetActive(true);
			PlayerLevel.Instance.PopUpWindow.SetActive(true);
		}
	}
}
