/*
 * Picks the UI language at start. A saved name under the key "Language" wins; otherwise the
 * device's system language is used. That name selects the language passed to SetLanguage, with
 * English for anything unlisted. A second split knows only Korean and English and swaps the title
 * and background. DefenceMode reads SysLanguage to choose Korean or English end-screen text.
 */
using UnityEngine;
using I2.Loc;
public class Language : MonoBehaviour 
{
	public static Language Instance;
    public GameObject SetLanguage_Ob;
    public string SysLanguage;

    public GameObject English_BackGround;
    public GameObject Korean_BackGround;

	void Awake ()
    {
        Instance = this;
	}

    void Start()
    {
        Ini_Language();
    }

    public void Ini_Language()
    {
        // With no saved key the system language decides; SystemLanguage.ToString() gives enum
        // names such as "Korean" or "ChineseTraditional", which the branches below compare
        // against.
        if (!ES2.Exists("Language"))
        {
            SysLanguage = Application.systemLanguage.ToString();
        }
        else
        {
            SysLanguage = ES2.Load<string>("Language");
        }

        if (SysLanguage == "Korean")
        {
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "Korean";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }
        else if (SysLanguage == "Spanish")
        {
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "Spanish";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }
        else if (SysLanguage == "Japanese")
        {
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "Japanese";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }
        else if (SysLanguage == "ChineseTraditional")
        {
            // ChineseTraditional is the only enum name mapped to a differently spelled language
            // name.
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "Chinese(Traditional)";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }
        else if (SysLanguage == "Chinese")
        {
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "Chinese";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }
        else if (SysLanguage == "German")
        {
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "German";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }
        else if (SysLanguage == "French")
        {
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "French";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }
        else if (SysLanguage == "Portuguese")
        {
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "Portuguese";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }
        else if (SysLanguage == "Russian")
        {
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "Russian";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }
        else if (SysLanguage == "Italian")
        {
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "Italian";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }
        else if (SysLanguage == "Polish")
        {
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "Polish";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }
        else if (SysLanguage == "Turkish")
        {
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "Turkish";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }
        else if (SysLanguage == "Arabic")
        {
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "Arabic";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }
        else if (SysLanguage == "Vietnamese")
        {
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "Vietnamese";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }
        else if (SysLanguage == "Thai")
        {
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "Thai";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }
        else if (SysLanguage == "Indonesian")
        {
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "Indonesian";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }
        else
        {
            // Any name not listed above, English included, ends here.
            SetLanguage_Ob.GetComponent<SetLanguage>()._Language = "English";
            SetLanguage_Ob.GetComponent<SetLanguage>().ApplyLanguage();
        }

        // Only Korean gets its own title and background; every other language, even one
        // SetLanguage applied above, shows the English title and background.
        if(SysLanguage == "Korean")
        {
            Change_UI_Korean();
        }
        else
        {
            Change_UI_English();
        }
        // Change_UI_English saves "English" for every non-Korean language, so the language shown
        // is saved again as the choice.
        ES2.Save(SysLanguage, "Language");
    }
    /// <summary>
    /// The title uses bracketed hex colour tags that NGUI's UILabel reads: the first words in the
    /// first colour, the rest in white.
    /// </summary>
    public void Change_UI_English()
    {
        ES2.Save("English", "Language");
        English_BackGround.SetActive(true);
        Korean_BackGround.SetActive(false);
        UI_HUDCombat.Instance.GameTitle_T.text = "[FF562F]ZOMBIE TOWN[FFFFFF] ONLINE";
    }
    /// <summary>
    /// Mirrors Change_UI_English with the Korean background and a Korean title that uses the same
    /// colour tags.
    /// </summary>
    public void Change_UI_Korean()
    {
        ES2.Save("Korean", "Language");
        English_BackGround.SetActive(false);
        Korean_BackGround.SetActive(true);
        UI_HUDCombat.Instance.GameTitle_T.text = "[FF562F]좀비 마을[FFFFFF] 온라인";
    }
}
