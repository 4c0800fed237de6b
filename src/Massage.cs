/*
 * Shows on-screen text messages for a limited time. Each of the six labels has a countdown that a
 * Do_ method starts and that Check_Massage, called every frame from Update, lowers and uses to
 * show or hide the label. Each Do_ method sets the label's localization term and color, then
 * starts its timer, and all of them do nothing while the tutorial is active. The two Up labels
 * also go back to local origin when triggered and drift upward during their first moments on
 * screen. Instance is set in Awake, and callers reach the component through it.
 */
using UnityEngine;

public class Massage : MonoBehaviour {
	public static Massage Instance;

	/// <summary>
	/// Durations in seconds. Up and Up_Small are read as set in the Inspector, while the other four
	/// are overwritten by the duration passed to their Do_ method.
	/// </summary>
	public float CenterMassageTime_Normal_Set;
	public float CenterMassageTime_Up_Set;
	public float CenterMassageTime_Small_Set;
	public float CenterMassageTime_Up_Small_Set;
	public float CenterMassageTime_Massage_Top_Set;
	public float CenterMassageTime_Massage_Bottom_Set;
	
	/// <summary>
	/// Upward drift speeds in local units per second for the two Up labels.
	/// </summary>
	public float CenterMassageTime_Up_Range;
	public float CenterMassageTime_Up_Small_Range;
	
	public UILabel CenterMassage_Normal;
	public UILabel CenterMassage_Up;
	public UILabel CenterMassage_Small;
	public UILabel CenterMassage_Up_Small;
	
	public UILabel Massage_Top;
	public UILabel Massage_Bottom;

	/// <summary>
	/// Remaining seconds for each label. After expiry they keep counting below zero, so the label
	/// stays hidden until a Do_ call sets the timer again.
	/// </summary>
	private float CenterMassageTime_Normal;
	public float CenterMassageTime_Up;
	private float CenterMassageTime_Small;
	private float CenterMassageTime_Up_Small;
	private float CenterMassageTime_Massage_Top;
	private float CenterMassageTime_Massage_Bottom;

	void Awake () {
		Instance = this;
	}

	// Update is called once per frame
	void Update () {

		Check_Massage ();
	
	}

	/// <summary>
	/// All six timers drop by the frame time before any of them is tested, so a label started with
	/// duration d stays visible for about d seconds.
	/// </summary>
	public void Check_Massage()
	{
		CenterMassageTime_Normal -= Time.deltaTime;
		CenterMassageTime_Up -= Time.deltaTime;
		CenterMassageTime_Small -= Time.deltaTime;
		CenterMassageTime_Up_Small -= Time.deltaTime;
		CenterMassageTime_Massage_Top -= Time.deltaTime;
		CenterMassageTime_Massage_Bottom -= Time.deltaTime;
		
		if (CenterMassageTime_Normal > 0f) 
		{
			CenterMassage_Normal.gameObject.SetActive(true);


		} else {
			CenterMassage_Normal.gameObject.SetActive(false);
		}
		
		
		// The label drifts only while more than 4.7 seconds remain. With CenterMassageTime_Up_Set
		// = 5 and a range of 100, it rises for 0.3 s, about 30 units, then holds still until zero.
		// With a Set of 4.7 or less it never moves.
		if (CenterMassageTime_Up > 4.7f) 
		{
			
			CenterMassage_Up.gameObject.SetActive(true);
			CenterMassage_Up.gameObject.transform.localPosition += new Vector3 (0f,CenterMassageTime_Up_Range*Time.deltaTime,0f);

		}
		else if (CenterMassageTime_Up > 0f) 
		{
			CenterMassage_Up.gameObject.SetActive(true);

		}
		else {
			CenterMassage_Up.gameObject.SetActive(false);
		}
		
		
		
		
		if (CenterMassageTime_Small > 0f) 
		{
			CenterMassage_Small.gameObject.SetActive(true);
			
			
		} else {
			CenterMassage_Small.gameObject.SetActive(false);
		}
		
		
		if (CenterMassageTime_Up_Small > 4.7f) {
			
			CenterMassage_Up_Small.gameObject.SetActive (true);
			CenterMassage_Up_Small.gameObject.transform.localPosition += new Vector3 (0f, CenterMassageTime_Up_Small_Range * Time.deltaTime, 0f);
			
		} else if (CenterMassageTime_Up_Small > 0f) {
			CenterMassage_Up_Small.gameObject.SetActive (true);
			
		} else {
			CenterMassage_Up_Small.gameObject.SetActive (false);
		}
		
		
		if (CenterMassageTime_Massage_Top > 0f) {
			Massage_Top.gameObject.SetActive (true);
			
		} else {
			Massage_Top.gameObject.SetActive (false);
		}
		
		if (CenterMassageTime_Massage_Bottom > 0f) {
			Massage_Bottom.gameObject.SetActive (true);
			
		} else {
			Massage_Bottom.gameObject.SetActive (false);
		}
		
	}
	
