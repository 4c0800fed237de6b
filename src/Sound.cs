/*
 * Keeps the two volume sliders and their percentage labels in step with the saved settings
 * "BGM_Volumn" and "SoundFX_Volumn", and after each slider change asks SoundManager to reapply
 * volumes. Ini_Sound writes defaults for missing keys, so it must run before the Check_ or Change_
 * methods load them.
 */
using UnityEngine;

public class Sound : MonoBehaviour
{
	public static Sound Instance;
	public AudioSource BGM;

	public GameObject Sound_On_Ob;
	public GameObject Sound_Off_Ob;

	public UIScrollBar BGM_Bar;
	public UIScrollBar SoundFX_Bar;

	public UILabel BGM_T;
	public UILabel SoundFX_T;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		Check_Volumn_BGM();
		Check_Volumn_SoundFX();
	}

	//볼륨 조절
	public void Change_BGM()
	{
		// The slider value is saved, read back and shown as a truncated percent; 0.737 becomes
		// "73".
		ES2.Save(BGM_Bar.value, "BGM_Volumn");
		BGM_Bar.value = ES2.Load<float>("BGM_Volumn");
		BGM_T.text = string.Format("{0}", (int)(ES2.Load<float>("BGM_Volumn") * 100));
		// Sound_Set rereads both keys, so the save above must come first.
		SoundManager.Instance.Sound_Set();
	}

	public void Change_SoundFX()
	{		
		ES2.Save(SoundFX_Bar.value, "SoundFX_Volumn");
		SoundFX_Bar.value = ES2.Load<float>("SoundFX_Volumn");
		SoundFX_T.text = string.Format("{0}", (int)(ES2.Load<float>("SoundFX_Volumn") * 100));
		SoundManager.Instance.Sound_Set();
	}

	public void Check_Volumn_BGM()
	{
		BGM_Bar.value = ES2.Load<float>("BGM_Volumn");
		BGM_T.text = string.Format("{0}", (int)(ES2.Load<float>("BGM_Volumn") * 100));
	}

	public void Check_Volumn_SoundFX()
	{
		SoundFX_Bar.value = ES2.Load<float>("SoundFX_Volumn");
		SoundFX_T.text = string.Format("{0}", (int)(ES2.Load<float>("SoundFX_Volumn") * 100));
	}

	public void Ini_Sound()
	{
		//BGM		
		if (!ES2.Exists("BGM_Volumn"))
		{			
			// A first run defaults each setting to 0.5, shown as "50".
			ES2.Save(0.5f, "BGM_Volumn");			
		}

		BGM_T.text = string.Format("{0}", (int)(ES2.Load<float>("BGM_Volumn") * 100));
		BGM_Bar.value = ES2.Load<float>("BGM_Volumn");
		//SoundFX		
		if (!ES2.Exists("SoundFX_Volumn"))
		{			
			ES2.Save(0.5f, "SoundFX_Volumn");			
		}

		SoundFX_Bar.value = ES2.Load<float>("SoundFX_Volumn");
		SoundFX_T.text = string.Format("{0}", (int)(ES2.Load<float>("SoundFX_Volumn") * 100));
	}
}
