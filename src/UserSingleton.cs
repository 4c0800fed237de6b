/*
 * Keeps player settings and ownership flags in ES2 storage and exposes the last awakened component
 * as Instance. Awake reads the Character, Weapon and LevelStatusInCombat CSV tables, then creates
 * any missing ES2 keys with defaults. Start then pushes the stored values into the sensitivity
 * slider, the outline toggle and the name field. Most setup methods write a key only when it is
 * absent, so running them again keeps what the player has already chosen.
 */
using UnityEngine;
using System.Collections.Generic;
public class UserSingleton : MonoBehaviour {

    public bool LiveVersion;

    public int GameVersion;

    public static UserSingleton Instance;
	public UI_HUDCombat UI_HUDCombat;
    public GameObject MainCamera;
    public GameObject WeaponCamera;

    public GameObject UserName_Ob;
    public UILabel UserName_T;
    public string UserName_Ini;
     
    public UIScrollBar ControlSensitive_Bar;
    public UILabel ControlSensitive_T;
    public bool ChatWindow_On;  

    public bool DebugWindowOn;

    public bool OnCombat;

    public float RotationSpeed_Button;
    public float RotationSpeed_Touch_X;
    public float RotationSpeed_Touch_Y;
    public float RotationSpeed_Option;
    public float RotationSpeed_Option_Zoom;


    public int PlayerRank;

    public int WeaponType;

    public string PlayerTaged;

    public string PlayerTag;

    public GameObject OutLine_On_Ob;
    public GameObject OutLine_Off_Ob;


    public GameObject[] Player;

    public List<Dictionary<string, object>> Character;
    public List<Dictionary<string, object>> Weapon;
    public List<Dictionary<string, object>> LevelStatusInCombat;
    

    /// <summary>
    /// Instance is set before anything else so other scripts' Start can reach it; Parse_CSV must
    /// come before Setting_Ini because Human_Ini and Weapon_Ini walk the Character and Weapon
    /// lists.
    /// </summary>
    void Awake() {
		
        Instance = this;

        Parse_CSV();

        Setting_Ini();
    }
    void Start () {
        Check_ControlSensitive();
        Check_OutLine();
        Check_LiveVersion();
        Check_WritePlayerName_Ini();
    }
	
	/// <summary>
	/// Each frame, writes the Photon connection state into debug slot 17 of the combat HUD.
	/// </summary>
	void Update () {
        UI_HUDCombat.Instance.DisPlayDataName[17].text = "PhotonNetwork.connected";
        UI_HUDCombat.Instance.DisPlayData[17].text = string.Format("{0}", PhotonNetwork.connected);
    }

    public void Parse_CSV(){

        Character = CSVReader.Read("CSV/Character");
        Weapon = CSVReader.Read("CSV/Weapon");
        LevelStatusInCombat = CSVReader.Read("CSV/LevelStatusInCombat");
    }


    public void Setting_Ini(){

        Setting_Base();


        Human_Ini();
        Weapon_Ini();
    }
    
    /// <summary>
    /// Each block writes a default only when its key is absent.
    /// </summary>
    public void Setting_Base(){

        if (!ES2.Exists("RoomMakingType"))
        {
            ES2.Save("Random", "RoomMakingType");
        }
        if (!ES2.Exists("SecretRoom_B"))
        {
            ES2.Save(false, "SecretRoom_B");
        }
        if (!ES2.Exists("ManualRoomID"))
        {
            ES2.Save(string.Empty, "ManualRoomID");
        }
        if (!ES2.Exists("RoomTypeOrder"))
        {
            ES2.Save(0, "RoomTypeOrder");
        }

        if (!ES2.Exists("Gold"))
        {
            ES2.Save(0, "Gold");
         
        }

        if (!ES2.Exists("RotationSpeed_Option"))
        {
            // On first run 0.25 is saved and shown at once: the slider gets 0.25 and the label
            // shows "25".
            ES2.Save(0.25f, "RotationSpeed_Option");
            RotationSpeed_Option = ES2.Load<float>("RotationSpeed_Option");

            ControlSensitive_Bar.value = RotationSpeed_Option;
            ControlSensitive_T.text = string.Format("{0}", (int)(RotationSpeed_Option * 100));
        }
        else {

            RotationSpeed_Option = ES2.Load<float>("RotationSpeed_Option");
        }


        if (!ES2.Exists("OutLine_On"))
        {
            ES2.Save(false, "OutLine_On");
        }


        if (!ES2.Exists("OutLine_On"))
        {
            ES2.Save(false, "OutLine_On");
        }

    }

