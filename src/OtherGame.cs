/*
 * Sets Instance in Awake and shows its pop-up on request. It also opens an external store page for
 * another game through Application.OpenURL.
 */
using UnityEngine;

public class OtherGame : MonoBehaviour {

	public OtherGame Instance;

	public GameObject OtherGame_HUD;
	public GameObject OtherGame_PopUp;


	void Awake () {
		Instance = this;
	}

	void Start () {
		Check_Mobile ();
	}
	
	public void Go_RaisingHeroes()
	{
		
		
		
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.ZenvoLin.Clicker");
		
		
	}

	void Check_Mobile()
	{
	}

	public void Open_OtherGame_PopUp()
	{
		OtherGame_PopUp.SetActive (true);
	}
}
