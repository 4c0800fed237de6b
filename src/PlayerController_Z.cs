/*
 * Drives one networked player avatar in a Photon room. On the owning client it turns HUD touch and
 * button input into movement, jumping, camera pitch and attacks. On remote copies it applies
 * values received through OnPhotonSerializeView and RPCs. Update moves a per-object counter,
 * Step_InPlayer, forward to follow the room stage Step_InRoom, so the model, weapons and spawn
 * point are built once when the room reaches stage 3, and most per-frame work waits until then.
 * Hits are resolved by raycast on the shooter's client, then reach every copy of the victim
 * through the OnDamaged and Dead_RPC RPCs. State is shared with singletons such as Room_Property,
 * UserSingleton and UI_HUDCombat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

public class PlayerController_Z : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake only on the copy whose PhotonView is locally owned. Code running on a
    /// remote copy therefore reads Instance.Step_InRoom or Instance.Step_InPlayer to learn the
    /// local player's progress, not its own.
    /// </summary>
    public static PlayerController_Z Instance;
    #region
    /// <summary>
    /// Local-space velocity per second. In stage 3, Move rotates it by the body rotation and scales
    /// it by deltaTime before passing it to the CharacterController. In stage 2 it is applied with
    /// Translate, with no collision.
    /// </summary>
    public Vector3 RunVector = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Vertical displacement added to Controller.Move each frame without deltaTime scaling. Jump
    /// rewrites its y every frame, either as the constant -Gravity pull or as the height change
    /// along the jump arc.
    /// </summary>
    public Vector3 ForceVector = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Value that CheckMuzzle counts MuzzleTime down from after each shot that passes the accuracy
    /// roll. The muzzle flash stays on while the remainder is above zero.
    /// </summary>
    public float MuzzleTimeSetting;
    public float RunSpeedSetting;
    /// <summary>
    /// Seconds from take-off to the top of the jump arc. Equip_Detail derives Gravity = 2 *
    /// JumpDistance / JumpTime_Set², so the arc in Jump peaks at exactly JumpDistance when
    /// JumpRealTime equals this value.
    /// </summary>
    public float JumpTime_Set;
    /// <summary>
    /// Base jump height, scaled in Equip_Detail by (JumpPower - Weight) / 50. For example,
    /// JumpPower 80 and Weight 30 give a factor of 1, so JumpDistance equals this setting.
    /// </summary>
    public float JumpDistance_Set;
    public float JumpUpTime;
    public float DamageColorChangeTime_Set;
    /// <summary>
    /// Lifetime in seconds given to a hit decal, on a player or on the background, when it is taken
    /// from its pool of three.
    /// </summary>
    public float DamageDecalTime;
    public int MaxAmmo;
    public int Weight;
    /// <summary>
    /// Window in seconds during which an earlier attacker still counts for an assist. HitMeTime
    /// slots at or above this value are treated as free.
    /// </summary>
    public float AssistTime_Set;
    /// <summary>
    /// Delay before a dead player respawns in AfterDead, and before ReBirth_Make_PCAsset_Co swaps
    /// the model for a zombie.
    /// </summary>
    public float DeadingTime;
    public int MaxHP;
    public int Accuracy;
    public int Accuracy_CH;
    public int Accuracy_Weapon;
    public float MoveSpeed;
    public int MoveSpeed_Ch;
    public int Power;
    public int JumpPower;
    /// <summary>
    /// Character stat mapped from the balance table in MakeStatus. It feeds HeadShotDefence_Rate
    /// below.
    /// </summary>
    public int HeadShotDefence;
    public int Zombie_AttackPower;
    public float JumpDistance;
    /// <summary>
    /// Set to (HeadShotDefence - 48) / 96. Attackers pass 2 minus this rate as the head multiplier,
    /// so a defence of 48 doubles head damage and 96 gives 1.5×.
    /// </summary>
    public float HeadShotDefence_Rate;
    #endregion
    #region
    public GameObject CharacterPreFabs;
    public CharacterAssetPrefabs CharacterAssetPrefabs_Script;
    public Animator Animator;

    public GameObject WeaponHandsPreFabs;
    public Transform WeaponAttach;
    public Transform WeaponAttach_InHands;
    public Animator WeaponAnimator;
    public GameObject Weapon_inCharacter;
    public GameObject Weapon_inHands;
    public Transform MuzzlePosition_inCharacter;
    public Transform MuzzlePosition_inHands;

    /// <summary>
    /// Row in UserSingleton.Instance.Character. It is loaded from the saved human choice, replaced
    /// with the zombie index on rebirth, and streamed to remote copies so that they build the same
    /// prefab.
    /// </summary>
    public int CharacterAssetIndex;
    /// <summary>
    /// Weapon that is currently instantiated. SyncEquipment compares it with EquipedWeapon and
    /// calls Equip_Detail when the two differ.
    /// </summary>
    public int CurWeapon;
    public float MuzzleTime;
    public bool MuzzleOn;
    public bool MuzzleOn_Before;
    /// <summary>
    /// Weapon row the player wants equipped. It is streamed to remote copies, which rebuild their
    /// weapon through SyncEquipment when it changes. In zombie form it is forced to 0.
    /// </summary>
    public int EquipedWeapon;

    public CharacterController Controller;
    /// <summary>
    /// Seconds elapsed since the current jump began. It is reset to 0 every frame the controller is
    /// grounded.
    /// </summary>
    public float JumpRealTime;
    public float JumpRealTime_1;
    public float JumpRealTime_2;
    /// <summary>
    /// JumpRealTime from the previous frame. Jump evaluates the arc at both times, and the
    /// difference becomes this frame's vertical step.
    /// </summary>
    public float JumpRealTime_before;
    public float StartVelocity;
    public bool isJumping;
    public bool AttackEnd_b;
    /// <summary>
    /// Constant downward step per frame while not jumping, and the curvature of the jump arc while
    /// jumping. It is recomputed on each Equip_Detail, so weapon Weight changes jump height.
    /// </summary>
    public float Gravity;
    public float Jump_Distance;
    public float Jump_Distance_1;
    public float Jump_Distance_2;
    public float Jump_Distance_Before;
    #endregion
    #region
    public GameObject WeaponCameraParent;
    public GameObject MainCamera;
    public Transform MainCameraTransform;
    public GameObject WeaponCamera;
    public PhotonView PV;
    #endregion
    #region
    public GameObject Character_Model;
    public bool CharacterColorDefault;
    public float DamageColorChangeTime;
    public bool HeadShotOn;
    /// <summary>
    /// Pool of three hit effects placed on enemies this player hits. They are children of this
    /// transform, so they survive the model rebuild on rebirth.
    /// </summary>
    public GameObject[] PCDecal;
    public string LastAttackPlayerName;
    /// <summary>
    /// Names of up to eight recent attackers, used to award assists when this player dies. Only the
    /// owning client fills them in OnDamaged.
    /// </summary>
    public string[] HitMePlayerName;
    /// <summary>
    /// Seconds since each HitMePlayerName slot was filled. They rise every frame in
    /// CheckLeaveTime_Mine and are reset to AssistTime_Set after each death.
    /// </summary>
    public float[] HitMeTime;
    #endregion
    #region
    public int PlayerIndex;
    public UILabel PlayerName;
    public string PlayerName_S;
    public string PlayerName_S_Before;
    public GameObject PlayerName_Ob;
    /// <summary>
    /// Team label: "Team A", "Team B" or "None". CheckStatus copies it to the GameObject tag, and
    /// Impack uses that tag to tell friend from foe. It is streamed to remote copies.
    /// </summary>
    public string PlayerTag = "Null";
    /// <summary>
    /// Last PlayerTag that layers and colours were applied for. Check_Color compares the two so the
    /// work runs only when the team changes.
    /// </summary>
    public string PlayerTaged = "Null";
    /// <summary>
    /// Latch that makes Check_Zombie send the rebirth RPC once, on the first frame Zombie_On
    /// becomes true.
    /// </summary>
    public bool Zombie_On_Before;
    public bool Zombie_On;
    public UILabel PlayerRank;
    public bool OnPlayerRank;

    /// <summary>
    /// Growth level in the "zombieio" mode. It is a 1-based row into LevelStatusInCombat, which
    /// supplies MaxHP and Scale.
    /// </summary>
    public int PlayerIOLevel;
    public int CurHP;
    public int CurHP_Before;
    public int MaxHP_Before;
    public int AttackPower;
    public float Scale;

    //Equipment
    public int CurAmmo;
    public int GetGold;
    public bool Reload;
    public bool Reloaded;

    public bool DidOutline;
    public int PlayerCountIn;

    public bool Dead;
    public bool Dead_Before;

    /// <summary>
    /// Starts at 1000, which can never equal an Euler angle, so the first SyncSight_Y call always
    /// computes a pose instead of returning early.
    /// </summary>
    public float Sight_Y = 1000f;
    public float Sight_Y_before;
    public float MainCameraTransformX;
    public float CurMainCameraTransformX;
    public float VerticalAnimation;
    /// <summary>
    /// Movement animation speed, streamed from the owner. SyncSpeed pushes it to the Animator as an
    /// int only when it changes.
    /// </summary>
    public float Speed_Int;
    public float Speed_Ago_Int = 1f;
    public int Animation_int_Before;
    public int Animation_int;
    public int WeaponType_int;

    public Vector3 BulletLaunchPosition;

    public int KillCount;
    public int DeadCount;
    public int AssistCount;
    public int AssistCount_Before;

    //Battle
    int BlueTeamKillCount;
    int RedTeamKillCount;
    #endregion
    #region
    public GameObject HeadCollider;
    public GameObject BodyCollider;
    public GameObject MeleeCollider;
    public GameObject PointLight_Weapon;
    public GameObject PointLight_Character;
    public string CharacterID;
    public string WeaponID;
    public bool CanCombat;
    public Vector3 AimSpray;
    public float AimSpray_X;
    public float AimSpray_Y;
    /// <summary>
    /// Remaining lifetimes of the PCDecal pool. A slot at or below zero is free and its effect is
    /// hidden.
    /// </summary>
    public float[] DecalTime;
    public float[] DecalTime_BackGround;
    public GameObject[] Decal_BackGround;
    public float Hit_Text_Time;
    public float Hit_Text_Time_Set;
    public bool OutLineStart;
    public bool DisConnecedOtherPlayer;
    /// <summary>
    /// Melee candidates that Impack raycasts toward when the weapon type is 4. Entries destroyed
    /// elsewhere are pruned as they are met.
    /// </summary>
    public List<GameObject> TargetList;
    /// <summary>
    /// Local build progress of this copy: 1 after one-time HUD setup, 2 after entering the view, 3
    /// after the combat model is built. Update keys most of its gates to it.
    /// </summary>
    public int Step_InPlayer = 0;
    /// <summary>
    /// Room stage this copy is at. On remote copies it arrives through OnPhotonSerializeView, and
    /// building starts there when it reaches 3.
    /// </summary>
    public int Step_InRoom = 0;
    public bool Camera_PlayerView;
    public bool ChangeColor_ThisClientCombatStart;
    /// <summary>
    /// Last value of Player_Property.Instance.MyCharacterBoundColorStep seen by this copy. Each
    /// rebirth increments the shared counter, which makes every controller on the client recolour
    /// itself once.
    /// </summary>
    public int MyCharacterBoundColorStep;
    /// <summary>
    /// Raycast mask. It excludes recognition and melee trigger layers, plus this player's own team
    /// layer once ChangeLayer has run, so shots pass through teammates.
    /// </summary>
    public int layerMask;
    /// <summary>
    /// Spawn protection flag, true for five seconds after each GotoPlayerStartPoint. It is
    /// streamed, so the attacker's copy sees it and Impack_Detail refuses damage.
    /// </summary>
    public bool OnNoDamaged;
    #endregion
    /// <summary>
    /// Property block shared by the tint, outline and damage-flash code. It is created in
    /// Make_PCAsset, so those methods need the model to be built first.
    /// </summary>
    MaterialPropertyBlock mpb;
    UITextList textList;

    public float test;
    ExitGames.Client.Photon.Hashtable someCustomPropertiesToSet = new ExitGames.Client.Photon.Hashtable();
    ExitGames.Client.Photon.Hashtable propsToSet = new ExitGames.Client.Photon.Hashtable();
    /// <summary>
    /// Accumulated camera pitch. RotationCamera clamps its x to ±90, and GotoPlayerStartPoint
    /// resets it on every spawn.
    /// </summary>
    public Vector3 CameraEuler = Vector3.zero;
    void Awake()
    {
        // The PhotonView must be fetched before the ownership check just below.
        Photon_ini();
        MeleeTargetList_ini();
        if (PV.isMine)
        {
            Instance = this;
            // Flags to Room_Property that the local player controller exists.
            Room_Property.Instance.PlayerZ_On = true;
        }
    }
    void Start()
    {
        // Only the owner reads the room, camera and saved character choice. Remote copies wait for
        // those values through the stream.
        if (PV.isMine)
        {
            PlayerIndex_ini();
            MainCamera_ini();
            Room_Property.Instance.RoomProperty_ini();
            Room_Property.Instance.PlayerProperty_ini();
            Room_Property.Instance.MakeStage_ini();
        }
    }
    void Update()
    {
        // PlayerCountIn is set in Start for the owner and by the stream for remote copies, so a
        // remote copy stays idle until its first serialized update arrives.
        if (PlayerCountIn == 0)
        {
            return;
        }
        if (Room_Property.Instance.Lobby_Immediate == true)
        {
            return;
        }
        if (PV.isMine)
        {
            // Step_InPlayer below 1 means the HUD, stage objects and user list have not been set
            // up yet. The block advances it to 1 so this runs once.
            if (Step_InPlayer < 1)
            {
                PlayerStatus_ini();
                UI_HUDCombat.Instance.MainScene();
                StageObjectManager.Instance.Open_StageObject();
                Room_Property.Instance.UserList_ini();
                StartCoroutine(Room_Property.Instance.AutoShow());
                Step_InPlayer = 1;
            }
            if (Step_InPlayer > 0)
            {
                Room_Property.Instance.TestText();
            }
            if (Step_InPlayer == 1 && Room_Property.Instance.CombatPlayerCount >= 1)
            {
                Room_Property.Instance.View_Camera();
            }
            // Camera entry and its play-button check run only when the room is exactly at stage 2.
            // A player who joins at stage 3 skips them but still advances to Step_InPlayer 2.
            if (Step_InPlayer < 2 && Step_InRoom >= 2)
            {
                if (Step_InRoom == 2)
                {
                    Set_MainCamera_EnterView();
                    StartCoroutine(Room_Property.Instance.Check_PlayButton());
                }
                UI_HUDCombat.Instance.Started = true;
                Step_InPlayer = 2;
            }
            // Entry into combat for the owner: team, combat list, model, first weapon, spawn point
            // and the p_gamestep property. The p_gamestep change uses the compare-and-set in
            // Set_PlayerValue_Int.
            if (Step_InPlayer < 3 && Step_InRoom >= 3)
            {
                Room_Property.Instance.ConfirmTeam();
                Room_Property.Instance.AddCombatPlayer(this.gameObject);
                Make_PCAsset();
                UI_HUDCombat.Instance.Equip_1();
                GotoPlayerStartPoint();
                // In "zombieio" every player starts as a zombie: TurnZombie_3Sec sets Zombie_On
                // shortly after the model exists, and Check_Zombie then triggers the rebirth.
                if (Room_Property.Instance.r_mode == "zombieio")
                {
                    StartCoroutine(TurnZombie_3Sec());
                }
                Set_PlayerValue_Int("p_gamestep", (int)PhotonNetwork.player.CustomProperties["p_gamestep"], 3);
                UI_HUDCombat.Instance.Close_ViewingModeMassage();
                StartCoroutine(SoundManager.Instance.SoundOff(SoundManager.Instance.BGM));
                UI_HUDCombat.Instance.Enter_Massage();
                Tutorial.Instance.Check_Tutorial();
                Step_InPlayer = 3;
            }
            // Jump runs before Move, so the ForceVector it writes is used by Move in the same
            // frame.
            if (Step_InRoom == 3)
            {
                Jump();
                Room_Property.Instance.IniTime_Other();
            }
            if (Step_InRoom >= 2)
            {
                Move();
            }
            Check_Timer();
            Room_Property.Instance.CheckCombatStart();
            // Before combat only movement, the timer and the combat-start check run. Shooting and
            // combat HUD work need the model and weapon built at Step_InPlayer 3.
            if (Step_InPlayer < 3)
            {
                return;
            }
            CheckMuzzle();
            CheckAttackEnd();
            Attack();
            SocialMotion_Mine();
            Set_SyncSight_Y();
            CheckLeaveTime_Mine();
            CheckPlayerState();
            Drawray();
            Test_Distance();
            Sink_WeaponAni();
            Check_Zombie();
        }
        else
        {
            // A remote copy builds its model and weapon once the owner reports stage 3. It skips
            // the owner-only HUD and team steps.
            if (Step_InPlayer < 3 && Step_InRoom == 3)
            {
                Room_Property.Instance.AddCombatPlayer(this.gameObject);
                Make_PCAsset();
                GotoPlayerStartPoint();
                Step_InPlayer = 3;
            }
            if (Step_InPlayer < 3)
            {
                return;
            }
        }
        // Per-frame sync shared by the owner and remote copies. It applies streamed values such as
        // weapon, pitch, speed, reload, colour, emote and death state to this copy's Animator and
        // visuals.
        SyncEquipment();
        SyncSight_Y();
        SyncSpeed();
        CheckReload();
        CheckLeaveTime();
        CheckStatus();
        Check_Color();
        SocialMotion();
        PlayerNameRotation();
        Check_Dead();
    }
    /// <summary>
    /// Camera pitch is applied after Update, where Move has already turned the body. It only
    /// applies while the owner is alive in first person and the room is at stage 2 or later.
    /// </summary>
    void LateUpdate()
    {
        if (Step_InRoom < 2)
        {
            return;
        }
        if (Camera_PlayerView == false)
        {
            return;
        }
        if (PV.isMine == false)
        {
            return;
        }
        if (Dead == true)
        {
            return;
        }
        RotationCamera();
        
    }
    void RotationCamera()
    {
        // Vertical touch movement reduces the x angle, scaled by the zoom, touch and option
        // sensitivities and by deltaTime. Yaw is not set here because the camera inherits it from
        // the body turned in Move.
        CameraEuler += Vector3.left * Time.deltaTime * UserSingleton.Instance.RotationSpeed_Option_Zoom * UserSingleton.Instance.RotationSpeed_Touch_Y * UI_HUDCombat.Instance.TouchMove_Y * UserSingleton.Instance.RotationSpeed_Option;
        CameraEuler.x = Mathf.Clamp(CameraEuler.x, -90, 90);
        MainCameraTransform.localEulerAngles = CameraEuler;
    }
    #region Initial Photon PlayerIndex MainCamera MeleeTargetList Start PlayerStatus 
    void Photon_ini()
    {
        PV = GetComponent<PhotonView>();
        // Serialization sends only when watched values change, and unreliably, so remote copies
        // hold their last received state between updates.
        PV.synchronization = ViewSynchronization.UnreliableOnChange;
    }
    void MeleeTargetList_ini()
    {
        TargetList = new List<GameObject>();
    }
    void PlayerIndex_ini()
    {
        // Reading the room's player count also sets PlayerCountIn to a non-zero value, which opens
        // the Update gate for the owner.
        PlayerCountIn = PhotonNetwork.room.PlayerCount;
        PlayerIndex = PhotonNetwork.player.ID;
        // Row into the Character table, read from the saved key "EquipHuman".
        CharacterAssetIndex = ES2.Load<int>("EquipHuman");
    }
    void MainCamera_ini()
    {
        MainCamera = UserSingleton.Instance.MainCamera;
        MainCameraTransform = MainCamera.transform;
    }
    public void PlayerStatus_ini()
    {
        // Uses the saved name when running as the live version and a name has been saved.
        // Otherwise the Photon player ID becomes the name and the team label is prefixed in the
        // display.
        if (UserSingleton.Instance.LiveVersion == true && ES2.Exists("PlayerName") == true)
        {
            PlayerName_S = ES2.Load<string>("PlayerName");
            PhotonNetwork.player.NickName = ES2.Load<string>("PlayerName");
            PlayerRank.text = string.Format("{0}", "Rank #" + UserSingleton.Instance.PlayerRank);
            PlayerName.text = PlayerName_S;
        }
        else
        {
            PlayerName_S = string.Format("{0}", PhotonNetwork.player.ID);
            PhotonNetwork.player.NickName = string.Format("{0}", PlayerName_S);
            PlayerRank.text = string.Format("{0}", "Rank #" + UserSingleton.Instance.PlayerRank);
            PlayerName.text = PlayerTag + " / " + PlayerName_S;
        }
    }
    void Set_MainCamera_EnterView()
    {
        Camera_PlayerView = true;
        // Attaches the camera to the root of this player at head height with zero rotation, so it
        // follows the body's position and yaw.
        MainCameraTransform.parent = transform.root;
        MainCameraTransform.localPosition = new Vector3(0f, 2.3f, 0f);
        MainCameraTransform.localEulerAngles = new Vector3(0f, 0f, 0f);
    }
    #endregion
    #region Assets make
    public void GotoPlayerStartPoint()
    {
        // Only the owner moves itself. Remote copies receive their position from elsewhere, so
        // this does nothing on them.
        if (PV.isMine == false)
        {
            return;
        }
        // Every spawn starts the five-second OnNoDamaged window.
        StartCoroutine(NoDamaged_AfterDead());
        if (Room_Property.Instance.r_mode == "defence")
        {
            float RandX = UnityEngine.Random.Range(-14f, 14f);
            float RandZ = UnityEngine.Random.Range(-14f, 14f);
            // Scatters spawns across a square of ±14 units around the defence start point, then
            // faces the defence aim point.
            transform.position = StageObjectManager.Instance.StartPoint_Defence.position + new Vector3(RandX, 0f, RandZ);
            transform.LookAt(StageObjectManager.Instance.StartPoint_Defence_Aim);
        }
        else if (Room_Property.Instance.r_mode == "teambattle")
        {
            float RandX = UnityEngine.Random.Range(-30f, 30f);
            float RandZ = UnityEngine.Random.Range(-20f, 20f);
            // Team A and every other tag use separate start points, each with a ±30 by ±20
            // scatter.
            if (PlayerTag == "Team A")
            {
                transform.position = StageObjectManager.Instance.StartPoint_TeamBattle_Team_A.position + new Vector3(RandX, 0f, RandZ);
                transform.LookAt(StageObjectManager.Instance.StartPoint_TeamBattle_Team_A_Aim);
            }
            else
            {
                transform.position = StageObjectManager.Instance.StartPoint_TeamBattle_Team_B.position + new Vector3(RandX, 0f, RandZ);
                transform.LookAt(StageObjectManager.Instance.StartPoint_TeamBattle_Team_B_Aim);
            }
        }
        if (Room_Property.Instance.r_mode == "zombie")
        {
            float RandX = UnityEngine.Random.Range(-18f, 18f);
            float RandZ = UnityEngine.Random.Range(-30f, 30f);
            transform.position = StageObjectManager.Instance.StartPoint_Zombie.position + new Vector3(RandX, 0f, RandZ);
            transform.LookAt(StageObjectManager.Instance.StartPoint_Zombie_Aim);
        }
        if (Room_Property.Instance.r_mode == "zombieio")
        {
            float RandX = UnityEngine.Random.Range(-100f, 100f);
            float RandZ = UnityEngine.Random.Range(-100f, 100f);
            // Scatters ±100 units on both axes and lifts the spawn 55 units. No facing is set in
            // this mode.
            transform.position = StageObjectManager.Instance.StartPoint_ZombieIO.position + new Vector3(RandX, 55f, RandZ);
        }
        // Resets the vertical look pose and pitch so a respawn always begins looking level.
        VerticalAnimation = 0f;
        Animator.SetFloat("Head_Vertical_f", 0f);
        Animator.SetFloat("Body_Vertical_f", 0f);
        CameraEuler = Vector3.zero;
    }
    IEnumerator NoDamaged_AfterDead()
    {
        OnNoDamaged = true;
        yield return new WaitForSeconds(5f);
        OnNoDamaged = false;
    }
    public void Make_PCAsset()
    {
        mpb = new MaterialPropertyBlock();
        // Builds the third-person model from the prefab path stored in the Character row. Every
        // copy builds this model. Remote copies only build visuals, while the owner also builds
        // hands, decals and HUD links below.
        CharacterPreFabs = Instantiate(Resources.Load("Character_Prefabs/" + (string)UserSingleton.Instance.Character[CharacterAssetIndex]["CharacterPrefabsPath"])) as GameObject;
        CharacterPreFabs.transform.parent = transform;
        CharacterPreFabs.transform.localPosition = Vector3.zero;
        CharacterPreFabs.transform.localEulerAngles = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        Character_Model = CharacterPreFabs.transform.Find((string)UserSingleton.Instance.Character[CharacterAssetIndex]["CharacterModelPath"]).gameObject;
        // The component is added at runtime, so the hands clone made below from this model carries
        // it as well.
        CharacterPreFabs.AddComponent<CharacterAssetPrefabs>();
        CharacterAssetPrefabs_Script = CharacterPreFabs.GetComponent<CharacterAssetPrefabs>();
        Animator = CharacterPreFabs.GetComponent<Animator>();
        Animator.SetBool("Shoot_b", false);
        Controller = GetComponent<CharacterController>();
        HeadCollider.SetActive(true);
        BodyCollider.SetActive(true);
        MeleeCollider.SetActive(true);
        string WeaponAttachPath = "";
        // BodyType 1 rigs use a different joint hierarchy. The right-hand joint path must match
        // the rig, or WeaponAttach is null and the weapon cannot be parented.
        if ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["BodyType"] == 1)
        {
            WeaponAttachPath = "Hips_jnt/Spine_jnt/Spine_jnt 1/Chest_jnt/Shoulder_Right_jnt/Arm_Right_jnt/Forearm_Right_jnt/Hand_Right_jnt";
        }
        else
        {
            WeaponAttachPath = "Root_jnt/Hips_jnt/Body_jnt/Spine_jnt/UpperArm_Right_jnt/LowerArm_Right_jnt/Hand_Right_jnt";
        }
        WeaponAttach = CharacterPreFabs.transform.Find(WeaponAttachPath);
        MainCamera = UserSingleton.Instance.MainCamera;
        MainCameraTransform = MainCamera.transform;
        if (PV.isMine == true)
        {
            // The first-person arms are a clone of the full model. isWeapon marks the clone so its
            // CharacterAssetPrefabs can act differently from the body's.
            WeaponHandsPreFabs = Instantiate(CharacterPreFabs);
            WeaponHandsPreFabs.GetComponent<CharacterAssetPrefabs>().isWeapon = true;
            if (WeaponCamera == null)
            {
                WeaponCamera = UserSingleton.Instance.WeaponCamera;
            }
            WeaponCameraParent = GameObject.Find("WeaponCamera");
            WeaponHandsPreFabs.transform.parent = WeaponCameraParent.transform;
            // Offset that frames the cloned rig under the weapon camera parent. WeaponCameraParent
            // is found by the object name "WeaponCamera".
            WeaponHandsPreFabs.transform.localPosition = new Vector3(-0.17f, -2.43f, -0.05f);
            WeaponAnimator = WeaponHandsPreFabs.GetComponent<Animator>();
            WeaponAnimator.enabled = true;
            // AlwaysAnimate keeps the hands animating even though the weapon camera renders them
            // on a separate layer.
            WeaponAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            ChangeLayersRecursively(WeaponHandsPreFabs.transform, "WeaponCamera");
            string WeaponAttachPath_InHands = "";
            if ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["BodyType"] == 1)
            {
                WeaponAttachPath_InHands = "Hips_jnt/Spine_jnt/Spine_jnt 1/Chest_jnt/Shoulder_Right_jnt/Arm_Right_jnt/Forearm_Right_jnt/Hand_Right_jnt";
            }
            else
            {
                WeaponAttachPath_InHands = "Root_jnt/Hips_jnt/Body_jnt/Spine_jnt/UpperArm_Right_jnt/LowerArm_Right_jnt/Hand_Right_jnt";
            }
            WeaponAttach_InHands = WeaponHandsPreFabs.transform.Find(WeaponAttachPath_InHands);
            if (Room_Property.Instance.r_mode == "zombie" || Room_Property.Instance.r_mode == "zombieio")
            {

                // In zombie modes the three-slot decal pools are made only on the first life.
                // Later rebuilds keep the pools from that life, because those pools are children
                // of this transform and not of the destroyed model.
                if ((bool)PhotonNetwork.player.CustomProperties["p_deadonce"] == false)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        PCDecal[i] = Instantiate(Resources.Load("FX/CFXM_Hit_B Red")) as GameObject;
                        PCDecal[i].transform.parent = transform;
                        Decal_BackGround[i] = Instantiate(Resources.Load("FX/CFXM_Hit_C Directional White")) as GameObject;
                        Decal_BackGround[i].transform.parent = transform;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    PCDecal[i] = Instantiate(Resources.Load("FX/CFXM_Hit_B Red")) as GameObject;
                    PCDecal[i].transform.parent = transform;
                    Decal_BackGround[i] = Instantiate(Resources.Load("FX/CFXM_Hit_C Directional White")) as GameObject;
                    Decal_BackGround[i].transform.parent = transform;
                }
            }
            WeaponCamera.SetActive(true);
            PlayerView();
            // Layer 9 marks the owner's own root. Impack ignores hits on layer 9, and the body and
            // name are moved to PlayerOb, which the first-person main camera does not render.
            this.gameObject.layer = 9;
            ChangeLayersRecursively(CharacterPreFabs.transform, "PlayerOb");
            ChangeLayersRecursively(PlayerName_Ob.transform, "PlayerOb");
            for (int i = 0; i < 3; i++)
            {
                ChangeLayersRecursively(PCDecal[i].transform, "Default");
            }
            for (int i = 0; i < 3; i++)
            {
                ChangeLayersRecursively(Decal_BackGround[i].transform, "Default");
            }
            UI_HUDCombat.Instance.CharacterAssetPrefabs = CharacterAssetPrefabs_Script;
            // A human build enables the human HUD buttons. A zombie build tints the first-person
            // arms green with the same colour CheckLeaveTime restores after a damage flash.
            if (Zombie_On == false)
            {
                UI_HUDCombat.Instance.Set_Human_UIButton();
            }
            else
            {
                mpb.SetColor("_Color", new Color32(144, 204, 120, 255));
                WeaponHandsPreFabs.transform.Find((string)UserSingleton.Instance.Character[CharacterAssetIndex]["CharacterModelPath"]).gameObject.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
            }
        }
        if (PV.isMine == true && Room_Property.Instance.r_mode == "defence")
        {
            PointLight_Weapon = Instantiate(Resources.Load<GameObject>("Light/PointLight_Weapon")) as GameObject;
            PointLight_Weapon.transform.parent = WeaponCameraParent.gameObject.transform;
            PointLight_Weapon.transform.localPosition = Vector3.zero;
            PointLight_Character = Instantiate(Resources.Load<GameObject>("Light/PointLight_Character")) as GameObject;
            PointLight_Character.transform.parent = gameObject.transform;
            PointLight_Character.transform.localPosition = new Vector3(0.178f, -0.061f, 0.72f);
            // In defence mode the lights are built but switched off during daytime once the local
            // room is in stage 3.
            if (DefenceMode.Instance.Night == false && Instance.Step_InRoom == 3)
            {
                PointLight_Weapon.SetActive(false);
                PointLight_Character.SetActive(false);
            }
        }
        // Stats must be computed before the weapon is equipped, because Equip_Detail derives
        // MoveSpeed, JumpDistance and Accuracy from the character values set here.
        MakeStatus();
        Check_Color();
        PlayerName_Ob.gameObject.SetActive(true);
        if (PV.isMine)
        {
            OnEnterMassage();
        }
    }
    [PunRPC]
    public void ReBirth_Make_PCAsset(int EquipZombie)
    {
        // Ignored on copies that are not in combat yet. Such a copy builds with the streamed
        // CharacterAssetIndex when it reaches stage 3 instead.
        if (Step_InRoom != 3)
        {
            return;
        }
        StartCoroutine("ReBirth_Make_PCAsset_Co", EquipZombie);
    }
    /// <summary>
    /// Runs on every copy of the player. Zombie_On is set first, so SyncEquipment stops swapping
    /// weapons during the DeadingTime delay. The human model and arms are then destroyed and
    /// rebuilt from the zombie row.
    /// </summary>
    IEnumerator ReBirth_Make_PCAsset_Co(int EquipZombie)
    {
        Zombie_On = true;
        yield return new WaitForSeconds(DeadingTime);
        Destroy(WeaponHandsPreFabs);
        Destroy(CharacterPreFabs);
        CharacterAssetIndex = EquipZombie;
        Make_PCAsset();
        Animator.SetBool("Zombie_b", true);
        if (PV.isMine)
        {
            // WeaponType 4 sends the owner's attacks down the melee path in Impack and stops
            // Equip_Detail from attaching muzzle flashes.
            UserSingleton.Instance.WeaponType = 4;
        }
        EquipedWeapon = 0;
        WeaponType_int = 0;
        CurWeapon = EquipedWeapon;
        Equip_Detail(CurWeapon);
        if (PV.isMine)
        {
            // In "zombie" a converted player announces itself to all and moves to Team B. In
            // "zombieio" it drops to the "None" team. Both branches mark p_deadonce, which changes
            // later respawn rules in AfterDead.
            if ((string)PhotonNetwork.room.CustomProperties["r_mode"] == "zombie")
            {
                if (Room_Property.Instance.r_gameend == false)
                {
                    Massage.Instance.Do_Massage_Bottom("M_Plagued", 5f, Color.red);
                }
                PV.RPC("BeZombieMessage", PhotonTargets.All);
                Room_Property.Instance.Set_PlayerValue_Bool("p_deadonce", true);
                Room_Property.Instance.Set_Team_B();
                UserSingleton.Instance.PlayerTag = PlayerTag;
            }
            else if ((string)PhotonNetwork.room.CustomProperties["r_mode"] == "zombieio")
            {
                Room_Property.Instance.Set_PlayerValue_Bool("p_deadonce", true);
                Room_Property.Instance.Set_Team_None();
                UserSingleton.Instance.PlayerTag = PlayerTag;
            }
            UI_HUDCombat.Instance.Set_Zombie_UIButton();
            SoundManager.Instance.Z_TurnZombie_isMine.Play();
            PlaySound_TurnZombie();
            SoundManager.Instance.ZombieBackGroundSound();
            UI_HUDCombat.Instance.ZombieFace.spriteName = "Character_" + string.Format("{0}", ES2.Load<int>("EquipZombie"));
            UI_HUDCombat.Instance.ZombieFace.gameObject.SetActive(true);
            UI_HUDCombat.Instance.ZombieFace_BackGround.SetActive(true);
            UI_HUDCombat.Instance.Zoom.SetActive(false);
        }
        // Bumping the shared counter makes every controller on this client re-run Change_Color in
        // Check_Color, so outlines reflect the new team at once.
        Player_Property.Instance.MyCharacterBoundColorStep = Player_Property.Instance.MyCharacterBoundColorStep + 1;
    }
    public void PlaySound_TurnZombie()
    {
        SoundManager.Instance.PlayerTurnZombie();
    }
    /// <summary>
    /// Moves the hit colliders to a per-team layer (12, 13 or 14) and removes that layer from
    /// layerMask, so this player's raycasts skip teammates. "None" excludes no team layer, so
    /// everyone is a valid target.
    /// </summary>
    void ChangeLayer()
    {
        if (PlayerTag == "Team A")
        {
            HeadCollider.layer = 12;
            BodyCollider.layer = 12;
            gameObject.layer = 12;
            layerMask = ~((1 << LayerMask.NameToLayer("RecongnintionCollider")) |
                                (1 << LayerMask.NameToLayer("MeleeAttackCollider")) |
                                (1 << 12));
        }
        else if (PlayerTag == "Team B")
        {
            HeadCollider.layer = 13;
            BodyCollider.layer = 13;
            gameObject.layer = 13;
            layerMask = ~((1 << LayerMask.NameToLayer("RecongnintionCollider")) |
                                (1 << LayerMask.NameToLayer("MeleeAttackCollider")) |
                                (1 << 13));
        }
        else if (PlayerTag == "None")
        {
            HeadCollider.layer = 14;
            BodyCollider.layer = 14;
            gameObject.layer = 14;
            layerMask = ~((1 << LayerMask.NameToLayer("RecongnintionCollider")) |
                                (1 << LayerMask.NameToLayer("MeleeAttackCollider")));
        }
    }
    /// <summary>
    /// Recolours in three cases: the team changed after stage 3, a rebirth bumped the shared colour
    /// counter, or the local player has just reached Step_InPlayer 3. Each trigger fires once per
    /// change.
    /// </summary>
    void Check_Color()
    {
        if (Step_InRoom == 3 && PlayerTaged != PlayerTag)
        {
            PlayerTaged = PlayerTag;
            ChangeLayer();
            Change_Color();
        }
        if (Player_Property.Instance.MyCharacterBoundColorStep != MyCharacterBoundColorStep)
        {
            MyCharacterBoundColorStep = Player_Property.Instance.MyCharacterBoundColorStep;
            Change_Color();
        }
        if (ChangeColor_ThisClientCombatStart == false && Instance.Step_InPlayer == 3)
        {
            ChangeColor_ThisClientCombatStart = true;
            Change_Color();
        }
    }
    /// <summary>
    /// Colours are judged from the viewing client's side, because UserSingleton.Instance.PlayerTag
    /// is the local player's team. Each client can therefore paint the same avatar differently.
    /// Nothing is painted until at least two players are in combat.
    /// </summary>
    public void Change_Color()
    {
        if (Room_Property.Instance.CombatPlayerCount < 2)
        {
            return;
        }
        // In stage 1 names take their team colour and every outline is hidden: alpha 0 at width
        // 0.002.
        if (Instance.Step_InRoom == 1)
        {
            mpb.SetColor("_OutlineColor", new Color32(255, 255, 255, 0));
            mpb.SetFloat("_Outline", 0.002f);
            Character_Model.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
            if (PlayerTag == "Team A")
            {
                if (UserSingleton.Instance.LiveVersion == true)
                {
                    PlayerName.text = "[33FF22FF]" + PlayerName_S;
                }
                else
                {
                    PlayerName.text = "[33FF22FF]" + PlayerTag + " / " + PlayerName_S;
                }
            }
            else if (PlayerTag == "Team B")
            {
                if (UserSingleton.Instance.LiveVersion == true)
                {
                    PlayerName.text = "[FF2222FF]" + PlayerName_S;
                }
                else
                {
                    PlayerName.text = "[FF2222FF]" + PlayerTag + " / " + PlayerName_S;
                }
            }
        }
        else if (Instance.Step_InRoom == 2 || Instance.Step_InRoom == 3)
        {
            // Before combat starts everyone shows as a friend with a hidden outline.
            if (Room_Property.Instance.r_oncombat == false)
            {
                if (UserSingleton.Instance.LiveVersion == true)
                {
                    PlayerName.text = "[33FF22FF]" + PlayerName_S;
                }
                else
                {
                    PlayerName.text = "[33FF22FF]" + PlayerTag + " / " + PlayerName_S;
                }
                mpb.SetColor("_OutlineColor", new Color32(255, 255, 255, 0));
                mpb.SetFloat("_Outline", 0.002f);
                Character_Model.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
            }
            else
            {
                // When the viewer has no team (free-for-all), every avatar is painted as an enemy.
                // The thick red outline appears only if the saved OutLine_On option is set.
                if (UserSingleton.Instance.PlayerTag == "None")
                {
                    if (UserSingleton.Instance.LiveVersion == true)
                    {
                        PlayerName.text = "[FF2222FF]" + PlayerName_S;
                    }
                    else
                    {
                        PlayerName.text = "[FF2222FF]" + PlayerTag + " / " + PlayerName_S;
                    }
                    if (ES2.Load<bool>("OutLine_On") == true)
                    {
                        mpb.SetColor("_OutlineColor", new Color32(255, 0, 0, 255));
                        mpb.SetFloat("_Outline", 0.005f);
                        Character_Model.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
                    }
                    else
                    {
                        mpb.SetColor("_OutlineColor", new Color32(255, 255, 255, 0));
                        mpb.SetFloat("_Outline", 0.002f);
                        Character_Model.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
                    }
                }
                else if (PlayerTag == UserSingleton.Instance.PlayerTag)
                {
                    if (UserSingleton.Instance.LiveVersion == true)
                    {
                        PlayerName.text = "[33FF22FF]" + PlayerName_S;
                    }
                    else
                    {
                        PlayerName.text = "[33FF22FF]" + PlayerTag + " / " + PlayerName_S;
                    }
                    mpb.SetColor("_OutlineColor", new Color32(255, 255, 255, 0));
                    mpb.SetFloat("_Outline", 0.002f);
                    Character_Model.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
                }
                else
                {
                    if (UserSingleton.Instance.LiveVersion == true)
                    {
                        PlayerName.text = "[FF2222FF]" + PlayerName_S;
                    }
                    else
                    {
                        PlayerName.text = "[FF2222FF]" + PlayerTag + " / " + PlayerName_S;
                    }
                    if (ES2.Load<bool>("OutLine_On") == true)
                    {
                        mpb.SetColor("_OutlineColor", new Color32(255, 0, 0, 255));
                        mpb.SetFloat("_Outline", 0.005f);
                        Character_Model.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
                    }
                    else
                    {
                        mpb.SetColor("_OutlineColor", new Color32(255, 255, 255, 0));
                        mpb.SetFloat("_Outline", 0.002f);
                        Character_Model.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
                    }
                }
            }
        }
    }
    #endregion
    #region
    /// <summary>
    /// Turns the name and rank labels, and the defence tent label, to face the local camera, so
    /// they stay readable from any side.
    /// </summary>
    void PlayerNameRotation()
    {
        PlayerName.gameObject.transform.rotation = Quaternion.LookRotation(MainCameraTransform.forward, MainCameraTransform.up);
        PlayerRank.transform.rotation = Quaternion.LookRotation(MainCameraTransform.forward, MainCameraTransform.up);
        if (Room_Property.Instance.r_mode == "defence")
        {
            DefenceMode.Instance.Tent_T.gameObject.transform.rotation = Quaternion.LookRotation(MainCameraTransform.forward, MainCameraTransform.up);
        }
    }
    #endregion
    #region
    public void PlayerView()
    {
        Camera_PlayerView = true;
        WeaponCamera.SetActive(true);
        ChangeLayersRecursively(PlayerName_Ob.transform, "PlayerOb");
        // First-person view removes the PlayerOb layer from the main camera so the player's own
        // body and name do not block the view, while the weapon camera draws the arms.
        MainCamera.GetComponent<Camera>().cullingMask &= (~(1 << LayerMask.NameToLayer("PlayerOb")));
        MainCameraTransform.parent = transform.root;
        MainCameraTransform.localPosition = new Vector3(0f, 2.3f, 0f);
        MainCameraTransform.localEulerAngles = new Vector3(0f, 0f, 0f);
    }
    /// <summary>
    /// Third-person death camera: PlayerOb is shown again and the camera is placed 10 up and 10
    /// back on this player, looking at it.
    /// </summary>
    public void PlayerView_Dead()
    {
        Camera_PlayerView = false;
        ChangeLayersRecursively(PlayerName_Ob.transform, "Default");
        MainCamera.GetComponent<Camera>().cullingMask |= (1 << LayerMask.NameToLayer("PlayerOb"));
        WeaponCamera.SetActive(false);
        MainCameraTransform.parent = transform.gameObject.transform;
        MainCameraTransform.localPosition = new Vector3(0f, 10f, -10f);
        MainCameraTransform.LookAt(transform.gameObject.transform);
    }
    void MakeStatus()
    {
        // Each stat maps a table level linearly into a [Min, Max] band using integer maths,
        // multiplying before dividing. For example, Min 100, Max 200, First_Level 1, Level 10 and
        // a value of 6 give 100 + 5*100/10 = 150.
        if (Room_Property.Instance.r_mode == "defence" || Room_Property.Instance.r_mode == "teambattle" || Room_Property.Instance.r_mode == "zombie")
        {
            if (Zombie_On == false)
            {
                MaxHP = GamebalanceManager.Instance.HP_Min + ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["Health"] - GamebalanceManager.Instance.First_Level) * (GamebalanceManager.Instance.HP_Max - GamebalanceManager.Instance.HP_Min) / (GamebalanceManager.Instance.Level);
                Accuracy_CH = GamebalanceManager.Instance.Accuracy_Min + ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["Accuracy"] - GamebalanceManager.Instance.First_Level) * (GamebalanceManager.Instance.Accuracy_Max - GamebalanceManager.Instance.Accuracy_Min) / (GamebalanceManager.Instance.Level);
            }
            else
            {
                MaxHP = GamebalanceManager.Instance.Zombie_HP_Min + ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["Health"] - GamebalanceManager.Instance.First_Level) * (GamebalanceManager.Instance.Zombie_HP_Max - GamebalanceManager.Instance.Zombie_HP_Min) / (GamebalanceManager.Instance.Level);
                // Zombies use the zombie HP band, and their character accuracy is doubled.
                Accuracy_CH = (GamebalanceManager.Instance.Accuracy_Min + ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["Accuracy"] - GamebalanceManager.Instance.First_Level) * (GamebalanceManager.Instance.Accuracy_Max - GamebalanceManager.Instance.Accuracy_Min) / (GamebalanceManager.Instance.Level)) * 2;
            }
            MoveSpeed_Ch = GamebalanceManager.Instance.Move_Min + ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["Move"] - GamebalanceManager.Instance.First_Level) * (GamebalanceManager.Instance.Move_Max - GamebalanceManager.Instance.Move_Min) / (GamebalanceManager.Instance.Level);
            JumpPower = GamebalanceManager.Instance.Jump_Min + ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["Jump"] - GamebalanceManager.Instance.First_Level) * (GamebalanceManager.Instance.Jump_Max - GamebalanceManager.Instance.Jump_Min) / (GamebalanceManager.Instance.Level);
            HeadShotDefence = GamebalanceManager.Instance.HeadShotDefence_Min + ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["HeadShotDefence"] - GamebalanceManager.Instance.First_Level) * (GamebalanceManager.Instance.HeadShotDefence_Max - GamebalanceManager.Instance.HeadShotDefence_Min) / (GamebalanceManager.Instance.Level);
            HeadShotDefence_Rate = (HeadShotDefence - 48) / 96f;
        }
        else if (Room_Property.Instance.r_mode == "zombieio")
        {
            PlayerIOLevel = 1;
            // In "zombieio" the zombie HP from the band is scaled by the level row's MaxHP
            // percentage. For example, a row value of 150 turns a band HP of 200 into 300. Scale
            // works the same way, so 120 becomes 1.2.
            MaxHP = (int)((int)UserSingleton.Instance.LevelStatusInCombat[PlayerIOLevel - 1]["MaxHP"] / 100f * (GamebalanceManager.Instance.Zombie_HP_Min + ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["Health"] - GamebalanceManager.Instance.First_Level) * (GamebalanceManager.Instance.Zombie_HP_Max - GamebalanceManager.Instance.Zombie_HP_Min) / (GamebalanceManager.Instance.Level)));
            CurHP = MaxHP;
            Accuracy_CH = GamebalanceManager.Instance.Accuracy_Min + ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["Accuracy"] - GamebalanceManager.Instance.First_Level) * (GamebalanceManager.Instance.Accuracy_Max - GamebalanceManager.Instance.Accuracy_Min) / (GamebalanceManager.Instance.Level);
            MoveSpeed_Ch = GamebalanceManager.Instance.Move_Min + ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["Move"] - GamebalanceManager.Instance.First_Level) * (GamebalanceManager.Instance.Move_Max - GamebalanceManager.Instance.Move_Min) / (GamebalanceManager.Instance.Level);
            AttackPower = GamebalanceManager.Instance.Zombie_AttackPower_Min + ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["ZombieAttackPower"] - GamebalanceManager.Instance.First_Level) * (GamebalanceManager.Instance.Zombie_AttackPower_Max - GamebalanceManager.Instance.Zombie_AttackPower_Min) / (GamebalanceManager.Instance.Level);
            JumpPower = GamebalanceManager.Instance.Jump_Min + ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["Jump"] - GamebalanceManager.Instance.First_Level) * (GamebalanceManager.Instance.Jump_Max - GamebalanceManager.Instance.Jump_Min) / (GamebalanceManager.Instance.Level);
            Scale = (int)UserSingleton.Instance.LevelStatusInCombat[PlayerIOLevel - 1]["Scale"] / 100f;
            gameObject.transform.localScale = new Vector3(Scale, Scale, Scale);
        }
        if (UserSingleton.Instance.LiveVersion == true && ES2.Exists("PlayerName") == true)
        {
            PlayerName.text = PlayerName_S;
        }
        else
        {
            PlayerName.text = PlayerTag + " / " + PlayerName_S;
        }
        // Every rebuild starts at full health.
        CurHP = MaxHP;
    }
    void SyncEquipment()
    {
        // Zombies keep their fixed weapon 0, so streamed weapon changes are ignored.
        if (Zombie_On == true)
        {
            return;
        }
        if (CurWeapon != EquipedWeapon)
        {
            Equip_Detail(EquipedWeapon);
            CurWeapon = EquipedWeapon;
        }
    }
    void Equip_Detail(int WeaponIndex)
    {
        // Sets the attack animation speed for the weapon's animation family from AniSpeed / 1000.
        // For example, 1200 plays at 1.2×. Only the owner has a WeaponAnimator, which is why that
        // call is guarded.
        if ((int)UserSingleton.Instance.Weapon[WeaponIndex]["Animation"] == 1)
        {
            if (PV.isMine == true)
            {
                WeaponAnimator.SetFloat("Set_Handgun_Shoot_Speed", (int)UserSingleton.Instance.Weapon[WeaponIndex]["AniSpeed"] / 1000f);
            }
            Animator.SetFloat("Set_Handgun_Shoot_Speed", (int)UserSingleton.Instance.Weapon[WeaponIndex]["AniSpeed"] / 1000f);
        }
        else if ((int)UserSingleton.Instance.Weapon[WeaponIndex]["Animation"] == 2)
        {
            if (PV.isMine == true)
            {
                WeaponAnimator.SetFloat("Set_Auto_SingleShot_Speed", (int)UserSingleton.Instance.Weapon[WeaponIndex]["AniSpeed"] / 1000f);
            }
            Animator.SetFloat("Set_Auto_SingleShot_Speed", (int)UserSingleton.Instance.Weapon[WeaponIndex]["AniSpeed"] / 1000f);
        }
        else if ((int)UserSingleton.Instance.Weapon[WeaponIndex]["Animation"] == 3)
        {
            if (PV.isMine == true)
            {
                WeaponAnimator.SetFloat("Set_Auto_SingleShot_Speed 0", (int)UserSingleton.Instance.Weapon[WeaponIndex]["AniSpeed"] / 1000f);
            }
            Animator.SetFloat("Set_Auto_SingleShot_Speed", (int)UserSingleton.Instance.Weapon[WeaponIndex]["AniSpeed"] / 1000f);
        }
        else if ((int)UserSingleton.Instance.Weapon[WeaponIndex]["Animation"] == 8)
        {
            if (PV.isMine == true)
            {
                WeaponAnimator.SetFloat("Set_PRG_Shoot_Speed", (int)UserSingleton.Instance.Weapon[WeaponIndex]["AniSpeed"] / 1000f);
            }
            Animator.SetFloat("Set_PRG_Shoot_Speed", (int)UserSingleton.Instance.Weapon[WeaponIndex]["AniSpeed"] / 1000f);
        }
        else if ((int)UserSingleton.Instance.Weapon[WeaponIndex]["Animation"] == 13)
        {
            if (PV.isMine == true)
            {
                WeaponAnimator.SetFloat("Set_OneHanded_Speed", (int)UserSingleton.Instance.Weapon[WeaponIndex]["AniSpeed"] / 1000f);
            }
            Animator.SetFloat("Set_OneHanded_Speed", (int)UserSingleton.Instance.Weapon[WeaponIndex]["AniSpeed"] / 1000f);
        }
        else if ((int)UserSingleton.Instance.Weapon[WeaponIndex]["Animation"] == 12)
        {
            if (PV.isMine == true)
            {
                WeaponAnimator.SetFloat("Set_TwoHanded_Speed", (int)UserSingleton.Instance.Weapon[WeaponIndex]["AniSpeed"] / 1000f);
            }
            Animator.SetFloat("Set_TwoHanded_Speed", (int)UserSingleton.Instance.Weapon[WeaponIndex]["AniSpeed"] / 1000f);
        }
        // Zombie form always takes its pose and animation type from weapon row 0, whatever index
        // is passed. The owner also clears Shoot_b and moves the weapon camera. No weapon object
        // or muzzle flash is built.
        if (Zombie_On)
        {
            Animator.SetFloat("Head_Horizontal_f", (int)UserSingleton.Instance.Weapon[0]["Head_Horizontal_f"] / 1000f);
            Animator.SetFloat("Body_Horizontal_f", (int)UserSingleton.Instance.Weapon[0]["Body_Horizontal_f"] / 1000f);
            Animator.SetInteger("WeaponType_int", (int)UserSingleton.Instance.Weapon[0]["Animation"]);
            if (PV.isMine)
            {
                WeaponAnimator.SetBool("Zombie_b", true);
                WeaponAnimator.SetFloat("Head_Horizontal_f", (int)UserSingleton.Instance.Weapon[0]["Head_Horizontal_f"] / 1000f);
                WeaponAnimator.SetFloat("Body_Horizontal_f", (int)UserSingleton.Instance.Weapon[0]["Body_Horizontal_f"] / 1000f);
                WeaponAnimator.SetInteger("WeaponType_int", (int)UserSingleton.Instance.Weapon[0]["Animation"]);
                WeaponAnimator.SetBool("Shoot_b", false);
                WeaponCamera.transform.localPosition = new Vector3((int)UserSingleton.Instance.Weapon[WeaponIndex]["Position_Camera_X"] / 1000f, (int)UserSingleton.Instance.Weapon[WeaponIndex]["Position_Camera_Y"] / 1000f, (int)UserSingleton.Instance.Weapon[WeaponIndex]["Position_Camera_Z"] / 1000f);
                WeaponType_int = (int)UserSingleton.Instance.Weapon[0]["Animation"];
                EquipedWeapon = 0;
            }
            return;
        }
        // DeleteAllchilds detaches the old weapon at once, so the new one is the only child under
        // the hand joint.
        if (WeaponAttach != null)
        {
            DeleteAllchilds(WeaponAttach.gameObject);
        }
        Weapon_inCharacter = Instantiate(Resources.Load("Weapon/" + (string)UserSingleton.Instance.Weapon[WeaponIndex]["Prefabs"])) as GameObject;
        Weapon_inCharacter.transform.parent = WeaponAttach;
        // Table positions are stored in thousandths of a unit and rotations in whole degrees.
        Weapon_inCharacter.transform.localPosition = new Vector3((int)UserSingleton.Instance.Weapon[WeaponIndex]["Position_X"] / 1000f, (int)UserSingleton.Instance.Weapon[WeaponIndex]["Position_Y"] / 1000f, (int)UserSingleton.Instance.Weapon[WeaponIndex]["Position_Z"] / 1000f);
        Weapon_inCharacter.transform.localEulerAngles = new Vector3((int)UserSingleton.Instance.Weapon[WeaponIndex]["Euler_X"], (int)UserSingleton.Instance.Weapon[WeaponIndex]["Euler_Y"], (int)UserSingleton.Instance.Weapon[WeaponIndex]["Euler_Z"]);
        Animator.SetFloat("Head_Horizontal_f", (int)UserSingleton.Instance.Weapon[WeaponIndex]["Head_Horizontal_f"] / 1000f);
        Animator.SetFloat("Body_Horizontal_f", (int)UserSingleton.Instance.Weapon[WeaponIndex]["Body_Horizontal_f"] / 1000f);
        Animator.SetInteger("WeaponType_int", (int)UserSingleton.Instance.Weapon[WeaponIndex]["Animation"]);
        Animator.SetBool("Shoot_b", false);
        WeaponType_int = (int)UserSingleton.Instance.Weapon[WeaponIndex]["Animation"];
        EquipedWeapon = WeaponIndex;
        // Melee (WeaponType 4) has no muzzle. Other types hang a flash object, at one-tenth scale,
        // under the weapon's MuzzlePosition child.
        if (UserSingleton.Instance.WeaponType != 4)
        {
            if ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["BodyType"] == 1)
            {
                MuzzlePosition_inCharacter = CharacterPreFabs.transform.Find("Hips_jnt/Spine_jnt/Spine_jnt 1/Chest_jnt/Shoulder_Right_jnt/Arm_Right_jnt/Forearm_Right_jnt/Hand_Right_jnt/" + Weapon_inCharacter.name + "/MuzzlePosition");
            }
            else
            {
                MuzzlePosition_inCharacter = CharacterPreFabs.transform.Find("Root_jnt/Hips_jnt/Body_jnt/Spine_jnt/UpperArm_Right_jnt/LowerArm_Right_jnt/Hand_Right_jnt/" + Weapon_inCharacter.name + "/MuzzlePosition");
            }
            GameObject Muzzle = Instantiate(Resources.Load("FX/MuzzleflashRifle")) as GameObject;
            Muzzle.transform.parent = MuzzlePosition_inCharacter;
            Muzzle.transform.localPosition = Vector3.zero;
            Muzzle.transform.localEulerAngles = Vector3.zero;
            Muzzle.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        }
        // Remote copies stop here. They need only the visible third-person weapon, not the
        // first-person copy, ammo, HUD or stats.
        if (PV.isMine == false)
        {
            return;
        }
        ChangeLayersRecursively(Weapon_inCharacter.transform, "PlayerOb");
        DeleteAllchilds(WeaponAttach_InHands.gameObject);
        Weapon_inHands = Instantiate(Resources.Load("Weapon/" + (string)UserSingleton.Instance.Weapon[WeaponIndex]["Prefabs"])) as GameObject;
        Weapon_inHands.transform.parent = WeaponAttach_InHands;
        Weapon_inHands.transform.localPosition = new Vector3((int)UserSingleton.Instance.Weapon[WeaponIndex]["Position_X"] / 1000f, (int)UserSingleton.Instance.Weapon[WeaponIndex]["Position_Y"] / 1000f, (int)UserSingleton.Instance.Weapon[WeaponIndex]["Position_Z"] / 1000f);
        Weapon_inHands.transform.localEulerAngles = new Vector3((int)UserSingleton.Instance.Weapon[WeaponIndex]["Euler_X"], (int)UserSingleton.Instance.Weapon[WeaponIndex]["Euler_Y"], (int)UserSingleton.Instance.Weapon[WeaponIndex]["Euler_Z"]);
        WeaponCamera.transform.localPosition = new Vector3((int)UserSingleton.Instance.Weapon[WeaponIndex]["Position_Camera_X"] / 1000f, (int)UserSingleton.Instance.Weapon[WeaponIndex]["Position_Camera_Y"] / 1000f, (int)UserSingleton.Instance.Weapon[WeaponIndex]["Position_Camera_Z"] / 1000f);
        WeaponAnimator.SetFloat("Head_Horizontal_f", (int)UserSingleton.Instance.Weapon[WeaponIndex]["Head_Horizontal_f"] / 1000f);
        WeaponAnimator.SetFloat("Body_Horizontal_f", (int)UserSingleton.Instance.Weapon[WeaponIndex]["Body_Horizontal_f"] / 1000f);
        WeaponAnimator.SetInteger("WeaponType_int", (int)UserSingleton.Instance.Weapon[WeaponIndex]["Animation"]);
        if (UserSingleton.Instance.WeaponType != 4)
        {
            if ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["BodyType"] == 1)
            {
                // Copies of the same prefab get the same instance name, so Weapon_inCharacter.name
                // also finds the first-person weapon's muzzle.
                MuzzlePosition_inHands = WeaponHandsPreFabs.transform.Find("Hips_jnt/Spine_jnt/Spine_jnt 1/Chest_jnt/Shoulder_Right_jnt/Arm_Right_jnt/Forearm_Right_jnt/Hand_Right_jnt/" + Weapon_inCharacter.name + "/MuzzlePosition");
            }
            else
            {
                MuzzlePosition_inHands = WeaponHandsPreFabs.transform.Find("Root_jnt/Hips_jnt/Body_jnt/Spine_jnt/UpperArm_Right_jnt/LowerArm_Right_jnt/Hand_Right_jnt/" + Weapon_inCharacter.name + "/MuzzlePosition");
            }
            GameObject Muzzle = Instantiate(Resources.Load("FX/MuzzleflashRifle")) as GameObject;
            Muzzle.transform.parent = MuzzlePosition_inHands;
            Muzzle.transform.localPosition = Vector3.zero;
            Muzzle.transform.localEulerAngles = Vector3.zero;
            Muzzle.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        }
        // For melee the arms rig goes to PlayerOb, while the held weapon itself always goes on the
        // weapon camera layer.
        if (UserSingleton.Instance.WeaponType == 4)
        {
            ChangeLayersRecursively(WeaponHandsPreFabs.transform, "PlayerOb");
        }
        else
        {
            ChangeLayersRecursively(WeaponHandsPreFabs.transform, "WeaponCamera");
        }
        ChangeLayersRecursively(Weapon_inHands.transform, "WeaponCamera");
        // Only WeaponType 3 shows the zoom control.
        if (UserSingleton.Instance.WeaponType == 3)
        {
            UI_HUDCombat.Instance.Zoom.SetActive(true);
        }
        else
        {
            UI_HUDCombat.Instance.Zoom.SetActive(false);
        }
        if ((string)UserSingleton.Instance.Weapon[WeaponIndex]["WeapponCrossAim"] == "TRUE")
        {
            UI_HUDCombat.Instance.CrossAim.SetActive(true);
            UI_HUDCombat.Instance.RoundAim.SetActive(false);
        }
        else
        {
            UI_HUDCombat.Instance.CrossAim.SetActive(false);
            UI_HUDCombat.Instance.RoundAim.SetActive(true);
        }
        // Switching weapons refills the magazine.
        MaxAmmo = (int)UserSingleton.Instance.Weapon[WeaponIndex]["Ammo"];
        CurAmmo = MaxAmmo;
        UI_HUDCombat.Instance.Ammo_T.text = string.Format("{0}", CurAmmo + " / " + MaxAmmo);
        Weight = GamebalanceManager.Instance.Weight_Min + ((int)UserSingleton.Instance.Weapon[WeaponIndex]["Weight"] - GamebalanceManager.Instance.First_Level) * (GamebalanceManager.Instance.Weight_Max - GamebalanceManager.Instance.Weight_Min) / (GamebalanceManager.Instance.Level);
        Accuracy_Weapon = GamebalanceManager.Instance.Accuracy_Min + ((int)UserSingleton.Instance.Weapon[WeaponIndex]["Accuracy"] - GamebalanceManager.Instance.First_Level) * (GamebalanceManager.Instance.Accuracy_Max - GamebalanceManager.Instance.Accuracy_Min) / (GamebalanceManager.Instance.Level);
        Accuracy = Accuracy_CH + Accuracy_Weapon;
        Zombie_AttackPower = GamebalanceManager.Instance.Zombie_AttackPower_Min + ((int)UserSingleton.Instance.Character[CharacterAssetIndex]["ZombieAttackPower"] - GamebalanceManager.Instance.First_Level) * (GamebalanceManager.Instance.Zombie_AttackPower_Max - GamebalanceManager.Instance.Zombie_AttackPower_Min) / (GamebalanceManager.Instance.Level);
        // Speed and jump height both lose the weapon's Weight. For example, MoveSpeed_Ch 130 and
        // Weight 30 give MoveSpeed 1.0. Gravity is then recomputed so the arc still peaks at
        // JumpDistance after JumpTime_Set seconds.
        MoveSpeed = (MoveSpeed_Ch - Weight) / 100f;
        JumpDistance = ((JumpPower - Weight) / 50f) * JumpDistance_Set;
        Gravity = 2 * JumpDistance / (JumpTime_Set * JumpTime_Set);
        StartVelocity = Gravity;
        SoundManager.Instance.Set_Weapon(WeaponIndex);
        if (UserSingleton.Instance.WeaponType != 4)
        {
            // The reload sound is indexed by WeaponType - 1, so it runs only for non-melee types.
            SoundManager.Instance.Reload.clip = SoundManager.Instance.Reload_Clip[UserSingleton.Instance.WeaponType - 1];
            SoundManager.Instance.Reload.Play();
        }
    }
    void Move()
    {
        // Horizontal touch drag yaws the body, and with it the camera parented to it. Yaw still
        // applies while dead, but position does not change.
        transform.Rotate(Vector3.up * Time.deltaTime * UserSingleton.Instance.RotationSpeed_Option_Zoom * UserSingleton.Instance.RotationSpeed_Touch_X * UI_HUDCombat.Instance.TouchMove_X * UserSingleton.Instance.RotationSpeed_Option);
        if (Step_InRoom == 3)
        {
            if (Dead == true)
            {
                return;
            }
            // In combat, movement goes through the CharacterController so collisions and
            // isGrounded work. Run speed is scaled by deltaTime, but ForceVector is added as a
            // per-frame step.
            Controller.Move(transform.localRotation * RunVector * UnityEngine.Time.deltaTime + ForceVector);
        }
        else if (Step_InRoom == 2)
        {
            transform.Translate(RunVector * UnityEngine.Time.deltaTime);
        }
    }
    /// <summary>
    /// Integrates a parabolic arc h(t) = -½·Gravity·(t - T)² + D, where h(0) = 0 and h(T) = D, by
    /// moving h(now) - h(previous frame). For example, D = 2 and T = 0.5 give Gravity 16, and after
    /// 0.1 s h = 2 - 8·0.16 = 0.72. After T the same formula descends until the controller is
    /// grounded.
    /// </summary>
    void Jump()
    {
        // Defaults to the constant fall step. The jump branch below replaces it while airborne
        // after take-off.
        ForceVector.y = -Gravity;
        // Touching ground resets the arc. A press of the jump button starts a new one in this same
        // frame.
        if (Controller.isGrounded)
        {
            isJumping = false;
            JumpRealTime = 0;
            JumpRealTime_before = 0;
            Jump_Distance_1 = 0f;
            Jump_Distance_2 = 0f;
            if (UI_HUDCombat.Instance.JumpButtonDown == true)
            {
                isJumping = true;
            }
            else
            {
                ForceVector.y = -Gravity;
            }
        }
        if (isJumping == true)
        {
            JumpRealTime += Time.deltaTime;
            Jump_Distance_1 = (-0.5f * Gravity * ((JumpRealTime - JumpTime_Set) * (JumpRealTime - JumpTime_Set))) + JumpDistance;
            Jump_Distance_2 = (-0.5f * Gravity * ((JumpRealTime_before - JumpTime_Set) * (JumpRealTime_before - JumpTime_Set))) + JumpDistance;
            ForceVector.y = Jump_Distance_1 - Jump_Distance_2;
            JumpRealTime_before = JumpRealTime;
        }
        // The button flag is consumed every frame, so one press starts at most one jump.
        UI_HUDCombat.Instance.JumpButtonDown = false;
    }
    void SyncSpeed()
    {
        if (Speed_Ago_Int != Speed_Int)
        {
            Speed_Ago_Int = Speed_Int;
            Animator.SetInteger("Speed_int", (int)Speed_Ago_Int);
        }
    }
    /// <summary>
    /// Shared respawn after a Dead_RPC death on every copy. GotoPlayerStartPoint only acts on the
    /// owner.
    /// </summary>
    IEnumerator AfterDead()
    {
        yield return new WaitForSeconds(DeadingTime);
        // In "zombieio" the owner respawns at level 1: p_exp is compare-and-set back to 1, and HP
        // and scale come from the first level row.
        if (Room_Property.Instance.r_mode == "zombieio" && PV.isMine == true)
        {
            GotoPlayerStartPoint();
            int OriginValue = (int)PhotonNetwork.player.CustomProperties["p_exp"];
            int NewValue = 1;
            Set_PlayerValue_Int("p_exp", OriginValue, NewValue);
            PlayerIOLevel = 1;
            MaxHP = (int)UserSingleton.Instance.LevelStatusInCombat[PlayerIOLevel - 1]["MaxHP"];
            CurHP = MaxHP;
            Scale = (int)UserSingleton.Instance.LevelStatusInCombat[PlayerIOLevel - 1]["Scale"] / 100f;
            gameObject.transform.localScale = new Vector3(Scale, Scale, Scale);
        }
        // In zombie modes a player respawns at a start point only once p_deadonce is set. On a
        // first death the rebirth coroutine places the new zombie model instead. Other modes
        // always respawn.
        if (Room_Property.Instance.r_mode == "zombie")
        {
            if ((bool)PhotonNetwork.player.CustomProperties["p_deadonce"] == true)
            {
                GotoPlayerStartPoint();
            }
        }
        else if (Room_Property.Instance.r_mode == "zombieio")
        {
            if ((bool)PhotonNetwork.player.CustomProperties["p_deadonce"] == true)
            {
                GotoPlayerStartPoint();
            }
        }
        else
        {
            GotoPlayerStartPoint();
        }
        if (PV.isMine == true)
        {
            UI_HUDCombat.Instance.DeadDisplay.SetActive(false);
            PlayerView();
        }
        CurHP = MaxHP;
        // Puts the model back at the root's origin before the death pose is cleared.
        CharacterPreFabs.transform.localPosition = new Vector3(0f, 0f, 0f);
        Animator.SetBool("Death_b", false);
        Dead = false;
    }
    void Set_SyncSight_Y()
    {
        // The owner samples the camera's world pitch, which Unity reports in 0..360. The value is
        // streamed to remote copies as MainCameraTransformX.
        MainCameraTransformX = MainCameraTransform.eulerAngles.x;
    }
    void SyncSight_Y()
    {
        if (Sight_Y == MainCameraTransformX && VerticalAnimation == Sight_Y / 90f)
        {
            return;
        }
        // Maps angles of 270 and above to negative values. For example, 350 becomes -10, while 30
        // stays 30.
        if (MainCameraTransformX >= 270f)
        {
            Sight_Y = -(360 - MainCameraTransformX);
        }
        else
        {
            Sight_Y = MainCameraTransformX;
        }
        // Eases the pose 5% per frame toward the pitch as a fraction of 90°. The head receives
        // half of the body's tilt, and both are negated for the Animator.
        VerticalAnimation = Mathf.Lerp(VerticalAnimation, Sight_Y / 90f, 0.05f);
        Animator.SetFloat("Head_Vertical_f", -VerticalAnimation / 2);
        Animator.SetFloat("Body_Vertical_f", -VerticalAnimation);
    }
    #endregion
    #region Attack
    public void Attack()
    {
        // One shot per attack animation: Shoot_b must be false, and it is cleared only by
        // CheckAttackEnd when the model reports that the attack finished. The flag is mirrored to
        // other clients by RPC.
        if (UI_HUDCombat.Instance.AttackButtonDown == true && CurAmmo > 0 && Animator.GetBool("Shoot_b") == false)
        {
            Impack();
            Animator.SetBool("Shoot_b", true);
            PV.RPC("Set_Shoot_b", PhotonTargets.Others, true);
        }
    }
    [PunRPC]
    void Set_Shoot_b(bool value)
    {
        Animator.SetBool("Shoot_b", value);
    }
    public void Impack()
    {
        CharacterAssetPrefabs_Script.ImpackReady = false;
        if (Zombie_On == false)
        {
            SoundManager.Instance.Attack.Stop();
            SoundManager.Instance.Attack.Play();
        }
        else
        {
            SoundManager.Instance.ZombieAttack();
        }
        // Melee path: every tracked target not on this player's team, or tagged "None", is hit if
        // a 100-unit ray from the camera toward it reaches a hitbox first. Ammo and accuracy are
        // not used.
        if (UserSingleton.Instance.WeaponType == 4)
        {
            // Iterates a copy of the list so destroyed entries can be removed during the loop.
            foreach (GameObject Target in TargetList.ToArray())
            {
                if (Target == null)
                {
                    TargetList.Remove(Target);
                    continue;
                }
                if (Target.tag != this.gameObject.tag || Target.CompareTag("None") == true)
                {
                    float Distance = 100f;
                    Vector3 Direction = Target.transform.position - MainCameraTransform.transform.position;
                    float magnitude = Direction.magnitude;
                    Vector3 directionNormalized = Direction / magnitude;
                    RaycastHit Hit;
                    // Only a hitbox has the character or monster above it that Impack_Detail reads.
                    if (Physics.Raycast(MainCameraTransform.position, directionNormalized, out Hit, Distance, layerMask) && (Hit.collider.CompareTag("Body") || Hit.collider.CompareTag("Head")))
                    {
                        Impack_Detail(Hit, false, 1f);
                    }
                }
            }
            return;
        }
        // Accuracy roll: the int overload returns 1 to 99. For example, Accuracy 70 discards rolls
        // of 71 to 99. A discarded roll still played the attack sound and animation, but uses no
        // ammo and shows no flash.
        int RandomValue = UnityEngine.Random.RandomRange(1, 100);
        if (RandomValue > Accuracy)
        {
            return;
        }
        MuzzleTime = MuzzleTimeSetting;
        CurAmmo--;
        UI_HUDCombat.Instance.Ammo_T.text = string.Format("{0}", CurAmmo);
        // An empty magazine triggers a reload on every copy, so remote animators show it too.
        if (CurAmmo <= 0)
        {
            PV.RPC("DoReload", PhotonTargets.All, true);
        }
        // Spread grows with the HUD aim size and is clamped to ±40 before dividing by 3000. That
        // gives at most ±0.013 added to the forward direction along world X and Y.
        AimSpray_X = Mathf.Clamp(UnityEngine.Random.RandomRange(-UI_HUDCombat.Instance.AimSize, UI_HUDCombat.Instance.AimSize), -40f, 40f) / 3000f;
        AimSpray_Y = Mathf.Clamp(UnityEngine.Random.RandomRange(-UI_HUDCombat.Instance.AimSize, UI_HUDCombat.Instance.AimSize), -40f, 40f) / 3000f;
        RaycastHit hit;
        float distance = 10000f;
        if (Physics.Raycast(MainCameraTransform.position, MainCameraTransform.forward + new Vector3(AimSpray_X, AimSpray_Y, 0), out hit, distance, layerMask))
        {
            // Layer 9 is the owner's own root, so a shot that starts inside the player is dropped.
            if (hit.collider.gameObject.layer == 9)
            {
                return;
            }
            if (hit.collider.tag != this.gameObject.tag)
            {
                // Hitboxes are children of the avatar or monster, so the parent's tag decides the
                // side. Head hits pass 2 minus the target's HeadShotDefence_Rate as the damage
                // multiplier.
                if (hit.collider.tag == "Head")
                {
                    if (hit.collider.gameObject.transform.parent.gameObject.CompareTag(this.gameObject.tag) == false || hit.collider.gameObject.transform.parent.gameObject.CompareTag("None") == true)
                    {
                        if (hit.collider.gameObject.transform.parent.gameObject.CompareTag("Team A") || hit.collider.gameObject.transform.parent.gameObject.CompareTag("Team B") || hit.collider.gameObject.transform.parent.gameObject.CompareTag("None"))
                        {
                            Impack_Detail(hit, true, 2 - hit.collider.gameObject.transform.parent.gameObject.GetComponent<PlayerController_Z>().HeadShotDefence_Rate);
                        }
                        else if (hit.collider.gameObject.transform.parent.gameObject.CompareTag("Monster"))
                        {
                            Impack_Detail(hit, true, 2 - hit.collider.gameObject.transform.parent.gameObject.GetComponent<Monster>().HeadShotDefence_Rate);
                        }
                    }
                }
                else if (hit.collider.tag == "Body")
                {
                    if (hit.collider.gameObject.transform.parent.gameObject.tag != this.gameObject.tag || hit.collider.gameObject.transform.parent.gameObject.CompareTag("None") == true)
                    {
                        Impack_Detail(hit, false, 1f);
                    }
                }
                else
                {
                    // Anything that is neither Head nor Body counts as scenery. It takes the first
                    // free background decal, and if all three are in use no decal is shown.
                    for (int i = 0; i < 3; i++)
                    {
                        if (DecalTime_BackGround[i] <= 0)
                        {
                            Decal_BackGround[i].transform.position = hit.point;
                            DecalTime_BackGround[i] = DamageDecalTime;
                            break;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Stores the distance along the current aim line in the public field test every frame.
    /// </summary>
    void Test_Distance()
    {
        RaycastHit hit;
        float distance = 10000f;
        if (Physics.Raycast(MainCameraTransform.position, MainCameraTransform.forward + new Vector3(AimSpray_X, AimSpray_Y, 0), out hit, distance, layerMask))
        {
            test = hit.distance;
        }
    }
    /// <summary>
    /// Copies the body's Shoot_b to the first-person arms so both play the attack together.
    /// </summary>
    void Sink_WeaponAni()
    {
        if (Animator.GetBool("Shoot_b") == true)
        {
            WeaponAnimator.SetBool("Shoot_b", true);
        }
        else
        {
            WeaponAnimator.SetBool("Shoot_b", false);
        }
    }
    void Impack_Detail(RaycastHit Hit, bool Head, float HeadValue)
    {
        // Hits on a player are dropped if that player is already dead. During spawn protection the
        // shooter sees the "M_Rebirth" message instead of dealing damage.
        if (Hit.collider.gameObject.transform.parent.gameObject.CompareTag("Monster") == false)
        {
            if (Hit.collider.gameObject.transform.parent.gameObject.GetComponent<PlayerController_Z>().Dead == true)
            {
                return;
            }
            if (Hit.collider.gameObject.transform.parent.gameObject.GetComponent<PlayerController_Z>().OnNoDamaged == true)
            {
                Massage.Instance.Do_CenterMassage_Up_Small("M_Rebirth", Color.white);
                return;
            }
        }
        // Damage falls off in 9-unit bands. For example, a hit at 20 units uses Distance_C.
        // Zombies ignore the bands and use Zombie_AttackPower. The multiplier is applied last and
        // truncated, so 30 × 1.5 gives 45.
        if (Hit.distance < 9f)
        {
            AttackPower = (int)UserSingleton.Instance.Weapon[EquipedWeapon]["Distance_A"];
        }
        else if (Hit.distance < 18f)
        {
            AttackPower = (int)UserSingleton.Instance.Weapon[EquipedWeapon]["Distance_B"];
        }
        else if (Hit.distance < 27f)
        {
            AttackPower = (int)UserSingleton.Instance.Weapon[EquipedWeapon]["Distance_C"];
        }
        else if (Hit.distance < 36f)
        {
            AttackPower = (int)UserSingleton.Instance.Weapon[EquipedWeapon]["Distance_D"];
        }
        else
        {
            AttackPower = (int)UserSingleton.Instance.Weapon[EquipedWeapon]["Distance_E"];
        }
        if (Zombie_On == true)
        {
            AttackPower = Zombie_AttackPower;
        }
        AttackPower = (int)(HeadValue * AttackPower);
        // Bearing of the hit point from the victim's centre, via atan2(dx, dz), subtracted from
        // the victim's yaw. For example, a victim facing 0° hit on its +x side gives -90, which
        // the victim's HUD uses as the damage direction.
        float hitObjectDis_Z = Hit.point.z - Hit.collider.gameObject.transform.parent.position.z;
        float hitObjectDis_X = Hit.point.x - Hit.collider.gameObject.transform.parent.position.x;
        float degrees = Mathf.Atan2(hitObjectDis_X, hitObjectDis_Z) * Mathf.Rad2Deg;
        float rotateDegree_final = Hit.collider.gameObject.transform.parent.gameObject.transform.eulerAngles.y - degrees;
        for (int i = 0; i < 3; i++)
        {
            if (DecalTime[i] <= 0)
            {
                PCDecal[i].transform.position = Hit.point;
                DecalTime[i] = DamageDecalTime;
                break;
            }
        }
        if (Hit.collider.gameObject.transform.parent.gameObject.CompareTag("Team A") || Hit.collider.gameObject.transform.parent.gameObject.CompareTag("Team B") || Hit.collider.gameObject.transform.parent.gameObject.CompareTag("None"))
        {
            if (Head == true)
            {
                UI_HUDCombat.Instance.Hit_Text_T.text = "[FFE016]" + "HIT";
                SoundManager.Instance.HeadShot.Stop();
                SoundManager.Instance.HeadShot.Play();
            }
            else
            {
                UI_HUDCombat.Instance.Hit_Text_T.text = "[FF1A1A]" + "HIT";
            }
            Hit_Text_Time = Hit_Text_Time_Set;
            // Damage counts only while the room is in combat and not ended. OnDamage broadcasts
            // the hit and tints the model red on the shooter's screen at once.
            if (Hit.collider.gameObject.transform.parent.gameObject.GetComponent<PlayerController_Z>().Dead == false && Room_Property.Instance.r_oncombat == true && Room_Property.Instance.r_gameend == false)
            {
                Hit.collider.gameObject.transform.parent.gameObject.GetComponent<PlayerController_Z>().OnDamage(Head, AttackPower, rotateDegree_final, PlayerName_S, Hit.collider.gameObject.transform.parent.gameObject.GetComponent<PlayerController_Z>().HeadShotDefence_Rate, UserSingleton.Instance.WeaponType, Zombie_On);
                // PUN runs a PhotonTargets.All RPC on the calling client immediately, so this
                // copy's CurHP already includes the damage. The shooter declares the kill and
                // sends Dead_RPC to every copy of the victim.
                if (Hit.collider.gameObject.transform.parent.gameObject.GetComponent<PlayerController_Z>().CurHP <= 0)
                {
                    Hit.collider.gameObject.transform.parent.gameObject.GetComponent<PlayerController_Z>().CurHP = 0;
                    Hit.collider.gameObject.transform.parent.gameObject.GetComponent<PlayerController_Z>().Dead = true;
                    Hit.collider.gameObject.transform.parent.gameObject.GetComponent<PlayerController_Z>().PV.RPC("Dead_RPC", PhotonTargets.All, PlayerName_S, (int)Hit.distance, CharacterAssetIndex, EquipedWeapon, Zombie_On);
                    UI_HUDCombat.Instance.DeadDisplayTime = UI_HUDCombat.Instance.DeadDisplayTime_Set;
                    Room_Property.Instance.Set_PlayerValue_PlusOne("p_kill");
                    KillCount = KillCount + 1;
                    Rank.Instance.Add_LeaderBoard_KillCount();
                    Achivement.Instance.Betrue_Kill_Achivement();
                    UI_HUDCombat.Instance.KillCount.text = string.Format("{0}", KillCount);

                    // In both team modes a kill by Team A raises r_blueteamkill, and any other tag
                    // raises r_redteamkill. Both use a compare-and-set against the current room
                    // value.
                    if (Room_Property.Instance.r_mode == "teambattle")
                    {
                        if (PlayerTag == "Team A")
                        {
                            int r_blueteamkill = Room_Property.Instance.r_blueteamkill;
                            Room_Property.Instance.Set_RoomValue_int("r_blueteamkill", r_blueteamkill, r_blueteamkill + 1);
                        }
                        else
                        {
                            int r_redteamkill = Room_Property.Instance.r_redteamkill;
                            Room_Property.Instance.Set_RoomValue_int("r_redteamkill", r_redteamkill, r_redteamkill + 1);
                        }
                    }
                    else if (Room_Property.Instance.r_mode == "zombie")
                    {
                        if (PlayerTag == "Team A")
                        {
                            int r_blueteamkill = Room_Property.Instance.r_blueteamkill;
                            Room_Property.Instance.Set_RoomValue_int("r_blueteamkill", r_blueteamkill, r_blueteamkill + 1);
                        }
                        else
                        {
                            int r_redteamkill = Room_Property.Instance.r_redteamkill;
                            Room_Property.Instance.Set_RoomValue_int("r_redteamkill", r_redteamkill, r_redteamkill + 1);
                        }
                    }
                    else if (Room_Property.Instance.r_mode == "zombieio")
                    {
                        // In "zombieio" the killer gains the victim's whole p_exp. The level is
                        // re-evaluated before the new total is written.
                        int beforeValue = (int)PhotonNetwork.player.CustomProperties["p_exp"];
                        int newValue = (int)PhotonNetwork.player.CustomProperties["p_exp"] + (int)PhotonPlayer.Find(Hit.collider.gameObject.transform.parent.gameObject.GetComponent<PlayerController_Z>().PlayerIndex).CustomProperties["p_exp"];
                        CheckLevelUP(newValue);
                        Room_Property.Instance.Set_PlayerValue_Int("p_exp", beforeValue, newValue);
                    }
                    SoundManager.Instance.Kill.Play();
                }
            }
        }
        else if (Hit.collider.gameObject.transform.parent.gameObject.CompareTag("Monster"))
        {
            // Monsters take damage through their own component. No kill bookkeeping is done here.
            Hit.collider.gameObject.transform.parent.gameObject.GetComponent<Monster>().OnDamage(Head, AttackPower);
            if (Head == true)
            {
                UI_HUDCombat.Instance.Hit_Text_T.text = "[FFC01A]" + "HIT";
                SoundManager.Instance.HeadShot.Stop();
                SoundManager.Instance.HeadShot.Play();
            }
            else
            {
                UI_HUDCombat.Instance.Hit_Text_T.text = "[FF1A1A]" + "HIT";
            }
            Hit_Text_Time = Hit_Text_Time_Set;
        }
    }
    /// <summary>
    /// Finds the highest row whose NeedEXP the total reaches, as a 1-based level. For example,
    /// NeedEXP values 0, 100 and 300 with 150 exp give level 2. HP refills and scale changes only
    /// when the level actually changes.
    /// </summary>
    public void CheckLevelUP(int newValue)
    {
        int Level = 0;
        for (int i = 0; i < UserSingleton.Instance.LevelStatusInCombat.Count; i++)
        {
            if (newValue >= (int)UserSingleton.Instance.LevelStatusInCombat[i]["NeedEXP"])
            {
                Level = i + 1;
            }
        }
        if (PlayerIOLevel != Level)
        {
            PlayerIOLevel = Level;
            MaxHP = (int)UserSingleton.Instance.LevelStatusInCombat[PlayerIOLevel - 1]["MaxHP"];
            CurHP = MaxHP;
            Scale = (int)UserSingleton.Instance.LevelStatusInCombat[PlayerIOLevel - 1]["Scale"] / 100f;
            gameObject.transform.localScale = new Vector3(Scale, Scale, Scale);
        }
    }
    /// <summary>
    /// Runs on every copy of the victim. Only the owner updates its HUD, counters, assists and
    /// camera, while all copies play the death and start AfterDead.
    /// </summary>
    [PunRPC]
    public void Dead_RPC(string PlayerName_H, int Distance_H, int CharacterAssetIndex_H, int WeaponIndex_H, bool OnZombie_H)
    {
        if (PV.isMine == true)
        {
            UI_HUDCombat.Instance.DeadDisplay.SetActive(true);
            UI_HUDCombat.Instance.Player_KillMe.text = PlayerName_H;
            UI_HUDCombat.Instance.Distance_KillMe.text = string.Format("{0}", Distance_H) + "m";
            UI_HUDCombat.Instance.Default_Zoom();
            if (OnZombie_H == false)
            {
                UI_HUDCombat.Instance.Face_KillMe.spriteName = "Character_" + string.Format("{0}", CharacterAssetIndex_H);
                UI_HUDCombat.Instance.Face_KillMe.gameObject.SetActive(true);
                UI_HUDCombat.Instance.Face_KillMe_Zombie.gameObject.SetActive(false);
            }
            else
            {
                UI_HUDCombat.Instance.Face_KillMe_Zombie.spriteName = "Character_" + string.Format("{0}", CharacterAssetIndex_H);
                UI_HUDCombat.Instance.Face_KillMe.gameObject.SetActive(false);
                UI_HUDCombat.Instance.Face_KillMe_Zombie.gameObject.SetActive(true);
            }

            UI_HUDCombat.Instance.Weapon_KillMe.spriteName = "Weapon_" + string.Format("{0}", WeaponIndex_H);
            DeadCount++;
            Room_Property.Instance.Set_PlayerValue_PlusOne("p_dead");
            UI_HUDCombat.Instance.DeadCount.text = string.Format("{0}", DeadCount);

            PhotonPlayer[] PlayerList = PhotonNetwork.playerList;
            // Each room player whose nickname is in a recent-attacker slot, is not the final
            // attacker, and hit within AssistTime_Set gains one score point as an assist.
            foreach (PhotonPlayer Player in PlayerList)
            {
                for (int i = 0; i < 8; i++)
                {
                    if (Player.NickName == HitMePlayerName[i])
                    {
                        if (LastAttackPlayerName != HitMePlayerName[i])
                        {
                            if (HitMeTime[i] < AssistTime_Set)
                            {
                                ScoreExtensions.SetScore(Player, ScoreExtensions.GetScore(Player) + 1);
                            }
                        }
                    }
                }
            }
            // Clears all eight slots so assists never carry over to the next life.
            for (int i = 0; i < 8; i++)
            {
                HitMeTime[i] = AssistTime_Set;
                HitMePlayerName[i] = null;
            }
            PlayerView_Dead();
            // In "zombie" the first death turns the player into a zombie. Later deaths, already as
            // a zombie, lower the room's r_zombiecount.
            if (Room_Property.Instance.r_mode == "zombie")
            {
                if ((bool)PhotonNetwork.player.CustomProperties["p_deadonce"] == false)
                {
                    Zombie_On = true;
                }
                else
                {
                    Room_Property.Instance.Set_RoomValue_int("r_zombiecount", (int)PhotonNetwork.room.CustomProperties["r_zombiecount"], (int)PhotonNetwork.room.CustomProperties["r_zombiecount"] - 1);
                }
            }
            else if (Room_Property.Instance.r_mode == "zombieio")
            {
                StageObjectManager.Instance.EXP_PlayerDead(this.gameObject.transform.localPosition);
            }
            SoundManager.Instance.Dead.Play();
        }
        Dead = true;
        Animator.SetBool("Death_b", true);
        StartCoroutine("AfterDead");
    }
    /// <summary>
    /// Only the owner subtracts monster damage. Every copy then checks for death with the CurHP it
    /// holds, which on remote copies is the streamed value.
    /// </summary>
    public void Damaged_fromMonster(Transform value, int DamagetoHuman)
    {
        if (PV.isMine == true)
        {
            float hitObjectDis_Z = this.transform.position.z - value.transform.position.z;
            float hitObjectDis_X = this.transform.position.x - value.transform.position.x;
            float degrees = Mathf.Atan2(hitObjectDis_X, hitObjectDis_Z) * Mathf.Rad2Deg;
            float rotateDegree_final = value.transform.position.y - degrees;
            if (CurHP > 0)
            {
                CurHP -= DamagetoHuman;
            }
            SoundManager.Instance.ZombieAttack();
            UI_HUDCombat.Instance.DamagedDisplayTime = UI_HUDCombat.Instance.DamagedDisplayTime_Set;
        }
        Dead_fromMonster();
    }
    public void Dead_fromMonster()
    {
        if (CurHP <= 0)
        {
            CurHP = 0;
            Animator.SetBool("Death_b", true);
            StartCoroutine("After_fromMonster");
        }
    }
    /// <summary>
    /// In defence mode a monster death ends the owner's game after four seconds, while remote
    /// copies of that player are simply hidden. Other modes revive in place with full HP after the
    /// same delay.
    /// </summary>
    IEnumerator After_fromMonster()
    {
        Dead = true;
        if (PV.isMine == true)
        {
            PlayerView_Dead();
            UI_HUDCombat.Instance.Default_Zoom();
            Massage.Instance.Do_CenterMassage_Normal("M_GameOver", 5f, Color.red);
        }
        yield return new WaitForSeconds(4f);
        if (Room_Property.Instance.r_mode == "defence")
        {
            if (PV.isMine == true)
            {
                DefenceMode.Instance.GameOver_One();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            if (PV.isMine == true)
            {
                PlayerView();
            }
            Dead = false;
            Animator.SetBool("Death_b", false);
            CurHP = MaxHP;
        }

        GotoPlayerStartPoint();
    }
    /// <summary>
    /// Converts this player once the room is in combat. Zombie and people counts move by one each
    /// through compare-and-set, and Check_Zombie then performs the rebirth.
    /// </summary>
    public void TurnZombie()
    {
        if (Step_InRoom < 3)
        {
            return;
        }
        Room_Property.Instance.Set_RoomValue_int("r_zombiecount", (int)PhotonNetwork.room.CustomProperties["r_zombiecount"], (int)PhotonNetwork.room.CustomProperties["r_zombiecount"] + 1);
        Room_Property.Instance.Set_RoomValue_int("r_peoplecount", (int)PhotonNetwork.room.CustomProperties["r_peoplecount"], (int)PhotonNetwork.room.CustomProperties["r_peoplecount"] - 1);
        Zombie_On = true;
    }
    IEnumerator TurnZombie_3Sec()
    {
        // Waits 0.3 seconds so the model from Make_PCAsset exists before Check_Zombie reacts.
        yield return new WaitForSeconds(0.3f);
        Zombie_On = true;
    }
    #endregion
    #region
    /// <summary>
    /// The model's CharacterAssetPrefabs raises AttackEnd_b when the attack animation ends.
    /// Clearing Shoot_b here allows the next Attack.
    /// </summary>
    void CheckAttackEnd()
    {
        if (CharacterAssetPrefabs_Script.AttackEnd_b == true)
        {
            CharacterAssetPrefabs_Script.AttackEnd_b = false;
            Animator.SetBool("Shoot_b", false);
            PV.RPC("Set_Shoot_b", PhotonTargets.Others, false);
            if (PV.isMine == true)
            {
                WeaponAnimator.SetBool("Shoot_b", false);
            }
        }
    }
    /// <summary>
    /// Counts the flash timer down each frame and broadcasts the on/off state only when it flips,
    /// so a steady state costs no RPCs.
    /// </summary>
    void CheckMuzzle()
    {
        MuzzleTime -= Time.deltaTime;
        if (MuzzleTime > 0f)
        {
            MuzzleOn = true;
        }
        else
        {
            MuzzleOn = false;
        }
        if (MuzzleOn_Before != MuzzleOn)
        {
            MuzzleOn_Before = MuzzleOn;
            PV.RPC("Do_Muzzle", PhotonTargets.All, MuzzleOn);
        }
    }
    [PunRPC]
    public void Do_Muzzle(bool MuzzleOn_H)
    {
        // Weapon 0, melee weapons and zombies have no muzzle transform to toggle.
        if (EquipedWeapon == 0)
        {
            return;
        }
        if ((string)UserSingleton.Instance.Weapon[EquipedWeapon]["Type"] == "Melee")
        {
            return;
        }
        if (Zombie_On == true)
        {
            return;
        }
        if (MuzzleOn_H == true)
        {
            MuzzlePosition_inCharacter.gameObject.SetActive(true);
            if (PV.isMine == true)
            {
                MuzzlePosition_inHands.gameObject.SetActive(true);
            }
        }
        else
        {
            MuzzlePosition_inCharacter.gameObject.SetActive(false);
            if (PV.isMine == true)
            {
                MuzzlePosition_inHands.gameObject.SetActive(false);
            }
        }
    }
    [PunRPC]
    void DoReload(bool value)
    {
        Reload = true;
    }
    /// <summary>
    /// Edge detector: on the frame Reload turns true, the reload animation starts, ammo refills and
    /// Reload is cleared. On the next frame the mismatch sends Reload_b false, so the flag acts as
    /// a one-frame trigger.
    /// </summary>
    void CheckReload()
    {
        if (Reloaded == Reload)
            return;
        Reloaded = Reload;
        if (Reload == true)
        {
            Animator.SetBool("Reload_b", true);
            if (PV.isMine == true)
            {
                WeaponAnimator.SetBool("Reload_b", true);
            }
            Reload = false;
            CurAmmo = MaxAmmo;
            UI_HUDCombat.Instance.Ammo_T.text = string.Format("{0}", CurAmmo + " / " + MaxAmmo);
        }
        else
        {
            Animator.SetBool("Reload_b", false);
            if (PV.isMine == true)
            {
                WeaponAnimator.SetBool("Reload_b", false);
            }
        }
    }
    public void SocialMotion_Mine()
    {
        // Held keypad keys 1–9 select an emote, with the lowest number winning. Releasing all keys
        // returns to 0. Animation_int is streamed to remote copies.
        if (Input.GetKey(KeyCode.Keypad1) == true)
        {
            Animation_int = 1;
        }
        else if (Input.GetKey(KeyCode.Keypad2) == true)
        {
            Animation_int = 2;
        }
        else if (Input.GetKey(KeyCode.Keypad3) == true)
        {
            Animation_int = 3;
        }
        else if (Input.GetKey(KeyCode.Keypad4) == true)
        {
            Animation_int = 4;
        }
        else if (Input.GetKey(KeyCode.Keypad5) == true)
        {
            Animation_int = 5;
        }
        else if (Input.GetKey(KeyCode.Keypad6) == true)
        {
            Animation_int = 6;
        }
        else if (Input.GetKey(KeyCode.Keypad7) == true)
        {
            Animation_int = 7;
        }
        else if (Input.GetKey(KeyCode.Keypad8) == true)
        {
            Animation_int = 8;
        }
        else if (Input.GetKey(KeyCode.Keypad9) == true)
        {
            Animation_int = 9;
        }
        else
        {
            Animation_int = 0;
        }
    }
    public void SocialMotion()
    {
        // Applies emote changes only. On the owner, a non-zero emote switches to a third-person
        // view and 0 restores first person.
        if (Animation_int_Before != Animation_int)
        {
            Animation_int_Before = Animation_int;
            Animator.SetInteger("Animation_int", Animation_int);
            if (PV.isMine == true)
            {
                WeaponAnimator.SetInteger("Animation_int", Animation_int);
                if (Animation_int != 0)
                {
                    PlayerView_SocialMotion();
                }
                else
                {
                    PlayerView();
                }
            }
        }
    }
    /// <summary>
    /// Remote copies receive Dead through the stream, so this keeps their death pose in step with
    /// it.
    /// </summary>
    public void Check_Dead()
    {
        if (Dead_Before != Dead)
        {
            if (Dead)
            {
                Animator.SetBool("Death_b", true);
            }
            else
            {
                Animator.SetBool("Death_b", false);
            }
            Dead_Before = Dead;
        }
    }
    /// <summary>
    /// Emote camera, placed 7 up and 10 in front on local Z and facing the player, with the body
    /// visible.
    /// </summary>
    public void PlayerView_SocialMotion()
    {
        Camera_PlayerView = false;
        MainCamera.GetComponent<Camera>().cullingMask |= (1 << LayerMask.NameToLayer("PlayerOb"));
        WeaponCamera.SetActive(false);
        MainCameraTransform.parent = transform.gameObject.transform;
        MainCameraTransform.localPosition = new Vector3(0f, 7f, 10f);
        MainCameraTransform.LookAt(transform.gameObject.transform);
    }
    /// <summary>
    /// Raises the rank label 10 units every 0.05 s for 20 steps, a 200-unit climb over about one
    /// second. It then holds for 2 s and resets. OnPlayerRank prevents overlapping runs.
    /// </summary>
    IEnumerator ShowPlayerRank()
    {
        if (OnPlayerRank == false)
        {
            OnPlayerRank = true;
            PlayerRank.gameObject.SetActive(true);
            for (int i = 0; i < 20; i++)
            {
                yield return new WaitForSeconds(0.05f);
                PlayerRank.gameObject.transform.localPosition = PlayerRank.gameObject.transform.localPosition + new Vector3(0f, 10f, 0f);
            }
            yield return new WaitForSeconds(2f);
            PlayerRank.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
            OnPlayerRank = false;
            PlayerRank.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Called on the shooter's copy of the victim: broadcasts the damage and flashes the model red
    /// for DamageColorChangeTime_Set on the shooter's screen.
    /// </summary>
    void OnDamage(bool HeadShot, int AttackPower, float rotateDegree_final, string PlayerName, float HeadShotDefence_Rate_F, int WeaponType_H, bool ZombieOn_H)
    {
        PV.RPC("OnDamaged", PhotonTargets.All, AttackPower, rotateDegree_final, PlayerName, HeadShotDefence_Rate_F, WeaponType_H, ZombieOn_H);
        CharacterColorDefault = false;
        mpb.SetColor("_Color", Color.red);
        Character_Model.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
        DamageColorChangeTime = DamageColorChangeTime_Set;
    }
    [PunRPC]
    void OnDamaged(int AttackPower, float rotateDegree_final, string PlayerName, float HeadShotDefence_Rate_F, int WeaponType_H, bool ZombieOn_H)
    {
        // Every copy subtracts the damage. On remote copies the next streamed CurHP from the owner
        // overwrites the result.
        CurHP = CurHP - AttackPower;
        if (PV.isMine == true)
        {
            UI_HUDCombat.Instance.Do_DamagedDirection(rotateDegree_final);
            UI_HUDCombat.Instance.DamagedDisplayTime = UI_HUDCombat.Instance.DamagedDisplayTime_Set;
            LastAttackPlayerName = PlayerName;
            SoundManager.Instance.Damaged.Stop();
            SoundManager.Instance.Damaged.clip = SoundManager.Instance.Damaged_Clip[WeaponType_H - 1];
            SoundManager.Instance.Damaged.Play();
            // Records a new attacker only if the name is not already in a slot, using the first
            // slot whose timer has expired. If all eight slots are fresh, the attacker is not
            // recorded. A repeat hit does not refresh its timer.
            for (int i = 0; i < 8; i++)
            {
                if (HitMePlayerName[i] == PlayerName)
                {
                    break;
                }
                if (i == 7)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        if (HitMeTime[j] >= AssistTime_Set)
                        {
                            HitMePlayerName[j] = PlayerName;
                            HitMeTime[j] = 0;
                            break;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// The master client starts the room countdown once: after 30 s with one combat player in
    /// defence mode, or after 10 s with two players in other modes.
    /// </summary>
    void Check_Timer()
    {
        if (Room_Property.Instance.OnTimer == true)
        {
            return;
        }
        if (Room_Property.Instance.isMaster == true)
        {
            if(Room_Property.Instance.r_mode == "defence")
            {
                if (Room_Property.Instance.CombatPlayerCount >= 1)
                {
                    Room_Property.Instance.StartLeaveTime = 30d;
                    Room_Property.Instance.OnTimer = true;
                }
            }
            else
            {
                if (Room_Property.Instance.CombatPlayerCount >= 2)
                {
                    Room_Property.Instance.StartLeaveTime = 10d;
                    Room_Property.Instance.OnTimer = true;
                }
            }
        }
    }
    void CheckLeaveTime_Mine()
    {
        // The HIT label pops and shrinks in steps over the first 10% of its time. For example,
        // with a 1 s setting it is 1.6× for 0.025 s, then 1.45×, 1.3×, 1.15× and 1×, and it is
        // hidden at zero.
        Hit_Text_Time -= Time.deltaTime;
        if (Hit_Text_Time > 0f)
        {
            if (Hit_Text_Time > Hit_Text_Time_Set * 0.975f)
            {
                UI_HUDCombat.Instance.Hit_Text_Ob.transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);
            }
            else if (Hit_Text_Time > Hit_Text_Time_Set * 0.95f)
            {
                UI_HUDCombat.Instance.Hit_Text_Ob.transform.localScale = new Vector3(1.45f, 1.45f, 1.45f);
            }
            else if (Hit_Text_Time > Hit_Text_Time_Set * 0.925f)
            {
                UI_HUDCombat.Instance.Hit_Text_Ob.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
            }
            else if (Hit_Text_Time > Hit_Text_Time_Set * 0.9f)
            {
                UI_HUDCombat.Instance.Hit_Text_Ob.transform.localScale = new Vector3(1.15f, 1.15f, 1.15f);
            }
            else
            {
                UI_HUDCombat.Instance.Hit_Text_Ob.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            UI_HUDCombat.Instance.Hit_Text_Ob.SetActive(true);
        }
        else
        {
            UI_HUDCombat.Instance.Hit_Text_Ob.SetActive(false);
        }
        // Decal pools age each frame. A slot stays visible while its time is positive and is free
        // for reuse once it reaches zero.
        for (int i = 0; i < 3; i++)
        {
            DecalTime[i] = DecalTime[i] - Time.deltaTime;
        }
        for (int i = 0; i < 3; i++)
        {
            if (DecalTime[i] > 0f)
            {
                PCDecal[i].SetActive(true);
            }
            else
            {
                PCDecal[i].SetActive(false);
            }
        }
        for (int i = 0; i < 3; i++)
        {
            DecalTime_BackGround[i] = DecalTime_BackGround[i] - Time.deltaTime;
        }
        for (int i = 0; i < 3; i++)
        {
            if (DecalTime_BackGround[i] > 0f)
            {
                Decal_BackGround[i].SetActive(true);
            }
            else
            {
                Decal_BackGround[i].SetActive(false);
            }
        }
        for (int i = 0; i < 8; i++)
        {
            HitMeTime[i] += Time.deltaTime;
        }
    }
    void CheckLeaveTime()
    {
        // When the red flash expires, restores white for humans or the zombie green.
        // CharacterColorDefault makes this happen once per flash.
        DamageColorChangeTime -= Time.deltaTime;
        if (DamageColorChangeTime < 0 && CharacterColorDefault == false)
        {
            if (Zombie_On == false)
            {
                CharacterColorDefault = true;
                mpb.SetColor("_Color", Color.white);
                Character_Model.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
            }
            else
            {
                CharacterColorDefault = true;
                mpb.SetColor("_Color", new Color32(144, 204, 120, 255));
                Character_Model.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
            }
        }
    }
    /// <summary>
    /// Renames the GameObject to the player name and keeps its tag equal to PlayerTag, which hit
    /// tests rely on.
    /// </summary>
    void CheckStatus()
    {
        if (PlayerName_S_Before != PlayerName_S)
        {
            PlayerName_S_Before = PlayerName_S;
            name = PlayerName_S;
        }
        if (gameObject.CompareTag(PlayerTag) == false)
        {
            gameObject.tag = PlayerTag;
        }
    }
    void CheckPlayerState()
    {
        if (CurHP < 0)
        {
            CurHP = 0;
        }
        if (CurHP != CurHP_Before || MaxHP != MaxHP_Before || AssistCount != AssistCount_Before)
        {
            // The health bar takes the HP ratio. For example, 45 of 150 gives 0.3.
            UI_HUDCombat.Instance.HPBar.value = (float)CurHP / (float)MaxHP;
            UI_HUDCombat.Instance.HPTEXT.text = string.Format("{0}", CurHP) + " / " + string.Format("{0}", MaxHP);
            UI_HUDCombat.Instance.AssistCount.text = string.Format("{0}", AssistCount);
        }
    }
    void Drawray()
    {
        Debug.DrawRay(MainCameraTransform.position, (MainCameraTransform.forward + new Vector3(AimSpray_X, AimSpray_Y, 0)) * 10000, Color.green);
    }
    #endregion
    #region TestPlay
    #region Turn Zombie Team

    /// <summary>
    /// Converts the first non-null entry among Room_Property's first 100 player slots.
    /// </summary>
    public void TurnPlayerZombieTeam()
    {
        for (int i = 0; i < 100; i++)
        {
            if (Room_Property.Instance.Player[i] != null)
            {
                Room_Property.Instance.Player[i].GetComponent<PlayerController_Z>().TurnZombie();
                break;
            }
        }
    }
    #endregion
    #region Set ConnectPlayerScore
    /// <summary>
    /// Fills the scoreboard. Players on the local player's team go in the A columns and all others
    /// in the B columns. Only players at p_gamestep 3 with a p_kill property are listed. Rows are
    /// cleared first if someone has disconnected.
    /// </summary>
    public void SetConnectPlayerScore()
    {
        PhotonPlayer[] PlayerList = PhotonNetwork.playerList;
        int Player_Team_A_Count = 0;
        int Player_Team_B_Count = 0;
        int Player_Total_Count = 0;
        if (DisConnecedOtherPlayer == true)
        {
            for (int i = 0; i < 8; i++)
            {
                UI_HUDCombat.Instance.Rank_Ateam[i].text = null;
                UI_HUDCombat.Instance.Name_Ateam[i].text = null;
                UI_HUDCombat.Instance.Kill_Ateam[i].text = null;
                UI_HUDCombat.Instance.Rank_Bteam[i].text = null;
                UI_HUDCombat.Instance.Name_Bteam[i].text = null;
                UI_HUDCombat.Instance.Kill_Bteam[i].text = null;
            }
        }
        foreach (PhotonPlayer plr in PlayerList)
        {
            if ((int)plr.CustomProperties["p_gamestep"] == 3)
            {
                if (plr.GetTeam() == PhotonNetwork.player.GetTeam())
                {
                    if (plr.CustomProperties["p_kill"] != null)
                    {
                        UI_HUDCombat.Instance.Rank_Ateam[Player_Team_A_Count].text = string.Format("{0}", 1);
                        UI_HUDCombat.Instance.Name_Ateam[Player_Team_A_Count].text = "" + plr.NickName;
                        UI_HUDCombat.Instance.Kill_Ateam[Player_Team_A_Count].text = string.Format("{0}", plr.CustomProperties["p_kill"] + " / " + plr.CustomProperties["p_dead"] + " / " + plr.GetScore());
                        Player_Team_A_Count++;
                    }
                }
                else if (plr.CustomProperties["p_kill"] != null)
                {
                    UI_HUDCombat.Instance.Rank_Bteam[Player_Team_B_Count].text = string.Format("{0}", 1);
                    UI_HUDCombat.Instance.Name_Bteam[Player_Team_B_Count].text = "" + plr.NickName;
                    UI_HUDCombat.Instance.Kill_Bteam[Player_Team_B_Count].text = string.Format("{0}", plr.CustomProperties["p_kill"] + " / " + plr.CustomProperties["p_dead"] + " / " + plr.GetScore());
                    Player_Team_B_Count++;
                }
                Player_Total_Count++;
            }
        }
    }
    #endregion
    #endregion
    #region Photon Event
    /// <summary>
    /// Photon callback. It only raises the flag that makes SetConnectPlayerScore clear stale rows.
    /// </summary>
    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        DisConnecedOtherPlayer = true;
    }
    #endregion
    #region Sync with Other Player
    /// <summary>
    /// The write and read sequences must stay in the same order and types. All 14 values are read
    /// back by position, so adding or moving one on only one side corrupts every value after it.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream Stream, PhotonMessageInfo Info)
    {
        if (Stream.isWriting)
        {
            Stream.SendNext(PlayerCountIn);
            Stream.SendNext(PlayerName_S);
            Stream.SendNext(PlayerTag);
            Stream.SendNext(CharacterAssetIndex);
            Stream.SendNext(Speed_Int);
            Stream.SendNext(MainCameraTransformX);
            Stream.SendNext(CurHP);
            Stream.SendNext(Dead);
            Stream.SendNext(Animation_int);
            Stream.SendNext(WeaponType_int);
            Stream.SendNext(Step_InRoom);
            Stream.SendNext(PlayerIndex);
            Stream.SendNext(EquipedWeapon);
            Stream.SendNext(OnNoDamaged);
        }
        else
        {
            PlayerCountIn = (int)Stream.ReceiveNext();
            PlayerName_S = (string)Stream.ReceiveNext();
            PlayerTag = (string)Stream.ReceiveNext();
            CharacterAssetIndex = (int)Stream.ReceiveNext();
            Speed_Int = (float)Stream.ReceiveNext();
            MainCameraTransformX = (float)Stream.ReceiveNext();
            CurHP = (int)Stream.ReceiveNext();
            Dead = (bool)Stream.ReceiveNext();
            Animation_int = (int)Stream.ReceiveNext();
            WeaponType_int = (int)Stream.ReceiveNext();
            Step_InRoom = (int)Stream.ReceiveNext();
            PlayerIndex = (int)Stream.ReceiveNext();
            EquipedWeapon = (int)Stream.ReceiveNext();
            OnNoDamaged = (bool)Stream.ReceiveNext();
        }
    }
    #endregion
    #region In Game Players message
    public void Button_Chat(string value)
    {
        PV.RPC("SendChatMessage", PhotonTargets.All, value);
    }
    [PunRPC]
    void SendChatMessage(string text, PhotonMessageInfo info)
    {
        string color = "";
        // Colours the sender's name: green for the local player, blue or red by Photon team, white
        // otherwise. The message text itself is always white.
        if (info.sender == PhotonNetwork.player)
        {
            color = "[00ff00]" + info.sender.NickName;
        }
        else if (info.sender.GetTeam() == PunTeams.Team.blue)
        {
            color = "[0000ff]" + info.sender.NickName;
        }
        else if (info.sender.GetTeam() == PunTeams.Team.red)
        {
            color = "[ff0000]" + info.sender.NickName;
        }
        else
        {
            color = "[ffffff]" + info.sender.NickName;
        }
        UI_HUDCombat.Instance.ShowReceiveMassage(color + " : " + "[ffffff]" + text);
    }
    #endregion
    #region In Player Enter Massage
    public void OnEnterMassage()
    {
        PV.RPC("EnterMessage", PhotonTargets.All);
    }
    [PunRPC]
    void EnterMessage(PhotonMessageInfo info)
    {
        string SetName = "[FFEF33]" + info.sender.NickName;
        // Picks the join message by the system language setting.
        if (Language.Instance.SysLanguage == "Korean")
        {
            UI_HUDCombat.Instance.ShowReceiveMassage(SetName + "님이 입장 하였습니다");
        }
        else
        {
            UI_HUDCombat.Instance.ShowReceiveMassage(SetName + " Join the Game");
        }
    }
    #endregion
    #region Zombie Message
    [PunRPC]
    void BeZombieMessage(PhotonMessageInfo info)
    {
        string SetName = "[00FF00]" + info.sender.NickName;
        UI_HUDCombat.Instance.ShowReceiveMassage(SetName + " is to be zombie");
    }
    #endregion
    #region etc
    /// <summary>
    /// Destroy is deferred to the end of the frame, so DetachChildren also unparents the children
    /// at once. That way a weapon attached right after this call is the only child.
    /// </summary>
    public void DeleteAllchilds(GameObject pObj)
    {
        if (pObj != null)
        {
            if (pObj.transform.childCount == 0)
            {
                return;
            }
            for (int i = pObj.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(pObj.transform.GetChild(i).gameObject);
            }
            pObj.transform.DetachChildren();
        }
    }
    /// <summary>
    /// Depth-first pass that gives the whole hierarchy the named layer.
    /// </summary>
    public void ChangeLayersRecursively(Transform trans, string name)
    {
        trans.gameObject.layer = LayerMask.NameToLayer(name);
        foreach (Transform child in trans)
        {
            ChangeLayersRecursively(child, name);
        }
    }
    /// <summary>
    /// Photon compare-and-set: the new value is stored only if the server still holds the expected
    /// old value, so a concurrent update is not silently overwritten. Equal values send nothing.
    /// </summary>
    public void Set_PlayerValue_Int(string Name, int value, int newValue)
    {
        if (newValue == value)
        {
            return;
        }
        ExitGames.Client.Photon.Hashtable someCustomPropertiesToSet = new ExitGames.Client.Photon.Hashtable();
        someCustomPropertiesToSet.Add(Name, newValue);
        ExitGames.Client.Photon.Hashtable expectedValues = new ExitGames.Client.Photon.Hashtable();
        expectedValues.Add(Name, value);
        PhotonNetwork.player.SetCustomProperties(someCustomPropertiesToSet, expectedValues, false);
    }
    #endregion
    /// <summary>
    /// Resets the raycast mask to everything except the recognition and melee trigger layers, with
    /// no team layer excluded.
    /// </summary>
    public void Ini_AttackLayer()
    {
        layerMask = (1 << LayerMask.NameToLayer("RecongnintionCollider")) | (1 << LayerMask.NameToLayer("MeleeAttackCollider"));
        layerMask = ~layerMask;
    }
    public void Check_Zombie()
    {
        if (Step_InPlayer < 3)
        {
            return;
        }
        // Latches on the first frame Zombie_On turns true. The owner then sends its saved zombie
        // index to every copy, and each copy rebuilds its model.
        if (Zombie_On_Before == false)
        {
            if (Zombie_On == true)
            {
                Zombie_On_Before = Zombie_On;
                int zombieIndex = ES2.Load<int>("EquipZombie");
                PV.RPC("ReBirth_Make_PCAsset", PhotonTargets.All, zombieIndex);
            }
        }
    }
}
