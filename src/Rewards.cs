using UnityEngine;

public class Rewards : MonoBehaviour {

	//宣告靜態
	public static Rewards Instance;

	void Awake()
	{
		//讓靜態能被取得
		Instance = this;
	}

	/// <summary>
	/// Reads the saved coin total, adds the value and writes it back under the same key.
	/// </summary>
	public void Give_GameCoin(int value)
	{
		int check_Coin = ES2.Load<int>(ModuleMaster.Instance.Coin);
		check_Coin += value ;
		ES2.Save (check_Coin, ModuleMaster.Instance.Coin);
	}
}