	void Human_Ini () {

		// Ini_Character marks the starting roster as granted. Once it is saved, this block never
		// runs again; the ownership loop after it runs on every setup, so new Character rows get
		// their keys.
		if(ES2.Exists("Ini_Character")){

        }else{
            ES2.Save(true, "Ini_Character");

            // The int overload excludes the maximum, so the human roll is 0 to 6 and the zombie
            // roll below is 16 to 21.
            int RandomHumanNum = Random.RandomRange(0, 7);


			string HumanOwnKey1 = "Human_Own_"+RandomHumanNum;
			ES2.Save(true, HumanOwnKey1);

            int RandomZombieNum = Random.RandomRange(16, 22);
            string HumanOwnKey2 = "Human_Own_" + RandomZombieNum;
            ES2.Save(true, HumanOwnKey2);

            if (!ES2.Exists("EquipHuman"))
			{ ES2.Save(RandomHumanNum, "EquipHuman"); }
            if (!ES2.Exists("EquipZombie"))
            { ES2.Save(RandomZombieNum, "EquipZombie"); }

            if(!ES2.Exists("SelectHuman"))
			{ ES2.Save(RandomHumanNum, "SelectHuman"); }
            if (!ES2.Exists("SelectZombie"))
            { ES2.Save(RandomZombieNum, "SelectZombie"); }
		}
        // Rows that already have a key are skipped, so the two random grants above stay true and
        // rows added later start from their Default_Own column.
        for (int i = 0; i < Character.Count; i++) {
            string key = "Human_Own_" + i;
            if (!ES2.Exists(key))
            {
                if ((string)Character[i]["Default_Own"] == "TRUE")
                {
                    ES2.Save(true, key);
                }
                else
                { ES2.Save(false, key); }
            }
        }
	}

    /// <summary>
    /// Compares names in Player[0] up to Player[99] and returns the first match; with no match it
    /// returns Player[0].
    /// </summary>
    public GameObject FinePlayerGameObject(string value)
    {
        for (int i = 0; i < 100; i++)
        {
            if (Player[i].name == value)
            {
                return Player[i];
            }
        }
        return Player[0];
    }






	public void Weapon_Ini() {

        // Each Equip slot takes the index of the first row of its Type while the slot is still
        // empty; once saved, later rows of that Type are skipped. Example: Main rows at 2 and 5
        // give Equip_1 = 2.
        for (int i = 0; i < Weapon.Count; i++) {


            string key;


            key = "Weapon_Own_" + i;
            if (!ES2.Exists(key))
            {
                if ((string)Weapon[i]["Default_Own"] == "TRUE")
                {
                    ES2.Save(true, key);
                }
                else
                { ES2.Save(false, key); }
            }


            if (!ES2.Exists("Equip_1") && (string)Weapon[i]["Type"] == "Main")
            {
                ES2.Save(i, "Equip_1"); 
            }
            if (!ES2.Exists("Equip_2") && (string)Weapon[i]["Type"] == "Secondary")
            {
                ES2.Save(i, "Equip_2"); 
            }
            if (!ES2.Exists("Equip_3") && (string)Weapon[i]["Type"] == "Sniper")
            {
                ES2.Save(i, "Equip_3"); 
            }
            // A Melee row at index 0 is never chosen, so Equip_4 gets the first Melee row from
            // index 1 on.
            if (!ES2.Exists("Equip_4") && (string)Weapon[i]["Type"] == "Melee" && i != 0)
            {

                ES2.Save(i, "Equip_4");
                
            }

           

        }
        
        
    }

