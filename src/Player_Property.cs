/*
 * Holds a player tag and color step values, reachable through a static Instance set in Awake.
 */
using UnityEngine;

public class Player_Property : MonoBehaviour {

	//宣告靜態
	public static Player_Property Instance;

	public string PlayerTag = "";

	public int CharacterBoundColorStep_Before;



	public int MyCharacterBoundColorStep;

	void Awake()
	{
		//讓靜態能被取得
		Instance = this;
	}
}
