/*
 * Keeps a kill count, reports it to a leaderboard through Unity's Social API, and can open the
 * leaderboard UI or load its scores into a text string. Add_LeaderBoard_KillCount raises the count
 * and reports it at once, while Go_Rank reports the current count before showing the UI.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.BasicApi;

public class Rank : MonoBehaviour {



	public static Rank Instance;
	public GameObject Rank_Go;
	/// <summary>
	/// Not saved, so each new instance starts again from zero.
	/// </summary>
	private int KillCount = 0;
	public string myScores_s ="";

	// Use this for initialization
	void Awake () {
		Instance = this ;
	}
	void Start () {
		Rank_Go.SetActive (true);
	}
	
	public void Go_Rank()
	{
		Social.ReportScore (KillCount,"LEADERBOARD_ID_PLACEHOLDER",success => { return; });
		Social.ShowLeaderboardUI();//排行榜
	}
	

	public void Send_LeaderBoard_KillCount()
	{
		string leaderBoard = "LEADERBOARD_ID_PLACEHOLDER";
		Social.ReportScore (KillCount, leaderBoard, success => 
		                   {  return;});
	}

	public void Get_LeaderBoard_KillCount()
	{
		string leaderBoard = "LEADERBOARD_ID_PLACEHOLDER";
		Social.LoadScores(leaderBoard, scores =>
		                  {
			if (scores.Length > 0) {
				Debug.Log ("Got " + scores.Length + " scores");
				string myScores = "Leaderboard:\n";
				foreach (IScore score in scores)
					myScores += "\t" + score.userID + " " + score.formattedValue + " " + score.date + "\n";
				Debug.Log (myScores);
				// Only replaced when scores arrive, so an empty result keeps the previous text.
				myScores_s = myScores ;
			}else {
				Debug.Log ("No scores loaded");
			}
			return;
		});
	}



	public void Add_LeaderBoard_KillCount()
	{
		KillCount ++;
		Send_LeaderBoard_KillCount ();
	}
}