    /// <summary>
    /// Runs setup again when the stored GameVersion is missing or lower than this component's
    /// GameVersion; since setup only adds absent keys, stored choices survive and new CSV rows get
    /// keys.
    /// </summary>
    public void Check_Default() {

        if (!ES2.Exists("GameVersion"))
        {
            ES2.Save(GameVersion, "GameVersion");
            Setting_Ini();
        }
        else if (ES2.Load<int>("GameVersion") < GameVersion) {
            ES2.Save(GameVersion, "GameVersion");
            Setting_Ini();
        }
    }

    public bool Check_PlayerName_Exist() {

        // Returns false only on a live build that has no saved PlayerName, and in that case shows
        // the name entry object.
        if (Instance.LiveVersion && !ES2.Exists("PlayerName"))
        {
            UserName_Ob.SetActive(true);
            return false;
        }
        else {
            return true;
        }
    }

    public void Confirm_PlayerName() {
        // UserName_Ini holds the label text captured in Start, so leaving the field unchanged, or
        // leaving either of the two prompt texts, shows a message and saves nothing.
        if (UserName_Ini == UserName_T.text)
        {
            Massage.Instance.Do_CenterMassage_Up("M_WriteUserName", Color.white);
        }
        else 
        {
            string UserName_Check = UserName_T.text;

            if (UserName_Check == "여기에 게임에서 사용할 이름을 입력하세요" || UserName_Check == "Enter the name you want to use in the game here")
            {
                Massage.Instance.Do_CenterMassage_Up("M_WriteUserName", Color.white);
            }
            else 
            {
                // Only here is PlayerName saved; the name window then closes and the daily event
                // check runs.
                ES2.Save(UserName_Check, "PlayerName");

                PlayerController_Z.Instance.PlayerStatus_ini();

                UserName_Ob.SetActive(false);

                StartPopUp.Instance.Check_Event_Daily();
                Massage.Instance.CenterMassageTime_Up = 0.0f;
            }
           
        }
    }

    public void Change_ControlSensitive()
    {
        RotationSpeed_Option = ControlSensitive_Bar.value;
        ES2.Save(RotationSpeed_Option, "RotationSpeed_Option");
        // The cast truncates: a value of 0.257 is shown as "25".
        ControlSensitive_T.text = string.Format("{0}", (int)(RotationSpeed_Option * 100));
    
    }

    public void Check_ControlSensitive() {

        RotationSpeed_Option = ES2.Load<float>("RotationSpeed_Option");

        ControlSensitive_Bar.value = RotationSpeed_Option;
        ControlSensitive_T.text = string.Format("{0}", (int)(RotationSpeed_Option * 100));

    }

    public void OutLine_On() {

        // Both toggles raise MyCharacterBoundColorStep by one, whichever way the outline turns.
        Player_Property.Instance.MyCharacterBoundColorStep += 1;

        ES2.Save(true, "OutLine_On");
        OutLine_On_Ob.SetActive(true);
        OutLine_Off_Ob.SetActive(false);
    }

    public void OutLine_Off()
    {
        Player_Property.Instance.MyCharacterBoundColorStep += 1;

        ES2.Save(false, "OutLine_On");
        OutLine_On_Ob.SetActive(false);
        OutLine_Off_Ob.SetActive(true);
    }

    public void Check_OutLine()
    {

        // Reads the flag that Setting_Base guarantees exists and shows the matching toggle object.
        if (ES2.Load<bool>("OutLine_On"))
        {
            OutLine_On_Ob.SetActive(true);
            OutLine_Off_Ob.SetActive(false);
        }
        else {
            OutLine_On_Ob.SetActive(false);
            OutLine_Off_Ob.SetActive(true);
        }
    }




    public void Check_LiveVersion() {
        if (LiveVersion)
        {

        }
        else {

        }
    }


    public void Check_WritePlayerName_Ini() {
        // Captures the label's text at Start as the baseline Confirm_PlayerName rejects.
        UserName_Ini = UserName_T.text; 
    }



    
}
