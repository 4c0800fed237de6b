using UnityEngine;
using System.Collections.Generic;

public class PlayerLevel : MonoBehaviour {



	//宣告靜態
	public static PlayerLevel Instance;

	public GameObject PopUpWindow;
	public List<Dictionary<string,object>> LevelCSV = new List<Dictionary<string,object>> ();
	public int Reward_Count = 0;
	public UILabel Reward_Count_T;


	void Awake()
	{
		//讓靜態能被取得
		Instance = this;
		Parse_CSV ();
		Ini_LevelEXP ();
	}
	public void Parse_CSV()
	{
		LevelCSV = CSVReader.Read("CSV/Level"); 
	}

	public void Ini_LevelEXP()
	{
		// Seeds defaults on first run, so the ES2.Load calls elsewhere always find these keys.
		if(!ES2.Exists("PlayerLevel"))
		{
			ES2.Save(1,"PlayerLevel");
		}
		if(!ES2.Exists("PlayerLevel_Before"))
		{
			ES2.Save(1,"PlayerLevel_Before");
		}
		if(!ES2.Exists("PlayerEXP"))
		{
			ES2.Save(0,"PlayerEXP");
		}
	}
	/// <summary>
	/// Level is the 1-based index of the first row whose EXP threshold is above the total. With
	/// thresholds 100 and 250, a total of 120 gives level 2. A total that reaches every threshold
	/// gives the level after the last row.
	/// </summary>
	public void GetEXP(int value)
	{
		int playerEXP_L = ES2.Load<int>("PlayerEXP");
		playerEXP_L += value;
		ES2.Save(playerEXP_L,"PlayerEXP");
		int check_L = LevelCSV.Count + 1;
		for (int i = 0; i < LevelCSV.Count; i++) {
			if(playerEXP_L < (int)LevelCSV[i]["EXP"]){
				check_L = i + 1;
				break ;
			}
		}
		if(check_L != ES2.Load<int>("PlayerLevel"))
		{
			ES2.Save(check_L,"PlayerLevel");
		}
	}
	/// <summary>
	/// Adds the Rewards of rows from PlayerLevel_Before-1 up to PlayerLevel-2. Going from level 2
	/// to 4 adds rows 1 and 2. Reward_Count is never reset here, so repeated calls keep adding to
	/// it.
	/// </summary>
	public void Check_Rewards()
	{
		for (int i = ES2.Load<int>("PlayerLevel_Before") - 1 ; i < ES2.Load<int>("PlayerLevel") - 1; i++) {
			Reward_Count += (int)LevelCSV[i]["Rewards"];
		}
		Reward_Count_T.text = string.Format ("{0}" , Reward_Count);
	}
	/// <summary>
	/// Adds the pending total to the saved coins, then closes this window and moves to the next
	/// queued popup.
	/// </summary>
	public void Get_Rewards()
	{
		int coin = ES2.Load<int>(ModuleMaster.Instance.Coin);
		coin += Reward_Count;
		ES2.Save (coin, ModuleMaster.Instance.Coin);
		ModuleMaster.Instance.Close_Window ();
		ConditionPopUp.Instance.Check_Next();

	}
}
