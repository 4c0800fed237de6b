/*
 * Adds an amount to the saved coin total, stored under the key ModuleMaster provides.
 */
using UnityEngine;

public class Rewards : MonoBehaviour {

	//宣告靜態
	public static Rewards Instance;

	void Awake()
	{
		//讓靜態能被取得
		Instance = this;
	}

	public void Give_GameCoin(int value)
	{
		int coin = ES2.Load<int>(ModuleMaster.Instance.Coin);
		coin += value ;
		ES2.Save (coin, ModuleMaster.Instance.Coin);
	}
}