	/// <summary>
	/// The massage argument is a term key handed to the I2 Localize component, not display text.
	/// The Time parameter hides UnityEngine.Time inside this method.
	/// </summary>
	public void Do_CenterMassage_Normal (string massage, float Time,Color color) {

		if (Tutorial.Instance.OnTutorial == true) {
			return;		
		}
		CenterMassage_Normal.GetComponent<I2.Loc.Localize> ().SetTerm(massage);
		 CenterMassage_Normal.color= color;
		// The passed duration replaces the _Set value and the timer starts from it. Calling again
		// while the label is shown restarts the countdown.
		CenterMassageTime_Normal_Set = Time;
		CenterMassageTime_Normal = CenterMassageTime_Normal_Set;



	}
	
	public void Do_CenterMassage_Up (string massage,Color color) {
		if (Tutorial.Instance.OnTutorial == true) {
			return;		
		}
		
		CenterMassage_Up.GetComponent<I2.Loc.Localize> ().SetTerm(massage);
		 CenterMassage_Up.color= color;

		// Unlike the Normal, Small, Top and Bottom variants, this duration comes from the
		// Inspector field. The position reset restarts the upward drift from the origin on every
		// call.
		CenterMassageTime_Up = CenterMassageTime_Up_Set;
		CenterMassage_Up.gameObject.transform.localPosition = new Vector3 (0f, 0f, 0f);

	}
	
	public void Do_CenterMassage_Small (string massage, float Time,Color color) {
		if (Tutorial.Instance.OnTutorial == true) {
			return;		
		}
		CenterMassage_Small.GetComponent<I2.Loc.Localize> ().SetTerm(massage);
		 CenterMassage_Small.color= color;
		CenterMassageTime_Small_Set = Time;
		CenterMassageTime_Small = CenterMassageTime_Small_Set;
		
	}
	
	public void Do_CenterMassage_Up_Small (string massage ,Color color) {
		if (Tutorial.Instance.OnTutorial == true) {
			return;		
		}
		
		CenterMassage_Up_Small.GetComponent<I2.Loc.Localize> ().SetTerm(massage);
		 CenterMassage_Up_Small.color= color;

		CenterMassageTime_Up_Small = CenterMassageTime_Up_Small_Set;
		
		CenterMassage_Up_Small.gameObject.transform.localPosition = new Vector3 (0f, 0f, 0f);
	}


	
	public void Do_Massage_Top (string massage, float Time,Color color) {
		if (Tutorial.Instance.OnTutorial == true) {
			return;		
		}
		Massage_Top.GetComponent<I2.Loc.Localize> ().SetTerm(massage);
		 Massage_Top.color= color;
		CenterMassageTime_Massage_Top_Set = Time;
		CenterMassageTime_Massage_Top = CenterMassageTime_Massage_Top_Set;
		
	}
	
	
	
	public void Do_Massage_Bottom (string massage, float Time,Color color) {
		if (Tutorial.Instance.OnTutorial == true) {
			return;		
		}

		Massage_Bottom.GetComponent<I2.Loc.Localize> ().SetTerm(massage);
		 Massage_Bottom.color= color;
		CenterMassageTime_Massage_Bottom_Set = Time;
		CenterMassageTime_Massage_Bottom = CenterMassageTime_Massage_Bottom_Set;
		
	}
}
