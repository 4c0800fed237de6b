/*
 * Runs the lobby and in-match HUD as a scene singleton. Each frame, Update reads touch, joystick
 * and keyboard input and writes a movement vector and speed into PlayerController_Z.Instance,
 * gated by that controller's Step_InPlayer stage. MainScene, EnterRoom and PlayComBat switch whole
 * groups of widgets for the lobby, spectating and fighting layouts, and set Step_InRoom to 1, 2
 * and 3. The remaining methods are button handlers: weapon slots read equipped ids saved through
 * ES2, room buttons create Photon rooms or save a GameMode and reload the combat scene, and local
 * timers drive the hit, damage and direction indicators.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;


/// <summary>
/// Awake publishes this component through the static Instance, so other scripts reach the HUD
/// without a reference. A second copy in a scene would replace the first.
/// </summary>
public class UI_HUDCombat : MonoBehaviour {
	public static UI_HUDCombat Instance;
	/// <summary>
	/// Until something sets Started, Update only merges the attack flags and skips all movement,
	/// rotation and HUD timing.
	/// </summary>
	public bool Started;
	public CharacterAssetPrefabs CharacterAssetPrefabs;
	public Transform Stick;
	public GameObject MovePad;
	public Camera UICamera;
	/// <summary>
	/// True while no finger owns the rotation area. Rotation clears it when a touch begins on a
	/// Rotation-tagged collider, and sets it again when that touch ends or when no fingers are
	/// down.
	/// </summary>
	public bool RotationButtonDown_First = true;
	public Transform TouchForRotaion;
	public UISlider HPBar;
	public UILabel HPTEXT;
	public string RoomName;
	/// <summary>
	/// AttackButtonDown is recomputed at the start of every Update as the OR of the PC and mobile
	/// flags, so writing to it directly lasts less than a frame.
	/// </summary>
	public bool AttackButtonDown;
	public bool AttackButtonDown_PC;
	public bool AttackButtonDown_Mobile;
	public bool MoveButtonDown;
	public bool JumpButtonDown;
	public bool UpButtonDown;
	public bool DownButtonDown;
	/// <summary>
	/// Input_X and Input_Y hold the last screen position of the rotating finger. TouchMove_X and
	/// TouchMove_Y hold the per-frame change from that position.
	/// </summary>
	public float Input_X;
	public float Input_Y;
	public float TouchMove_X;
	public float TouchMove_Y;
	/// <summary>
	/// TouchID is the 1-based position in Input.touches of the touch that owns rotation, or -1 when
	/// no touch owns it.
	/// </summary>
	public int TouchID;
	/// <summary>
	/// AimSize is the crosshair spread, clamped to 0 through 40. Each arm sits 8 plus this value
	/// from the centre.
	/// </summary>
	public float AimSize;
	public Transform CrossAim_Right;
	public Transform CrossAim_Left;
	public Transform CrossAim_Up;
	public Transform CrossAim_Down;
	public GameObject Point;
	public GameObject CrossAim;
	public GameObject RoundAim;
	public GameObject Dead;
	/// <summary>
	/// DeadDisplayTime is counted down by CheckTime, and CheckHit shows Dead only while it is above
	/// zero. Nothing in this class raises it.
	/// </summary>
	public float DeadDisplayTime;
	public float DeadDisplayTime_Set;
	public GameObject DamagedDirection_Ob;
	/// <summary>
	/// Do_DamagedDirection restarts this timer from DamagedDirectionDisplayTime_Set. The indicator
	/// shows while the timer is at or above zero.
	/// </summary>
	public float DamagedDirectionDisplayTime;
	public float DamagedDirectionDisplayTime_Set;
	public GameObject DamageDisplay_Ob;
	/// <summary>
	/// DamagedDisplayTime counts down in CheckTime, and DamageDisplayTime blinks the overlay in
	/// 0.2-second bands of it.
	/// </summary>
	public float DamagedDisplayTime;
	public float DamagedDisplayTime_Set;
	/// <summary>
	/// Move rebuilds this vector from zero every frame before handing it to the controller.
	/// </summary>
	private Vector3 RunVector;
	public GameObject Hit_Text_Ob;
	public UILabel Hit_Text_T;
	/// <summary>
	/// Slot indices 0 to 3 match the ES2 keys Equip_1 to Equip_4, both here and in
	/// Ini_Weapon_Image.
	/// </summary>
	public GameObject[] WeaponSlot;
	public UISprite[] WeaponSlot_Image;
	public GameObject[] WeaponImageBackGround_ShouldbeEquip;
	public UILabel Ammo_T;
	
	public GameObject PopUp_HUD;
	public GameObject PopUp_Score;
	public bool OnPopUpScore;
	public GameObject Ateam_You;
	public GameObject Bteam_You;
	public GameObject Ateam_You_InPopUp;
	public GameObject Bteam_You_InPopUp;
	public int Score_Ateam_int;
	public int Score_Bteam_int;
	
	public UILabel Score_Ateam_InHUD;
	public UILabel Score_Ateam;
	public UILabel[] Rank_Ateam;
	public UILabel[] Name_Ateam;
	public UILabel[] Kill_Ateam;
	
	public UILabel Score_Bteam_InHUD;
	public UILabel Score_Bteam;
	public UILabel[] Rank_Bteam;
	public UILabel[] Name_Bteam;
	public UILabel[] Kill_Bteam;
	
	public int Score_Alive_int;
	public UILabel Score_Alive_InHUD;
	
	
	
	
	public UILabel KillCount;
	public UILabel DeadCount;
	public UILabel AssistCount;
	public UILabel BlueTeamKill_InView;
	public UILabel RedTeamKill_InView;
	public UILabel LeaveTime_InZombie;
	
	public GameObject InCombat_2Team;
	public GameObject Viewing_2Team;
	public GameObject DeadDisplay;
	public UILabel Player_KillMe;
	public UILabel Distance_KillMe;
	public UISprite Face_KillMe;
	public UISprite Face_KillMe_Zombie;
	public UISprite Weapon_KillMe;
	public UITextList TextList;
	public UIInput mInput;
	public UILabel UserList_T;
	public UILabel UserList_Sort_T;
	
	public GameObject Aim;
	public GameObject RotationButton;
	public GameObject CenterMassage;
	public GameObject PopUpBackGround;
	public GameObject ManualRoom;
	public GameObject JoinManualRoom;
	public GameObject Scope;
	public GameObject ZombieFull;
	
	public GameObject Face;
	public GameObject PC_CombatStatus;
	public GameObject PC_NormalStatus;
	public GameObject PlayerInRoom;
	
	public GameObject PlayerScore;
	public GameObject Score;
	public GameObject TwoTeam;
	public GameObject Survival;
	public GameObject Defence;
	public GameObject Title;
	public GameObject StartPopUp;
	public GameObject Exit;
	public GameObject Setting;
	public GameObject ShowDebug;
	public GameObject Chat;
	public GameObject SocialMotion;
	public GameObject ChatWindow;
	public GameObject SkillButton;
	public GameObject SkillButton_Normal;
	public GameObject SkillButton_Zombie;
	public GameObject DebugWindow;
	public GameObject MoveButton;
	public GameObject MoveBackGround;
	public GameObject MoveStickInCombat;
	public GameObject MoveBackGroundInCombat;
	public GameObject MoveStickInShowTime;
	public GameObject MoveBackGroundInShowTime;
	public GameObject MoveStickZombie;
	public GameObject MoveBackGroundZombie;
    public GameObject OutGame_HUD_BottomLeft;

	public GameObject ChangeWeapon;
	public GameObject PlayButton;
	public GameObject CharacterSelectButton;
	public GameObject PlayDirect;
	public GameObject EnterButton;
	public GameObject FindRoomButton;
	public GameObject FindRoomWindow;
	public GameObject ViewMassage;
	public GameObject Confirm_GameEnd;
	public GameObject FreeReward;
	public GameObject OutGame_HUD;
	public GameObject Jump;
	public GameObject AttackButton;
	public GameObject Jump_Normal;
	public GameObject AttackButton_Zombie;
	public GameObject UP_Ob;
	public GameObject Down_Ob;
	public GameObject Arrow;
	public GameObject Zoom;
    public GameObject OutGame_HUD_BottomRight;

	/// <summary>
	/// The Set_*_UIButton loops index entries 0 to 8 of these three arrays together, so each array
	/// needs at least nine elements.
	/// </summary>
	public GameObject[] Viewing_UIButton;
	public GameObject[] Human_UIButton;
	public GameObject[] Zombie_UIButton;
	public UILabel[] RoomDataName;
	public UILabel[] RoomData;
	public UILabel[] PersonalDataName;
	public UILabel[] PersonalData;
	public UILabel[] DisPlayDataName;
	public UILabel[] DisPlayData;
	public string[] RoomData_String;
	public string[] PersonalData_String;
	
	public bool SecretRoom_B;

	public int RoomNameHere;
	public UILabel Defence_RoomCount_T;
	public UILabel HvsH_RoomCount;
	public UILabel HvsZ_RoomCount;
	public UILabel ZvsZ_RoomCount;
	public GameObject SecretRoomIcon;
	public UILabel ManualRoomID;
	public UILabel ManualRoomID_Join;

	public GameObject ButtonBackGroundDefence;
	public GameObject ButtonBackGroundHvsH;
	public GameObject ButtonBackGroundHvsZ;
	public GameObject ButtonBackGroundZvsZ;

	public UILabel WaitingTime_Comment;
	public UILabel WaitingTime_Value;
	public UILabel TimeToEnd;
	public UILabel Ready;
	public UILabel Playing;

	public UILabel Centermassage_Up;
	public float CenterMassageTime;
	public float CenterMassageTime_Set;
	public UILabel Centermassage_Up_Small;
	public float CenterMassageTime_Small;
	public float CenterMassageTime_Set_Small;
	public UILabel CenterMassage_Normal;
	public float CenterMassageTime_Normal;
	public float CenterMassageTime_Normal_Set;

	public UISprite PlayerFace;
	public UISprite ZombieFace;
	public GameObject ZombieFace_BackGround;
	/// <summary>
	/// Zoom_b is true while the view is zoomed in or zooming in. ZoomInOut_C re-reads it inside its
	/// loops, so a second press during an animation makes the running coroutine exit at its next
	/// step.
	/// </summary>
	public bool Zoom_b;

	/// <summary>
	/// Rotation writes a different step marker here on each branch it takes. Nothing in this class
	/// reads the value.
	/// </summary>
	public int test;

	public UILabel Reward_GameOver_T;
	public GameObject Reward_GameOver_Icon;
	public GameObject GameOver_Ob;
	public GameObject GameOver_Sprite;
	public UILabel Top_GameOver_T;
	public UILabel Middle_GameOver_T;
	public UILabel Bottom_GameOver_T;
	public GameObject GameOver_Gold;

	public GameObject GameQuit;
	public GameObject AppQuit;
	public GameObject ViewingModeMassage;
	public GameObject ViewingModeMassage_Des;

	public UILabel GameTitle_T;

	/// <summary>
	/// These fields hold the starting text of the two room-ID labels, captured at Start. The
	/// confirm methods refuse to proceed while a label still shows that text.
	/// </summary>
	public string RoomName_Make_Ini;
	public UILabel RoomName_Make_Ini_T;
	public string RoomName_Join_Ini;
	public UILabel RoomName_Join_Ini_T;

	void Awake(){
		Instance = this;
	} 
	// Use this for initialization
	void  Start (){
		Welcome_Massage();
		Check_Writeroomname_Ini();
	}
	
	// Update is called once per frame
	void  Update (){
		Check_AttackButton();
		
		if(!Started){
			return;
		}
		// PlayerController_Z.Instance is read without a check, so that controller must exist once
		// Started is true.
		if(PlayerController_Z.Instance.Step_InPlayer < 2){
			return;
		}
		Move();
		Rotation();
		// Only exactly stage 2 refreshes the Ready and Playing labels. At stage 3 and above they
		// keep whatever was last set.
		if(PlayerController_Z.Instance.Step_InPlayer == 2){
			Check_Viewing();
		}
		if(PlayerController_Z.Instance.Step_InPlayer < 3){
			return;
		}
		Equip();
		CheckTime();
		Attack();
		Key_Jump();
		CheckAimSize();
		CheckHit();
		CheckDamaged();
		DamageDisplayTime();
		Time_DisPlay();
	}

	public void Check_AttackButton(){
		if(AttackButtonDown_PC || AttackButtonDown_Mobile){
			AttackButtonDown = true;
		} else {
			AttackButtonDown = false;
		}
	}

	/// <summary>
	/// Only the zombie mode switches between Ready and Playing, based on r_oncombat. The other
	/// three known modes just keep Ready visible, and an unrecognized mode string changes nothing.
	/// </summary>
	public void Check_Viewing(){
		if(Room_Property.Instance.r_mode == "defence"){
			Ready.gameObject.SetActive(true);
		} else if(Room_Property.Instance.r_mode == "teambattle") {
			Ready.gameObject.SetActive(true);
		} else if(Room_Property.Instance.r_mode == "zombie") {
			if(Room_Property.Instance.r_oncombat){
				PlayButton.SetActive(false);
				Ready.gameObject.SetActive(false);
				Playing.gameObject.SetActive(true);
			} else {
				PlayButton.gameObject.SetActive(true);
				Ready.gameObject.SetActive(true);
				Playing.gameObject.SetActive(false);
			}
		} else if(Room_Property.Instance.r_mode == "zombieio") {
			Ready.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Each loop shows one of the three parallel button sets at indices 0 to 8 and hides the other
	/// two.
	/// </summary>
	public void Set_Viewing_UIButton(){
		for(int i=0;i<9;i++){
			Viewing_UIButton[i].SetActive(true);
			Human_UIButton[i].SetActive(false);
			Zombie_UIButton[i].SetActive(false);
		}
	}
	public void Set_Human_UIButton(){
		for(int i=0;i<9;i++){
			Viewing_UIButton[i].SetActive(false);
			Human_UIButton[i].SetActive(true);
			Zombie_UIButton[i].SetActive(false);
		}
	}
	/// <summary>
	/// Besides switching to the zombie button set, this equips slot 4 and moves the weapon camera
	/// to a fixed offset and yaw. Because Equip_4 calls Default_Zoom, any zoom is cancelled as
	/// well.
	/// </summary>
	public void Set_Zombie_UIButton(){
		for(int i=0;i<9;i++){
			Viewing_UIButton[i].SetActive(false);
			Human_UIButton[i].SetActive(false);
			Zombie_UIButton[i].SetActive(true);
			ChangeWeapon.SetActive(false);
			Equip_4();
		}
		ChangeWeapon.SetActive(false);
		PlayerController_Z.Instance.WeaponCamera.transform.localPosition = new Vector3(0f,-0.4f,0.4f);
		PlayerController_Z.Instance.WeaponCamera.transform.localEulerAngles = new Vector3(0f,-12,0f);
	}

	/// <summary>
	/// Applies the lobby layout: aiming and combat controls are hidden and the out-of-game panels
	/// and shop are shown. It then writes the title by language and sets Step_InRoom to 1, the
	/// value Button_Quit uses to offer the app quit prompt instead of the game quit prompt.
	/// </summary>
	public void MainScene(){
		Aim.SetActive(false);
		RotationButton.SetActive(false);
		Face.SetActive(true);
		PC_CombatStatus.SetActive(false);
		PC_NormalStatus.SetActive(true);
		PlayerInRoom.SetActive(true);
		Score.SetActive(false);
		Exit.SetActive(true);
		Setting.SetActive(true);
		Chat.SetActive(true);
		SocialMotion.SetActive(false);
		ChatWindow.SetActive(true);
		SkillButton.SetActive(false);

		MoveButton.SetActive(false);
		MoveBackGround.SetActive(false);
		MoveStickInCombat.SetActive(false);
		MoveBackGroundInCombat.SetActive(false);
		MoveStickInShowTime.SetActive(true);
		MoveBackGroundInShowTime.SetActive(true);

		ChangeWeapon.SetActive(false);
		PlayButton.SetActive(false);
		CharacterSelectButton.SetActive(false);
		Jump.SetActive(false);
		AttackButton.SetActive(false);
		UP_Ob.SetActive(false);
		Down_Ob.SetActive(false);
		Arrow.SetActive(false);
		ViewMassage.SetActive(false);

		OutGame_HUD.SetActive(true);
		FreeReward.SetActive(true);
		// CashShop and Coupon are reached through their static instances, so both must exist in
		// the scene when this layout is applied.
		CashShop.Instance.CashShop_HUD.SetActive(true);
		Coupon.Instance.Coupon_Button.SetActive(false);

        OutGame_HUD_BottomLeft.SetActive(true);
        OutGame_HUD_BottomRight.SetActive(true);

        // Any SysLanguage value other than the exact string Korean gets the English title.
        if (Language.Instance.SysLanguage == "Korean") {
            GameTitle_T.text = "[FF562F]좀비 마을[FFFFFF] 온라인";
        } else {
            GameTitle_T.text = "[FF562F]ZOMBIE TOWN[FFFFFF] ONLINE";
        }
        Title.SetActive(true);
		PlayerController_Z.Instance.Step_InRoom = 1;
	}

	/// <summary>
	/// Applies the spectating layout: movement and rotation pads with the show-time stick, up and
	/// down controls and the arrow, but no attack or jump. It then shows the mode's score panel,
	/// switches to the viewing button set and sets Step_InRoom to 2, the value that keeps
	/// Display_ViewingMode blinking.
	/// </summary>
	public void EnterRoom(){
		Aim.SetActive(false);
		RotationButton.SetActive(true);
		Face.SetActive(false);
		PC_CombatStatus.SetActive(false);
		PC_NormalStatus.SetActive(false);
		PlayerInRoom.SetActive(true);
		Score.SetActive(true);
		Exit.SetActive(true);
		Setting.SetActive(true);
		Chat.SetActive(true);
		SocialMotion.SetActive(false);
		ChatWindow.SetActive(true);
		SkillButton.SetActive(false);

		MoveButton.SetActive(true);
		MoveBackGround.SetActive(true);
		MoveStickInCombat.SetActive(false);
		MoveBackGroundInCombat.SetActive(false);
		MoveStickInShowTime.SetActive(true);
		MoveBackGroundInShowTime.SetActive(true);

		ChangeWeapon.SetActive(false);
		EnterButton.SetActive(false);
		Jump.SetActive(false);
		AttackButton.SetActive(false);
		UP_Ob.SetActive(true);
		Down_Ob.SetActive(true);
		Arrow.SetActive(true);
		ViewMassage.SetActive(true);
		FreeReward.SetActive(true);

		CashShop.Instance.CashShop_HUD.SetActive(false);
		OutGame_HUD.SetActive(false);

        OutGame_HUD_BottomLeft.SetActive(false);
        OutGame_HUD_BottomRight.SetActive(false);

		PlayDirect.SetActive(false);
		Title.SetActive(false);
		StartPopUp.SetActive(false);

		// teambattle and zombie refresh the team score through Room_Property before showing their
		// panels. defence shows its panel only, and zombieio shows neither.
		if(Room_Property.Instance.r_mode == "teambattle"){
			Room_Property.Instance.SetTeamScore();
			TwoTeam.SetActive(true);
			Viewing_2Team.SetActive(true);
		} else if(Room_Property.Instance.r_mode == "zombie"){
			Room_Property.Instance.SetTeamScore();
			Survival.SetActive(true);
		} else if(Room_Property.Instance.r_mode == "defence"){
			Defence.SetActive(true);
		}
		Set_Viewing_UIButton();
		PlayerController_Z.Instance.Step_InRoom = 2;
	}

	/// <summary>
	/// Applies the fighting layout: aim, jump, attack and weapon change are turned on, the combat
	/// stick replaces the show-time one, and the up, down and arrow controls are turned off. Only
	/// teambattle swaps its viewing panel for the in-combat one. Ini_Weapon_Image then sizes the
	/// slot icons, and Step_InRoom becomes 3.
	/// </summary>
	public void PlayComBat(){
		Aim.SetActive(true);
		RotationButton.SetActive(true);
		Face.SetActive(true);
		PC_CombatStatus.SetActive(true);
		PC_NormalStatus.SetActive(false);
		Score.SetActive(true);
		Exit.SetActive(true);
		Setting.SetActive(true);
		Chat.SetActive(true);
		SkillButton.SetActive(false);

		MoveButton.SetActive(true);
		MoveBackGround.SetActive(true);
		MoveStickInCombat.SetActive(true);
		MoveBackGroundInCombat.SetActive(true);
		MoveStickInShowTime.SetActive(false);
		MoveBackGroundInShowTime.SetActive(false);

		ChangeWeapon.SetActive(true);
		PlayButton.SetActive(false);
		CharacterSelectButton.SetActive(false);
		EnterButton.SetActive(false);
		Jump.SetActive(true);
		AttackButton.SetActive(true);
		UP_Ob.SetActive(false);
		Down_Ob.SetActive(false);
		Arrow.SetActive(false);
		ViewMassage.SetActive(false);
		FreeReward.SetActive(false);

		CashShop.Instance.CashShop_HUD.SetActive(false);
		OutGame_HUD.SetActive(false);

        OutGame_HUD_BottomLeft.SetActive(false);
        OutGame_HUD_BottomRight.SetActive(false);

		Title.SetActive(false);
		StartPopUp.SetActive(false);

		if(Room_Property.Instance.r_mode == "teambattle"){
			Room_Property.Instance.SetTeamScore();
			Viewing_2Team.SetActive(false);
			InCombat_2Team.SetActive(true);
			PlayerScore.SetActive(true);
		}
		Ini_Weapon_Image();

		PlayerController_Z.Instance.Step_InRoom = 3;
	}

	/// <summary>
	/// Runs both layout steps in one call, so Step_InRoom passes through 2 and ends at 3. Panels
	/// that EnterRoom turns on and PlayComBat does not turn off stay visible.
	/// </summary>
	public void Do_PlayDirect(){
		EnterRoom();
		PlayComBat();
	}

	/// <summary>
	/// For each of the four slots, loads the weapon id saved under Equip_1 to Equip_4 and looks up
	/// the sprite named Weapon_ plus that id in the slot's atlas. The slot height is set to half
	/// that sprite's height before the name is assigned. For example, id 7 with a 121-pixel sprite
	/// gives Weapon_7 at height 60, because integer division drops the half.
	/// </summary>
	public void Ini_Weapon_Image(){
		int height = 0;
		height = WeaponSlot_Image[0].gameObject.GetComponent<UISprite>().atlas.GetSprite("Weapon_"+string.Format ("{0}",ES2.Load<int>("Equip_1"))).height;
		WeaponSlot_Image[0].height = height/2;
		WeaponSlot_Image[0].spriteName = "Weapon_"+string.Format ("{0}",ES2.Load<int>("Equip_1"));
		height = WeaponSlot_Image[1].gameObject.GetComponent<UISprite>().atlas.GetSprite("Weapon_"+string.Format ("{0}",ES2.Load<int>("Equip_2"))).height;
		WeaponSlot_Image[1].height = height/2;
		WeaponSlot_Image[1].spriteName = "Weapon_"+string.Format ("{0}",ES2.Load<int>("Equip_2"));
		height = WeaponSlot_Image[2].gameObject.GetComponent<UISprite>().atlas.GetSprite("Weapon_"+string.Format ("{0}",ES2.Load<int>("Equip_3"))).height;
		WeaponSlot_Image[2].height = height/2;
		WeaponSlot_Image[2].spriteName = "Weapon_"+string.Format ("{0}",ES2.Load<int>("Equip_3"));
		height = WeaponSlot_Image[3].gameObject.GetComponent<UISprite>().atlas.GetSprite("Weapon_"+string.Format ("{0}",ES2.Load<int>("Equip_4"))).height;
		WeaponSlot_Image[3].height = height/2;
		WeaponSlot_Image[3].spriteName = "Weapon_"+string.Format ("{0}",ES2.Load<int>("Equip_4"));
	}
	
	/// <summary>
	/// Counts all three indicator timers down by frame time with no floor, so they keep going
	/// negative until something resets them. This only runs at stage 3 and above, so the timers
	/// stand still below that stage.
	/// </summary>
	void  CheckTime (){
		DeadDisplayTime -= Time.deltaTime;
		DamagedDirectionDisplayTime -= Time.deltaTime;
		DamagedDisplayTime -= Time.deltaTime;
	}
	/// <summary>
	/// Samples the R key into the PC flag. Check_AttackButton merges it with the touch flag at the
	/// start of the next Update.
	/// </summary>
	void  Attack (){
		if(Input.GetKey(KeyCode.R)){
			AttackButtonDown_PC = true;
		} else {
			AttackButtonDown_PC = false;
		}
		
	}
	/// <summary>
	/// Each Press and Release method below only sets or clears a flag. Check_AttackButton and Move
	/// read those flags on later frames.
	/// </summary>
	public void  Press_Attack (){
		AttackButtonDown_Mobile = true;
	}
	public void  Release_Attack (){
		AttackButtonDown_Mobile = false;
	}
	public void  Press_Move (){
		MoveButtonDown = true;
	}
	public void  Release_Move (){
		MoveButtonDown = false;
	}
	public void  Press_Up (){
		UpButtonDown = true;
	}
	public void  Release_Up (){
		UpButtonDown = false;
	}
	public void  Press_Down (){
		DownButtonDown = true;
	}
	public void  Release_Down (){
		DownButtonDown = false;
	}
	/// <summary>
	/// When the touch pad is held, the stick's local offset divided by the joystick radius gives a
	/// planar direction, scaled by RunSpeedSetting. For example, a stick at (10, 30) on radius 40
	/// gives (0.25, 0, 0.75) before scaling, with class 6. Without the pad, W, A, S and D are
	/// checked in that order and only the first pressed key counts, moving along this HUD object's
	/// own transform axes.
	/// </summary>
	public void  Move (){
		RunVector = Vector3.zero;

		int Movespeed_Int = 0;
		int SpeedCheck = 0;
		if(MoveButtonDown){
			float x = Stick.localPosition.x;
			float y = Stick.localPosition.y;
			RunVector = new Vector3(x,0,y)/MovePad.GetComponent<UIJoystick>().radius;
			// A negative y is checked first, so any backward tilt is class 4 even when mostly
			// sideways. With y at or above zero, a negative x always makes y exceed x, so (-20, 0)
			// is class 6, while (20, 10) and the centre (0, 0) are class 5.
			if(y < 0){
				Movespeed_Int = 4;
				SpeedCheck = 4;
			} else if(y > x){
				Movespeed_Int = 6;
				SpeedCheck = 6;
			} else {
				Movespeed_Int = 5;
				SpeedCheck = 5;
            }
			RunVector = new Vector3(x,0,y)/MovePad.GetComponent<UIJoystick>().radius * PlayerController_Z.Instance.RunSpeedSetting;

		} else {
			SpeedCheck = 0;
			if(Input.GetKey(KeyCode.W)){
				RunVector += transform.forward;
				Movespeed_Int = 6;
				SpeedCheck = 6;
			} else if(Input.GetKey(KeyCode.A)){
				RunVector += -transform.right;
				Movespeed_Int = 6;
				SpeedCheck = 6;
			} else if(Input.GetKey(KeyCode.S)){
				RunVector += -transform.forward;
				Movespeed_Int = 4;
				SpeedCheck = 4;
			} else if(Input.GetKey(KeyCode.D)){
				RunVector += transform.right;
				Movespeed_Int = 6;
				SpeedCheck = 6;

            } else {
				Movespeed_Int = 0;
				SpeedCheck = 0;
			}
		}

		// At stage 2, vertical input is added on top of ground movement. F or V is checked first,
		// then the on-screen up and down flags. Each adds or removes one unit of up and forces the
		// move class to 2 and the reported speed class to 3. Holding up and down together cancels
		// the vertical part but keeps those classes.
		if(PlayerController_Z.Instance.Step_InPlayer == 2){
			if(Input.GetKey(KeyCode.F)){
				RunVector += transform.up;
				Movespeed_Int = 2;
				SpeedCheck = 3;
				
			} else if(Input.GetKey(KeyCode.V)){
				RunVector -= transform.up;
				Movespeed_Int = 2;
				SpeedCheck = 3;
			}
		
			if(UpButtonDown){
				RunVector += transform.up;
				Movespeed_Int = 2;
				SpeedCheck = 3;
			}
			if(DownButtonDown){
				RunVector -= transform.up;
				Movespeed_Int = 2;
				SpeedCheck = 3;
			}
		}
		
		// Speed_Int gets the speed class times MoveSpeed; class 6 with MoveSpeed 2 gives 12.
		// RunVector gets the direction times RunSpeedSetting, MoveSpeed and the separate move
		// class. With the pad released and no key held, both values are written as zero.
		PlayerController_Z.Instance.Speed_Int = SpeedCheck * PlayerController_Z.Instance.MoveSpeed;
		PlayerController_Z.Instance.RunVector = RunVector * PlayerController_Z.Instance.RunSpeedSetting * PlayerController_Z.Instance.MoveSpeed * Movespeed_Int;
		
	}
	
	
	
	/// <summary>
	/// Space only sets JumpButtonDown, the same flag Button_Jump sets from touch. Nothing in this
	/// class clears it.
	/// </summary>
	public void  Key_Jump (){
		if(Input.GetKey(KeyCode.Space)){
			JumpButtonDown = true;
		}
		
	}
	public void  Button_Jump (){
		JumpButtonDown = true;
	} 
	/// <summary>
	/// While the character is not attacking and the attack button is up, the spread shrinks by 12
	/// per frame. From the cap of 40 it closes in four frames: 28, 16, 4, 0.
	/// </summary>
	void  CheckAimSize (){
		if(!CharacterAssetPrefabs.AttackIng && !AttackButtonDown){
			AimSize = Mathf.Clamp(AimSize - 12f,0f,40f);
			CrossAim_Right.localPosition = new Vector3(8f + AimSize,0,0);
			CrossAim_Left.localPosition = new Vector3(-8f - AimSize,0,0);
			CrossAim_Up.localPosition = new Vector3(0,8f + AimSize,0);
			CrossAim_Down.localPosition = new Vector3(0,-8f - AimSize,0);
		}
	}
	/// <summary>
	/// Each call widens the spread by 12 up to 40, so four calls from zero reach the cap: 12, 24,
	/// 36, 40.
	/// </summary>
	public void  CheckStartForAim (){
		AimSize = Mathf.Clamp(AimSize + 12f,0f,40f);
		CrossAim_Right.localPosition = new Vector3(8f + AimSize,0,0);
		CrossAim_Left.localPosition = new Vector3(-8f - AimSize,0,0);
		CrossAim_Up.localPosition = new Vector3(0,8f + AimSize,0);
		CrossAim_Down.localPosition = new Vector3(0,-8f - AimSize,0);
	}
	/// <summary>
	/// Narrows the spread by 6 while the button is held and by 12 once it is released. For example,
	/// from 40 a held button gives 34 and a released one gives 28.
	/// </summary>
	public void  CheckImpackForAim (){
		if(AttackButtonDown){
			AimSize = Mathf.Clamp(AimSize - 6f,0f,40f);
			CrossAim_Right.localPosition = new Vector3(8f + AimSize,0,0);
			CrossAim_Left.localPosition = new Vector3(-8f - AimSize,0,0);
			CrossAim_Up.localPosition = new Vector3(0,8f + AimSize,0);
			CrossAim_Down.localPosition = new Vector3(0,-8f - AimSize,0);
		} else {
			AimSize = Mathf.Clamp(AimSize - 12f,0f,40f);
			CrossAim_Right.localPosition = new Vector3(8f + AimSize,0,0);
			CrossAim_Left.localPosition = new Vector3(-8f - AimSize,0,0);
			CrossAim_Up.localPosition = new Vector3(0,8f + AimSize,0);
			CrossAim_Down.localPosition = new Vector3(0,-8f - AimSize,0);
		}
	}

	public void  CheckHit (){
		if(DeadDisplayTime > 0){
			Dead.SetActive(true);
		} else {
			Dead.SetActive(false);
		}
	}
	
	/// <summary>
	/// Restarts the direction timer and sets the indicator's world rotation about Z to the given
	/// degrees. CheckDamaged then keeps it visible until the timer drops below zero.
	/// </summary>
	public void  Do_DamagedDirection (float rotateDegree){
		DamagedDirectionDisplayTime = DamagedDirectionDisplayTime_Set;
		DamagedDirection_Ob.transform.rotation = Quaternion.Euler(0,0,rotateDegree);
	}
	
	public void  CheckDamaged (){
		if(DamagedDirectionDisplayTime >= 0) {
			DamagedDirection_Ob.SetActive(true);
		} else {
			DamagedDirection_Ob.SetActive(false);
		}
	}

	/// <summary>
	/// Blinks the damage overlay by the time remaining: on at 1 or more, then off, on, off and on
	/// in 0.2-second bands from 0.8 down, and off below 0.2. For example, 0.7 is on and 0.5 is off.
	/// Nothing in this class sets DamagedDisplayTime.
	/// </summary>
	public void  DamageDisplayTime (){
		if(DamagedDisplayTime >= 1) {
			DamageDisplay_Ob.SetActive(true);
		} else if(DamagedDisplayTime >= 0.8){
			DamageDisplay_Ob.SetActive(false);
		} else if(DamagedDisplayTime >= 0.6) {
			DamageDisplay_Ob.SetActive(true);
		} else if(DamagedDisplayTime >= 0.4) {
			DamageDisplay_Ob.SetActive(false);
		} else if(DamagedDisplayTime >= 0.2) {
			DamageDisplay_Ob.SetActive(true);
		} else {
			DamageDisplay_Ob.SetActive(false);
		}
	}

	/// <summary>
	/// Turns touches on a Rotation-tagged collider into a per-frame drag change in TouchMove_X and
	/// TouchMove_Y. Touches are numbered from 1 by their order in Input.touches. The first touch to
	/// begin on the area claims its number in TouchID and anchors its position. Later moved or
	/// stationary frames of that number give the change since the previous frame, and its end or
	/// cancel releases the claim. Touches that do not hit a Rotation collider are skipped.
	/// </summary>
	void  Rotation (){
		int TouchCount = 0;
		test = 1;
		TouchMove_X = 0;
		TouchMove_Y = 0;
		// With no touches at all, the claim is dropped. This also frees a claim whose owning touch
		// ended away from the rotation area, which the loop skips.
		if (Input.touchCount>0)
		{
			test = 2;
			foreach(Touch touch in Input.touches)
			{
				TouchCount += 1;
				// The ray is cast from UICamera with Physics.Raycast, so the rotation area needs a
				// 3D collider tagged Rotation.
				Ray ray = UICamera.ScreenPointToRay(touch.position);
				RaycastHit mouseHit;
				if (Physics.Raycast(ray, out mouseHit, Mathf.Infinity)){
					if(mouseHit.collider.CompareTag("Rotation")){
						if(touch.phase == TouchPhase.Began){
							test = 3;
							if(RotationButtonDown_First){
								TouchID = TouchCount;
								TouchMove_X = touch.position.x - Input_X;
								TouchMove_Y = touch.position.y - Input_Y;
								Input_X = touch.position.x;
								Input_Y = touch.position.y;
								// Zeroing the change after moving the anchor stops the first frame
								// from turning by the gap between this touch and where the
								// previous one ended.
								TouchMove_X = 0;
								TouchMove_Y = 0;
								RotationButtonDown_First = false;
							}
						} else if(touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary){
							// Only the touch whose list position equals TouchID produces a change.
							// For example, a finger moving from (300, 200) to (310, 195) gives
							// TouchMove_X 10 and TouchMove_Y -5.
							if(TouchID == TouchCount){
								if (Physics.Raycast(ray, out mouseHit, Mathf.Infinity)){
									if(mouseHit.collider.CompareTag("Rotation")){
										TouchMove_X = touch.position.x - Input_X;
										TouchMove_Y = touch.position.y - Input_Y;
										Input_X = touch.position.x ;
										Input_Y = touch.position.y ;
                                    } else {
										TouchMove_X = 0;
										TouchMove_Y = 0;
                                    }
								}
								test = 6;
							} else {

								test = 7;

							}
						} else {
							// An Ended or Canceled phase on the owning touch frees the claim for
							// the next touch that begins on the area.
							if(TouchID == TouchCount){
								RotationButtonDown_First = true;
								TouchID = -1;
								TouchMove_X = 0;
								TouchMove_Y = 0;
								test = 8;
							} else {
								test = 9;
							}
						}
					}
				}
			}
		} else {
			RotationButtonDown_First = true;
			TouchID = -1;
			TouchMove_X = 0;
			TouchMove_Y = 0;
			test = 10;
		}
	}
	/// <summary>
	/// Number keys 1 to 4 are checked in order with GetKey, so holding a key re-equips that slot
	/// every frame and the lowest held number wins.
	/// </summary>
	void  Equip (){
		if(Input.GetKey(KeyCode.Alpha1)){
			Equip_1();
		} else if(Input.GetKey(KeyCode.Alpha2)){
			Equip_2();			
		} else if(Input.GetKey(KeyCode.Alpha3)){
			Equip_3();	
		} else if(Input.GetKey(KeyCode.Alpha4)){
			Equip_4();	
		}
	}

	/// <summary>
	/// Each Equip_N method cancels zoom, records slot N in UserSingleton.WeaponType and loads the
	/// weapon id saved under Equip_N. It gives the controller that weapon's Animation entry as an
	/// int and shows only WeaponSlot[N-1].
	/// </summary>
	public void  Equip_1 (){
		Default_Zoom();
		UserSingleton.Instance.WeaponType = 1;
		PlayerController_Z.Instance.EquipedWeapon = ES2.Load<int>("Equip_1");
		PlayerController_Z.Instance.WeaponType_int = (int)UserSingleton.Instance.Weapon[ES2.Load<int>("Equip_1")]["Animation"];
		WeaponSlot[0].SetActive(true);
		WeaponSlot[1].SetActive(false);
		WeaponSlot[2].SetActive(false);
		WeaponSlot[3].SetActive(false);
    }

	public void  Equip_2 (){
		Default_Zoom();
		UserSingleton.Instance.WeaponType = 2;
		PlayerController_Z.Instance.EquipedWeapon = ES2.Load<int>("Equip_2");
		PlayerController_Z.Instance.WeaponType_int = (int)UserSingleton.Instance.Weapon[ES2.Load<int>("Equip_2")]["Animation"];
		WeaponSlot[0].SetActive(false);
		WeaponSlot[1].SetActive(true);
		WeaponSlot[2].SetActive(false);
		WeaponSlot[3].SetActive(false);
    }

	public void  Equip_3 (){
		Default_Zoom();
		UserSingleton.Instance.WeaponType = 3;
		PlayerController_Z.Instance.EquipedWeapon = ES2.Load<int>("Equip_3");
		PlayerController_Z.Instance.WeaponType_int = (int)UserSingleton.Instance.Weapon[ES2.Load<int>("Equip_3")]["Animation"];
		WeaponSlot[0].SetActive(false);
		WeaponSlot[1].SetActive(false);
		WeaponSlot[2].SetActive(true);
		WeaponSlot[3].SetActive(false);
    }

	public void  Equip_4 (){
		Default_Zoom();
		UserSingleton.Instance.WeaponType = 4;
		PlayerController_Z.Instance.EquipedWeapon = ES2.Load<int>("Equip_4");
		PlayerController_Z.Instance.WeaponType_int = (int)UserSingleton.Instance.Weapon[ES2.Load<int>("Equip_4")]["Animation"];
		WeaponSlot[0].SetActive(false);
		WeaponSlot[1].SetActive(false);
		WeaponSlot[2].SetActive(false);
		WeaponSlot[3].SetActive(true);
    }

	/// <summary>
	/// Calls SetConnectPlayerScore on the controller before swapping the HUD for the score popup.
	/// OnPopUpScore records which of the two is showing.
	/// </summary>
	public void Open_PopUp_Score (){
		OnPopUpScore = true;
		PlayerController_Z.Instance.SetConnectPlayerScore();
		PopUp_HUD.SetActive(false);
		PopUp_Score.SetActive(true);
	}

	public void Close_PopUp_Score (){
		OnPopUpScore = false;
		PopUp_HUD.SetActive(true);
		PopUp_Score.SetActive(false);
	}

	/// <summary>
	/// Non-master clients get an interstitial ad first. When mid is false the middle line is
	/// hidden; when mid is true it keeps its current state and is not turned back on.
	/// </summary>
	public void Open_GameEnd_PopUp (bool mid){
		if(!Room_Property.Instance.isMaster){
			Admop_Ads.Instance.ShowInterstitialAd();
		}
		GameOver_Ob.SetActive(true);

		if(!mid){
			Middle_GameOver_T.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Adds a non-empty line to the chat list. Null or empty text and a missing TextList are
	/// ignored; Massage_Private behaves the same way.
	/// </summary>
	public void ShowReceiveMassage(string value){
		if (TextList != null)
		{
			if (!string.IsNullOrEmpty(value))
			{
				TextList.Add(value);
			}
		}
	}
	public void Massage_Private(string value){
		if (TextList != null)
		{
			if (!string.IsNullOrEmpty(value))
			{
				TextList.Add(value);
			}
		}
	}
	/// <summary>
	/// Chooses the welcome chat line by SysLanguage. Any value other than Korean gets the English
	/// text.
	/// </summary>
	public void Welcome_Massage(){
		if (Language.Instance.SysLanguage == "Korean") {
			Massage_Private("[ffffff]좀비 마을 온라인에 오신 것을 환영합니다. 친구와 함께하면 더욱 재미있어요~");
		} else {
			Massage_Private("[ffffff]Welcome to Zombie Town!! enjoy better with your frineds");
		}
		
	}

	/// <summary>
	/// Posts one description of the current mode to the chat list. An unrecognized r_mode posts
	/// nothing.
	/// </summary>
	public void Enter_Massage(){
		if(Room_Property.Instance.r_mode == "defence"){
			if (Language.Instance.SysLanguage == "Korean") {
				Massage_Private("[ffffff]협동 디펜스에 입장하였습니다. 중앙에 있는 텐트를 보호하세요.");
			} else {
				Massage_Private("[ffffff]Enter defece mode. defece tent at the center");
			}
			
		} else if(Room_Property.Instance.r_mode == "teambattle") {
			if (Language.Instance.SysLanguage == "Korean") {
				Massage_Private("[ffffff]팀배틀에 입장하였습니다. 적을 처치 하세요");
			} else {
				Massage_Private("[ffffff]Enter teambattle. kill opponent team"); 
			}
			
		} else if(Room_Property.Instance.r_mode == "zombie") {
			if (Language.Instance.SysLanguage == "Korean") {
				Massage_Private("[ffffff]좀비 모드에 입장하였습니다. 인간이라면, 제한시간까지 살아남으세요. 좀비라면 인간들을 모두 좀비로 만드세요");
			} else {
				Massage_Private("[ffffff]Enter zombie mode. if you zombie, plague all human. if you human, survive"); 
			}
			
		} else if(Room_Property.Instance.r_mode == "zombieio") {
			if (Language.Instance.SysLanguage == "Korean") {
				Massage_Private("[ffffff]좀비 I.O에 입장하였습니다. 다른 좀비들을 죽여서 점점 더 크게 성장하세요");
			} else {
				Massage_Private("[ffffff]Enter zombieio. kill other zombie! and bigger, bigger");
			}
			
		}
	}

	/// <summary>
	/// Strips NGUI markup from the input and sends a non-empty result through
	/// PlayerController_Z.Button_Chat, then clears and deselects the field. Text that strips down
	/// to nothing stays in the field.
	/// </summary>
	public void OnSubmit(){
		if (TextList != null)
		{
			var text = NGUIText.StripSymbols(mInput.value);
			
			if (!string.IsNullOrEmpty(text))
			{
				PlayerController_Z.Instance.Button_Chat(text);
				mInput.value = string.Empty;
				mInput.isSelected = false;
			}
		}
	}
	
	/// <summary>
	/// Toggles the chat window based on UserSingleton.ChatWindow_On, not on the window's own active
	/// state. The debug window toggle below works the same way with DebugWindowOn.
	/// </summary>
	public void Button_ChatWindow(){
		if(UserSingleton.Instance.ChatWindow_On){
			UserSingleton.Instance.ChatWindow_On = false;
			ChatWindow.SetActive(false);
		} else {
			UserSingleton.Instance.ChatWindow_On = true;
			ChatWindow.SetActive(true);
		}
	}

	public void Button_DebugWindow(){
		if(UserSingleton.Instance.DebugWindowOn){
			UserSingleton.Instance.DebugWindowOn = false;
			DebugWindow.SetActive(false);
		} else {
			UserSingleton.Instance.DebugWindowOn = true;
			DebugWindow.SetActive(true);
		}
	}

	/// <summary>
	/// Resets both controller stages to 0, sets Lobby_Immediate and clears this player's Photon
	/// custom properties and both pending property tables. It then leaves the room and joins the
	/// default lobby. It does not activate FindRoomWindow itself.
	/// </summary>
	public void Open_FindRoomWindow(){
		PlayerController_Z.Instance.Step_InPlayer = 0;
		PlayerController_Z.Instance.Step_InRoom = 0;
		Room_Property.Instance.Lobby_Immediate = true;
		PhotonNetwork.RemovePlayerCustomProperties(null);
		Room_Property.Instance.propsToSet.Clear();
		Room_Property.Instance.someCustomPropertiesToSet.Clear();
		PhotonNetwork.LeaveRoom();
		PhotonNetwork.JoinLobby(TypedLobby.Default);
	}

	/// <summary>
	/// Hides the window, clears Lobby_Immediate and rejoins the room named by
	/// Room_Property.RoomName.
	/// </summary>
	public void Close_FindRoomWindow(){
		FindRoomWindow.SetActive(false);
		Room_Property.Instance.Lobby_Immediate = false;
		PhotonNetwork.JoinRoom(Room_Property.Instance.RoomName);
	}
	
	/// <summary>
	/// Saves an empty GameMode, unlike the mode-specific Join_ methods, then clears player
	/// properties and the pending tables, leaves the room and reloads combat. Confirm_GameOver
	/// routes here.
	/// </summary>
	public void Join_Fast_Room(){
        ES2.Save<string>(string.Empty, "GameMode");
		PhotonNetwork.RemovePlayerCustomProperties(null);
		Room_Property.Instance.propsToSet.Clear();
		Room_Property.Instance.someCustomPropertiesToSet.Clear();
		PhotonNetwork.LeaveRoom(); 
		SceneManager.LoadScene("combat");
	}

	/// <summary>
	/// Creating with an empty name lets Photon generate one. Only the keys listed in
	/// CustomRoomPropertiesForLobby are visible in the lobby room list. "r_zombiecount" is set but
	/// not listed.
	/// </summary>
	public void Create_HvsH_Room(){
		Do_NoManualRoom();
		RoomOptions roomOptions = new RoomOptions();
		roomOptions.CustomRoomPropertiesForLobby = new string[] {"r_mode", "r_gameend", "r_initime", "r_blueteamkill", "r_redteamkill", "r_peoplecount", "r_oncombat"};
		// The cap is cast to byte, so a configured value above 255 wraps; for example, 260 becomes
		// 4.
		roomOptions.MaxPlayers = (byte)Room_Property.Instance.MaxPlayer_TeamBattle;
		// All four Create_ methods build the same property table and lobby key list. Only r_mode
		// and the source of the player cap differ. r_initime is stored as a double zero.
		Hashtable myCustomRoomProperties = new Hashtable(){{"r_mode", "teambattle"},{"r_gameend", false},{"r_initime", 0d},{"r_blueteamkill", 0},{"r_redteamkill", 0},{"r_peoplecount", 0},{"r_zombiecount", 0},{"r_oncombat", false}};
		roomOptions.CustomRoomProperties = myCustomRoomProperties;
        PhotonNetwork.CreateRoom(string.Empty, roomOptions, TypedLobby.Default);
	}

	/// <summary>
	/// Marks the next room as random through Do_NoManualRoom, saves teambattle as GameMode, clears
	/// this player's properties and the pending tables, leaves the room and reloads combat. The
	/// other three mode Join_ methods do the same with their own mode string.
	/// </summary>
	public void Join_HvsH_Room(){
		Do_NoManualRoom();
		PhotonNetwork.RemovePlayerCustomProperties(null);
		Room_Property.Instance.propsToSet.Clear();
		Room_Property.Instance.someCustomPropertiesToSet.Clear();
		PhotonNetwork.LeaveRoom(); 
		ES2.Save<string>("teambattle", "GameMode");
		SceneManager.LoadScene("combat");
	}

	public void Create_Defence_Room(){
		Do_NoManualRoom();
		RoomOptions roomOptions = new RoomOptions();
		roomOptions.CustomRoomPropertiesForLobby = new string[] {"r_mode", "r_gameend", "r_initime", "r_blueteamkill", "r_redteamkill", "r_peoplecount", "r_oncombat"};
		roomOptions.MaxPlayers = (byte)Room_Property.Instance.MaxPlayer_Defence;
		Hashtable myCustomRoomProperties = new Hashtable(){{"r_mode", "defence"},{"r_gameend", false},{"r_initime", 0d},{"r_blueteamkill", 0},{"r_redteamkill", 0},{"r_peoplecount", 0},{"r_zombiecount", 0},{"r_oncombat", false}};
		roomOptions.CustomRoomProperties = myCustomRoomProperties;
		PhotonNetwork.CreateRoom(string.Empty,roomOptions,TypedLobby.Default);
	}

	public void Join_Defence_Room(){
		Do_NoManualRoom();
		ES2.Save<string>("defence", "GameMode");
		PhotonNetwork.RemovePlayerCustomProperties(null);
		Room_Property.Instance.propsToSet.Clear();
		Room_Property.Instance.someCustomPropertiesToSet.Clear();
		PhotonNetwork.LeaveRoom(); 
		SceneManager.LoadScene("combat");
	}

	public void Create_HvsZ_Room(){
		Do_NoManualRoom();
		RoomOptions roomOptions = new RoomOptions();
		roomOptions.CustomRoomPropertiesForLobby = new string[] {"r_mode", "r_gameend", "r_initime", "r_blueteamkill", "r_redteamkill", "r_peoplecount", "r_oncombat"};
		roomOptions.MaxPlayers = (byte)Room_Property.Instance.MaxPlayer_Zombie;
		Hashtable myCustomRoomProperties = new Hashtable(){{"r_mode", "zombie"},{"r_gameend", false},{"r_initime", 0d},{"r_blueteamkill", 0},{"r_redteamkill", 0},{"r_peoplecount", 0},{"r_zombiecount", 0},{"r_oncombat", false}};
		roomOptions.CustomRoomProperties = myCustomRoomProperties;
        PhotonNetwork.CreateRoom(string.Empty, roomOptions, TypedLobby.Default);
	}
	
	public void Join_HvsZ_Room(){
		Do_NoManualRoom();
		ES2.Save<string>("zombie", "GameMode");
		PhotonNetwork.RemovePlayerCustomProperties(null);
		Room_Property.Instance.propsToSet.Clear();
		Room_Property.Instance.someCustomPropertiesToSet.Clear();
		PhotonNetwork.LeaveRoom(); 
		SceneManager.LoadScene("combat");
	}

	public void Create_ZvsZ_Room(){
		Do_NoManualRoom();
		RoomOptions roomOptions = new RoomOptions();
		roomOptions.CustomRoomPropertiesForLobby = new string[] {"r_mode", "r_gameend", "r_initime", "r_blueteamkill", "r_redteamkill", "r_peoplecount", "r_oncombat"};
		roomOptions.MaxPlayers = (byte)Room_Property.Instance.MaxPlayer_ZombieIO;
		Hashtable myCustomRoomProperties = new Hashtable(){{"r_mode", "zombieio"},{"r_gameend", false},{"r_initime", 0d},{"r_blueteamkill", 0},{"r_redteamkill", 0},{"r_peoplecount", 0},{"r_zombiecount", 0},{"r_oncombat", false}};
		roomOptions.CustomRoomProperties = myCustomRoomProperties;
        PhotonNetwork.CreateRoom(string.Empty, roomOptions, TypedLobby.Default);
	}

	public void Join_ZvsZ_Room(){
		Do_NoManualRoom();
		ES2.Save<string>("zombieio", "GameMode");
		PhotonNetwork.RemovePlayerCustomProperties(null);
		Room_Property.Instance.propsToSet.Clear();
		Room_Property.Instance.someCustomPropertiesToSet.Clear();
		PhotonNetwork.LeaveRoom(); 
		SceneManager.LoadScene("combat");
	}

	/// <summary>
	/// Shows the start banner keyed M_GameStart. For each known mode it then posts a bottom message
	/// with that mode's key and 5 as its second argument; an unrecognized mode gets only the
	/// banner.
	/// </summary>
	public void GameStart_text(){
		Massage.Instance.Do_CenterMassage_Up("M_GameStart", new Color32(251,191,55,255));
		if(Room_Property.Instance.r_mode == "defence"){
			Massage.Instance.Do_Massage_Bottom("Mode_Defence_Des", 5,Color.white);
		} else if(Room_Property.Instance.r_mode == "teambattle") {
			Massage.Instance.Do_Massage_Bottom("Mode_TeamBattle_Des", 5,Color.white);
		} else if(Room_Property.Instance.r_mode == "zombie") {
			Massage.Instance.Do_Massage_Bottom("Mode_Zombie_Des", 5,Color.white);
		} else if(Room_Property.Instance.r_mode == "zombieio") {
			Massage.Instance.Do_Massage_Bottom("Mode_ZombieIO_Des", 5,Color.white);
		}
	}

	/// <summary>
	/// Does nothing during the tutorial. Outside defence, one combat player or fewer shows the
	/// waiting message every frame and returns. Otherwise, the pre-start countdown shows while
	/// StartLeaveTime is positive and combat has not begun. In zombie mode, the remaining time
	/// shown is GamePlayTime_Set minus GamePlayTime until GameEnd_Did is set.
	/// </summary>
	public void Time_DisPlay(){
		if(Tutorial.Instance.OnTutorial){
			return;
		}
		if(Room_Property.Instance.r_mode != "defence" && Room_Property.Instance.CombatPlayerCount <= 1){
			Massage.Instance.Do_CenterMassage_Normal("M_Waitingnewplayer",0.5f,Color.white);
			return;
		}
		if(Room_Property.Instance.StartLeaveTime > 0 && !Room_Property.Instance.r_oncombat){
			WaitingTime_Comment.gameObject.SetActive(true);
			WaitingTime_Value.gameObject.SetActive(true);
			// The #,# format rounds to a whole number with the current culture's group separators
			// and gives an empty string for zero. For example, 1234.6 shows as 1,235.
			WaitingTime_Value.text = string.Format ("{0}", Room_Property.Instance.StartLeaveTime.ToString("#,#")); 
			if(Room_Property.Instance.r_mode == "zombie"){
				TimeToEnd.gameObject.SetActive(false);
			}
		} else if(Room_Property.Instance.GamePlayTime > 0) {
			WaitingTime_Comment.gameObject.SetActive(false);
			WaitingTime_Value.gameObject.SetActive(false);
			if(Room_Property.Instance.r_mode == "zombie"){
				if(!Room_Property.Instance.GameEnd_Did){
					TimeToEnd.gameObject.SetActive(true);
					// For example, GamePlayTime_Set 300 and GamePlayTime 120.4 show 180.
					TimeToEnd.text = string.Format ("{0}", (Room_Property.Instance.GamePlayTime_Set - Room_Property.Instance.GamePlayTime).ToString("#,#")); 
				}
			}
		}
	}

	public void Open_Confirm_GameEnd(){
		Confirm_GameEnd.SetActive(true);
	}

	/// <summary>
	/// Opens the manual room panel with defence preselected: it saves defence as GameMode and
	/// highlights only that button. The secret flag and its icon are reset in memory, but the saved
	/// SecretRoom_B value is left as it was.
	/// </summary>
	public void Open_ManualRoom(){
		ManualRoom.SetActive(true);
		SecretRoomIcon.SetActive(false);
		SecretRoom_B = false;
		ES2.Save<string>("defence", "GameMode");
		ButtonBackGroundDefence.SetActive(true);
		ButtonBackGroundHvsH.SetActive(false);
		ButtonBackGroundHvsZ.SetActive(false);
		ButtonBackGroundZvsZ.SetActive(false);

	}
	public void Close_ManualRoom(){
		ManualRoom.SetActive(false);
	}
	
	/// <summary>
	/// Flips the secret flag, its icon and the saved SecretRoom_B value together.
	/// </summary>
	public void Button_SecretRoom(){
		if(SecretRoom_B){
			SecretRoom_B = false;
			SecretRoomIcon.SetActive(false);
			ES2.Save<bool>(false, "SecretRoom_B");
		} else {
			SecretRoom_B = true;
			SecretRoomIcon.SetActive(true);
			ES2.Save<bool>(true, "SecretRoom_B");
		}	
	}
	
	/// <summary>
	/// Shows M_WriteRoomname while the ID label still holds the text it had at Start. Otherwise it
	/// saves ManualCreate as the making type, saves the typed ID and loads combat. The only check
	/// is inequality with that starting text.
	/// </summary>
	public void Confirm_CreateManualRoom(){
		if(RoomName_Make_Ini == ManualRoomID.text){
			Massage.Instance.Do_CenterMassage_Up("M_WriteRoomname", Color.white);
		} else {
			ES2.Save<string>("ManualCreate", "RoomMakingType");
			ES2.Save<string>(ManualRoomID.text, "ManualRoomID");
			SceneManager.LoadScene("combat");
		}
		
	}
	
	/// <summary>
	/// Each of the four mode buttons saves its mode string under GameMode and highlights only its
	/// own background. The last press is therefore what is saved when Confirm_CreateManualRoom
	/// loads combat.
	/// </summary>
	public void Button_Defence(){
		ES2.Save<string>("defence", "GameMode");
		ButtonBackGroundDefence.SetActive(true);
		ButtonBackGroundHvsH.SetActive(false);
		ButtonBackGroundHvsZ.SetActive(false);
		ButtonBackGroundZvsZ.SetActive(false);
	}
	
	public void Button_HvsH(){
		ES2.Save<string>("teambattle", "GameMode");
		ButtonBackGroundDefence.SetActive(false);
		ButtonBackGroundHvsH.SetActive(true);
		ButtonBackGroundHvsZ.SetActive(false);
		ButtonBackGroundZvsZ.SetActive(false);
	}
	
	public void Button_HvsZ(){
		ES2.Save<string>("zombie", "GameMode");
		ButtonBackGroundDefence.SetActive(false);
		ButtonBackGroundHvsH.SetActive(false);
		ButtonBackGroundHvsZ.SetActive(true);
		ButtonBackGroundZvsZ.SetActive(false);
	}
	
	public void Button_ZvsZ(){
		ES2.Save<string>("zombieio", "GameMode");
		ButtonBackGroundDefence.SetActive(false);
		ButtonBackGroundHvsH.SetActive(false);
		ButtonBackGroundHvsZ.SetActive(false);
		ButtonBackGroundZvsZ.SetActive(true);
	}
	
	public void Open_JoinManualRoom(){
		JoinManualRoom.SetActive(true);	
	}
	
	/// <summary>
	/// Uses the same check as Confirm_CreateManualRoom, against the join label's starting text. It
	/// saves ManualJoin and the typed ID under the same ManualRoomID key.
	/// </summary>
	public void Confirm_JoinManualRoom(){
		if(RoomName_Join_Ini == ManualRoomID_Join.text){
			Massage.Instance.Do_CenterMassage_Up("M_WriteRoomname", Color.white);
		} else {
			ES2.Save<string>("ManualJoin", "RoomMakingType");
			ES2.Save<string>(ManualRoomID_Join.text, "ManualRoomID");
			SceneManager.LoadScene("combat");
		}
		
	}
	
	public void Close_JoinManualRoom(){
		JoinManualRoom.SetActive(false);	
	}

	/// <summary>
	/// Each press starts a new coroutine that reads Zoom_b to pick a direction. A press during an
	/// animation flips the flag, so the running coroutine exits at its next step and the new one
	/// animates the other way from the current field of view.
	/// </summary>
	public void ZoomInOut(){

		StartCoroutine(ZoomInOut_C());
	}

	/// <summary>
	/// Steps the main camera's field of view by 2, waiting half the current frame time between
	/// steps, down to 10 when zooming in or up to 60 when zooming out, then snaps to that end
	/// value. From 60, zooming in takes 25 steps. A finished zoom-in shows the scope, hides
	/// RoundAim and Point and sets the zoom rotation factor to 0.2.
	/// </summary>
	IEnumerator ZoomInOut_C(){
		if(!Zoom_b){//ZoomIn
			Zoom_b = true;
			float FieldOfView;
			FieldOfView = PlayerController_Z.Instance.MainCamera.GetComponent<Camera>().fieldOfView;
			do {
				if(!Zoom_b){
					yield break;
				}
				FieldOfView -= 2;
				PlayerController_Z.Instance.MainCamera.GetComponent<Camera>().fieldOfView = FieldOfView;
				yield return new WaitForSeconds(Time.deltaTime/2);
			} while(FieldOfView > 10);
			// The snap also covers starting values an odd distance from the target. For example,
			// 59 steps down to 9 and is then set to 10.
			PlayerController_Z.Instance.MainCamera.GetComponent<Camera>().fieldOfView = 10;
			Scope.SetActive(true);
			RoundAim.SetActive(false);
			Point.SetActive(false);
			UserSingleton.Instance.RotationSpeed_Option_Zoom = 0.2f;
		} else {//ZoomOut
			// Zooming out hides the scope at once, but RoundAim and Point come back and the
			// rotation factor returns to 1 only when the view reaches 60.
			Zoom_b = false;
			Scope.SetActive(false);
			float FieldOfView;
			FieldOfView = PlayerController_Z.Instance.MainCamera.GetComponent<Camera>().fieldOfView;
			do {
				if(Zoom_b){
					yield break;
				}
				FieldOfView += 2;
				PlayerController_Z.Instance.MainCamera.GetComponent<Camera>().fieldOfView = FieldOfView;
				yield return new WaitForSeconds(Time.deltaTime/2);
			} while(FieldOfView < 60);
			PlayerController_Z.Instance.MainCamera.GetComponent<Camera>().fieldOfView = 60;
			RoundAim.SetActive(true);
			Point.SetActive(true);
			UserSingleton.Instance.RotationSpeed_Option_Zoom = 1f;
		}

	}

	/// <summary>
	/// Snaps back to the unzoomed state at once: field of view 60, full rotation speed, and the
	/// RoundAim and Point that a finished zoom-in hid shown again.
	/// </summary>
	public void Default_Zoom(){
		// Clearing Zoom_b makes a running zoom-in coroutine exit at its next step. A running
		// zoom-out is not stopped and keeps stepping from its own copy of the field of view until
		// that copy reaches 60.
		Zoom_b = false;
		if(Scope.activeSelf){
			RoundAim.SetActive(true);
		}
		Scope.SetActive(false);
		Point.SetActive(true);
		PlayerController_Z.Instance.MainCamera.GetComponent<Camera>().fieldOfView = 60;
		UserSingleton.Instance.RotationSpeed_Option_Zoom = 1f;
	}

	/// <summary>
	/// At stage 1 or below, shows the app quit prompt. Inside a room, non-master clients see an
	/// interstitial ad before the game quit prompt.
	/// </summary>
	public void Button_Quit(){
		if(PlayerController_Z.Instance.Step_InRoom <= 1){
			AppQuit.SetActive(true);
		} else {
			if(!Room_Property.Instance.isMaster){
				Admop_Ads.Instance.ShowInterstitialAd();
			}
			GameQuit.SetActive(true);
		}
	}

	public void Button_AppQuit(){
		ExitGame.Instance.Exit_Game();
	}

	/// <summary>
	/// Must be started with StartCoroutine. It toggles the viewing message and its description once
	/// a second while Step_InRoom stays 2. When the stage changes, the pair keeps whichever state
	/// the last toggle left.
	/// </summary>
	public IEnumerator Display_ViewingMode(){
		while(PlayerController_Z.Instance.Step_InRoom == 2){
			if(ViewingModeMassage.activeSelf){
				ViewingModeMassage_Des.SetActive(false);
				ViewingModeMassage.SetActive(false);
			} else {
				ViewingModeMassage.SetActive(true);
				ViewingModeMassage_Des.SetActive(true);
			}
			yield return new WaitForSeconds(1f);
		}
	}

	public void Close_ViewingModeMassage(){
		ViewingModeMassage.SetActive(false);
		ViewingModeMassage_Des.SetActive(false);
	}
	
	public void Confirm_GameOver(){
		Join_Fast_Room();
	}

	/// <summary>
	/// Shows the ad to non-master clients, then waits two seconds and ends without further action.
	/// </summary>
	public IEnumerator Confirm_GameOver_C(){
		if(!Room_Property.Instance.isMaster){
			Admop_Ads.Instance.ShowInterstitialAd();
		}
		yield return new WaitForSeconds(2f);
	}

	/// <summary>
	/// Saves Random as the room making type and clears the saved secret flag. Each Create_ and
	/// mode-specific Join_ method calls this first.
	/// </summary>
	public void Do_NoManualRoom(){
		ES2.Save<string>("Random", "RoomMakingType");
		ES2.Save<bool>(false, "SecretRoom_B");
	}

	public void Check_Writeroomname_Ini(){
		RoomName_Make_Ini = ManualRoomID.text;
		RoomName_Join_Ini = ManualRoomID_Join.text;
	}

	/// <summary>
	/// Calls Photon_Z's MatchMaking_Ini, then does the same leave-and-reload as the Join_ methods.
	/// Because it saves no GameMode or room making type, the previously saved values stay in place.
	/// </summary>
	public void ReJoin(){
		Photon_Z.Instance.MatchMaking_Ini();
		
		PhotonNetwork.RemovePlayerCustomProperties(null);
		Room_Property.Instance.propsToSet.Clear();
		Room_Property.Instance.someCustomPropertiesToSet.Clear();
		PhotonNetwork.LeaveRoom(); 
		SceneManager.LoadScene("combat");
	}
} 
