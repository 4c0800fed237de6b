/*
 * Runs a tower-defence round: rows of three CSV tables, timed against the room's play time, spawn
 * pooled monsters, switch the weapon kind players must use, and flip between day and night.
 * Monster hits drain a tower HP, and at zero the game ends for everyone. Awake reads the tables
 * before Start prepares the pool, so Check_Event, called every frame from Update, always has data.
 * Only the room's master walks the tables; the didEvent_* counters, TowerHP, Night and dayz reach
 * other clients through OnPhotonSerializeView, and weapon changes go out by RPC. Every end path
 * sets Reward_Done, so coins are paid at most once per instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DefenceMode : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; other scripts reach the last DefenceMode to wake through this.
    /// </summary>
    public static DefenceMode Instance;
    /// <summary>
    /// Weapon kind the round currently asks for, 1 to 4, set on each client by
    /// Show_ShouldWeaponEquip.
    /// </summary>
    public int WeaponType;
    /// <summary>
    /// Slot i gets Index i, and SponeMonster checks column i+1 of a spawn row for slot i, for slots
    /// 0 to 29.
    /// </summary>
    public GameObject[] MonsterPool;
    public bool[] ActiveMonsterAt_1;
    /// <summary>
    /// Each spawned monster gets a copy of this transform's position at spawn time as its target.
    /// </summary>
    public Transform Destination;
    public PhotonView PV;
    public bool PhotonConnect;
    public int PlayerCountIn;
    public float AttackDistance;
    public UISprite Show_Weapon;
    public UILabel Show_Type;
    public bool infinityend;

    /// <summary>
    /// Index of the last row already fired in each event table. A row fires only when its index is
    /// above this counter, so each row fires at most once.
    /// </summary>
    public int didEvent_Spone;
    public int didEvent_ChangeWeapon;
    public int didEvent_DayNight;
    public List<Dictionary<string, object>> Spone_Defence;
    public List<Dictionary<string, object>> ChangeWeapon_Defence;
    public List<Dictionary<string, object>> DayNight_Defence;

    public int TowerHP_Max;
    public int TowerHP;
    public UISlider TowerHPBar;
    public UILabel TowerHP_T;
    public GameObject Reward_Coin;
    /// <summary>
    /// Days passed, raised on each switch to day; end screens pay dayz times
    /// Reward_DefenceMode_Day, e.g. 4 days at 50 gives 200 coins.
    /// </summary>
    public int dayz;
    public UILabel Dayz_T;
    public float dist_des;
    public bool Night;
    public bool Night_Before;
    public bool OnDefenceMode;
    public UILabel ChangeWeapon_T;
    /// <summary>
    /// Set by whichever end path runs first, so later calls of GameOver_All_C, GameOver_One_C or
    /// GameClear return before paying coins again.
    /// </summary>
    public bool Reward_Done;
    public UILabel Tent_T;

    void Awake()
    {
        Instance = this;
        Parse_CSV();
    }
    void Start()
    {
        Photon_ini();
        Monster_Ini();
    }
    void Update()
    {
        Check_Event();
        Check_UI();
    }

    /// <summary>
    /// Each table becomes a list of rows, each row a column-name-to-value dictionary. Check_Event
    /// unboxes "Time" with an int cast, so the reader must give those cells as boxed ints or the
    /// cast throws.
    /// </summary>
    public void Parse_CSV()
    {
        Spone_Defence = CSVReader.Read("CSV/Spone_Defence");
        ChangeWeapon_Defence = CSVReader.Read("CSV/ChangeWeapon_Defence");
        DayNight_Defence = CSVReader.Read("CSV/DayNight_Defence");
    }

    void Photon_ini()
    {
        PV = GetComponent<PhotonView>();
        // With UnreliableOnChange, Photon sends the observed state only when it has changed since
        // the last send.
        PV.synchronization = ViewSynchronization.UnreliableOnChange;
    }
    public void Monster_Ini()
    {
        // Each monster's scene position is stored as its spawn point, so a revived monster
        // reappears where it was placed.
        for (int i = 0; i < MonsterPool.Length; i++)
        {
            MonsterPool[i].GetComponent<Monster>().Index = i;
            MonsterPool[i].GetComponent<Monster>().CharacterPreFabs.GetComponent<CharacterAssetPrefabs>().isMonster = true;
            MonsterPool[i].GetComponent<Monster>().MonsterSponePosition = MonsterPool[i].transform.position;
        }
        // The tower starts full; in this class TowerHP is reset to its maximum only here.
        TowerHP = TowerHP_Max;
    }


    void Check_Event()
    {
        // Runs on every client before the guards below, so a pooled object is shown whenever its
        // Monster says Alive, wherever that flag was set.
        for (int i = 0; i < MonsterPool.Length; i++)
        {
            if (MonsterPool[i].GetComponent<Monster>().Alive)
            {
                MonsterPool[i].gameObject.SetActive(true);
            }
        }

        // Tables advance only while defence mode is on, combat is running and this client is the
        // master, so each event fires once for the whole room.
        if (!OnDefenceMode) return;
        if (!Room_Property.Instance.r_oncombat) return;
        if (!Room_Property.Instance.isMaster) return;


        bool doSpone = false;
        int Order_spone = 0;
        // Starts at row 1, so row 0 never spawns. If several rows are due in one frame, e.g.
        // counter 1 with rows 2 and 3 both past their Time, the counter ends at 3 and only row 3
        // is spawned.
        for (int i = 1; i < Spone_Defence.Count; i++)
        {   
            if (didEvent_Spone < i && Room_Property.Instance.GamePlayTime >= (int)Spone_Defence[i]["Time"])
            {
                didEvent_Spone = i;
                Order_spone = i;
                doSpone = true;
            }
        }
        if (doSpone)
        {
            SponeMonster(Order_spone);
        }

        bool doChangeWeapon = false;
        int Order_ChangeWeapon = 0;
        // With the counter at its default 0, row 0 is never due here, so the first change comes
        // from row 1; when several rows are due only the last is sent.
        for (int i = 0; i < ChangeWeapon_Defence.Count; i++)
        {
            if (didEvent_ChangeWeapon < i && Room_Property.Instance.GamePlayTime >= (int)ChangeWeapon_Defence[i]["Time"])
            {
                didEvent_ChangeWeapon = i;
                Order_ChangeWeapon = i;
                doChangeWeapon = true;
            }
        }
           
        if (doChangeWeapon)
        {
            // Sent to all clients, the master included; Set_WeaponMode acts on 1 to 4 and ignores
            // other values.
            PV.RPC("Set_WeaponMode", PhotonTargets.All, (int)ChangeWeapon_Defence[Order_ChangeWeapon]["ChangeWeapon"]);
        }

        bool doDayNight = false;
        int Order_DayNight = 0;
        // Same rule as the weapon table: row 0 stays unfired while the counter is 0, and only the
        // last due row is applied.
        for (int i = 0; i < DayNight_Defence.Count; i++)
        {
            if (didEvent_DayNight < i && Room_Property.Instance.GamePlayTime >= (int)DayNight_Defence[i]["Time"])
            {
                didEvent_DayNight = i;
                Order_DayNight = i;
                doDayNight = true;
            }
        }
        if (doDayNight)
        {
            // Any value other than "Day" counts as night; only a switch to day raises dayz.
            if ((string)DayNight_Defence[Order_DayNight]["DayNight"] == "Day")
            {
                Night = false;
                dayz++;
            }
            else
            {
                Night = true;
            }
        }
    }

    /// <summary>
    /// Revives each dead slot whose column in the chosen row is "O": colliders and
    /// CharacterController back on, idle state, back at its spawn point, target set, death
    /// animation flag cleared. Slots still Alive are left as they are, so a later wave does not
    /// reset a monster that is still fighting; a missing column makes the dictionary indexer throw.
    /// </summary>
    void SponeMonster(int index)
    {
        for (int z = 0; z < 30; z++)
        {
            if ( (string)Spone_Defence[index][string.Format("{0}", z + 1)] == "O" && MonsterPool[z].GetComponent<Monster>().Alive == false)
            {
                MonsterPool[z].GetComponent<Monster>().BoxCollider.SetActive(true);
                MonsterPool[z].GetComponent<Monster>().HeadCollider.SetActive(true);
                MonsterPool[z].GetComponent<Monster>().RecommandCollider.SetActive(true);
                MonsterPool[z].GetComponent<CharacterController>().enabled = true;
                MonsterPool[z].GetComponent<Monster>().monsterstate = Monster.MonsterState.idle;
                MonsterPool[z].transform.position = MonsterPool[z].GetComponent<Monster>().MonsterSponePosition;
                MonsterPool[z].GetComponent<Monster>().Destination = Destination.position;
                MonsterPool[z].GetComponent<Monster>().Animator.SetBool("Death_b", false);
                MonsterPool[z].GetComponent<Monster>().Alive = true;
                if (Night)
                {
                    // HP rises by a tenth of double the base for each slot: slot 0 gets
                    // MaxHP_Set*2, and slot 5 with MaxHP_Set 100 gets (int)(100*2*150/100) = 300.
                    MonsterPool[z].GetComponent<Monster>().MaxHP = (int)(MonsterPool[z].GetComponent<Monster>().MaxHP_Set*2*(100f + (z*10f))/100f);
                    MonsterPool[z].GetComponent<Monster>().CurHP = MonsterPool[z].GetComponent<Monster>().MaxHP;
                }
                else
                {
                    MonsterPool[z].GetComponent<Monster>().MaxHP = (int)(MonsterPool[z].GetComponent<Monster>().MaxHP_Set * 2 * (100f + (z * 10f)) / 100f);
                    MonsterPool[z].GetComponent<Monster>().CurHP = MonsterPool[z].GetComponent<Monster>().MaxHP;
                } 
            }
        }
    }

    /// <summary>
    /// RPC handler: a client whose Step_InRoom is not 3 ignores the change, so neither its banner
    /// nor its WeaponType is updated.
    /// </summary>
    [PunRPC]
    public void Set_WeaponMode(int value)
    {
        if (PlayerController_Z.Instance.Step_InRoom != 3) return;
        if(value == 1)
        {
            Set_WeaponMode_1();
        }
        else if(value == 2)
        {
            Set_WeaponMode_2();
        }
        else if (value == 3)
        {
            Set_WeaponMode_3();
        }
        else if (value == 4)
        {
            Set_WeaponMode_4();
        }
    }
    /// <summary>
    /// Each Set_WeaponMode_n lights background n-1 of the four HUD slots, hides the other three,
    /// and starts the banner for kind n.
    /// </summary>
    public void Set_WeaponMode_1()
    {
        UI_HUDCombat.Instance.WeaponImageBackGround_ShouldbeEquip[0].SetActive(true);
        UI_HUDCombat.Instance.WeaponImageBackGround_ShouldbeEquip[1].SetActive(false);
        UI_HUDCombat.Instance.WeaponImageBackGround_ShouldbeEquip[2].SetActive(false);
        UI_HUDCombat.Instance.WeaponImageBackGround_ShouldbeEquip[3].SetActive(false);
        StartCoroutine(Show_ShouldWeaponEquip(1));
    }
    public void Set_WeaponMode_2()
    {
        UI_HUDCombat.Instance.WeaponImageBackGround_ShouldbeEquip[0].SetActive(false);
        UI_HUDCombat.Instance.WeaponImageBackGround_ShouldbeEquip[1].SetActive(true);
        UI_HUDCombat.Instance.WeaponImageBackGround_ShouldbeEquip[2].SetActive(false);
        UI_HUDCombat.Instance.WeaponImageBackGround_ShouldbeEquip[3].SetActive(false);
        StartCoroutine(Show_ShouldWeaponEquip(2));
    }
    public void Set_WeaponMode_3()
    {
        UI_HUDCombat.Instance.WeaponImageBackGround_ShouldbeEquip[0].SetActive(false);
        UI_HUDCombat.Instance.WeaponImageBackGround_ShouldbeEquip[1].SetActive(false);
        UI_HUDCombat.Instance.WeaponImageBackGround_ShouldbeEquip[2].SetActive(true);
        UI_HUDCombat.Instance.WeaponImageBackGround_ShouldbeEquip[3].SetActive(false);
        StartCoroutine(Show_ShouldWeaponEquip(3));
    }
    public void Set_WeaponMode_4()
    {
        UI_HUDCombat.Instance.WeaponImageBackGround_ShouldbeEquip[0].SetActive(false);
        UI_HUDCombat.Instance.WeaponImageBackGround_ShouldbeEquip[1].SetActive(false);
        UI_HUDCombat.Instance.WeaponImageBackGround_ShouldbeEquip[2].SetActive(false);
        UI_HUDCombat.Instance.WeaponImageBackGround_ShouldbeEquip[3].SetActive(true);
        StartCoroutine(Show_ShouldWeaponEquip(4));
    }

    /// <summary>
    /// Sets WeaponType and the banner's sprite and localisation term for kind 1 main, 2 secondary,
    /// 3 sniper or 4 melee. It shows the banner for three seconds, then hides it.
    /// </summary>
    IEnumerator Show_ShouldWeaponEquip(int value)
    {
        ChangeWeapon_T.gameObject.SetActive(true);
        if (value == 1)
        {
            WeaponType = 1;
            Show_Weapon.spriteName = "MainWeapon";
            Show_Type.GetComponent<I2.Loc.Localize>().SetTerm("Weapontype_Main");

        }
        else if (value == 2)
        {
            WeaponType = 2;
            Show_Weapon.spriteName = "SecondaryWeapon";
            Show_Type.GetComponent<I2.Loc.Localize>().SetTerm("Weapontype_Second");
        }
        else if (value == 3)
        {
            WeaponType = 3;
            Show_Weapon.spriteName = "SniperWeapon";
            Show_Type.GetComponent<I2.Loc.Localize>().SetTerm("Weapontype_Sniper");
        }
        else if (value == 4)
        {
            WeaponType = 4;
            Show_Weapon.spriteName = "MeleeWeapon";
            Show_Type.GetComponent<I2.Loc.Localize>().SetTerm("Weapontype_Melee");
        }
        // During the tutorial the banner parts appear one frame later.
        if (Tutorial.Instance.OnTutorial) { yield return null; }
        ChangeWeapon_T.gameObject.SetActive(true);
        Show_Weapon.gameObject.SetActive(true);
        Show_Type.gameObject.SetActive(true);
        yield return new WaitForSeconds(3f);
        ChangeWeapon_T.gameObject.SetActive(false);
        Show_Weapon.gameObject.SetActive(false);
        Show_Type.gameObject.SetActive(false);
    }

    /// <summary>
    /// The owner writes six values and other clients read them back in the same order and types; a
    /// field added on one side only shifts the rest, and the casts then throw.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream Stream, PhotonMessageInfo Info)
    {

        if (Stream.isWriting)
        {
            Stream.SendNext(didEvent_Spone);
            Stream.SendNext(didEvent_ChangeWeapon);
            Stream.SendNext(didEvent_DayNight);
            Stream.SendNext(TowerHP);
            Stream.SendNext(Night);
            Stream.SendNext(dayz);
        }
        else
        {
            didEvent_Spone = (int)Stream.ReceiveNext();
            didEvent_ChangeWeapon = (int)Stream.ReceiveNext();
            didEvent_DayNight = (int)Stream.ReceiveNext();
            TowerHP = (int)Stream.ReceiveNext();
            Night = (bool)Stream.ReceiveNext();
            dayz = (int)Stream.ReceiveNext();
        }
    }

    /// <summary>
    /// Only the view's owner applies damage, and none after the game has ended; other clients get
    /// TowerHP through the stream. E.g. TowerHP 30 and Damage 50 gives -20, clamped to 0, which
    /// ends the game for everyone.
    /// </summary>
    public void Damaged_fromMonster(int Damage)
    {
        if (!PV.isMine) return;
        if (Room_Property.Instance.GameEnd_Did) return;
        if (TowerHP > 0)
        {
           TowerHP -= Damage;
        }
        if (TowerHP <= 0)
        {
            TowerHP = 0;
            PV.RPC("GameOver_All", PhotonTargets.All);
            // Closing and hiding the room keeps new players from finding or joining a finished
            // game.
            PhotonNetwork.room.IsOpen = false;
            PhotonNetwork.room.IsVisible = false;
            Room_Property.Instance.Set_RoomValue_Bool("r_gameend", true);
            Room_Property.Instance.Set_RoomValue_Bool("r_oncombat", false);
        }
    }
    public void Check_UI()
    {
        // Fraction 0 to 1 for the bar, e.g. 250 of 1000 gives 0.25; runs every frame on every
        // client from the synced TowerHP.
        TowerHPBar.value = (float)TowerHP / (float)TowerHP_Max;
        TowerHP_T.text = string.Format("{0}", TowerHP) + " / " + string.Format("{0}", TowerHP_Max);
    }
    /// <summary>
    /// Runs on every client; the coroutine does the work so the end panel can wait.
    /// </summary>
    [PunRPC]
    public void GameOver_All()
    {
        StartCoroutine(GameOver_All_C());
    }
    public IEnumerator GameOver_All_C()
    {
        // Either flag set means an end screen already ran on this client, so nothing is shown or
        // paid twice.
        if (Room_Property.Instance.GameEnd_Did) yield break;
        if (Reward_Done) yield break;
        Room_Property.Instance.GameEnd_Did = true;
        Reward_Done = true;
        Massage.Instance.Do_CenterMassage_Up("M_GameOver", Color.red);

        // Korean text for the days survived and the gold earned; the gold figure uses the same
        // product that is paid below.
        if (Language.Instance.SysLanguage == "Korean")
        {
            UI_HUDCombat.Instance.Middle_GameOver_T.text = string.Format("{0}", dayz) + "일간 생존하였습니다.";
            UI_HUDCombat.Instance.Bottom_GameOver_T.text = "획득 골드 : " + string.Format("{0}", dayz*GamebalanceManager.Instance.Reward_DefenceMode_Day);
        }
        else
        {
            UI_HUDCombat.Instance.Middle_GameOver_T.text = "SURVIVE " + string.Format("{0}", dayz) + " DAYZ";
            UI_HUDCombat.Instance.Bottom_GameOver_T.text = "GET GOLD : " + string.Format("{0}", dayz *GamebalanceManager.Instance.Reward_DefenceMode_Day);
        }
        UI_HUDCombat.Instance.GameOver_Gold.SetActive(true);
        // Players below Step_InRoom 3 see the days survived but no gold line, and get no coins.
        if (PlayerController_Z.Instance.Step_InRoom < 3)
        {
            UI_HUDCombat.Instance.Bottom_GameOver_T.gameObject.SetActive(false);
            UI_HUDCombat.Instance.GameOver_Gold.SetActive(false);
        }
        else
        {
            Rewards.Instance.Give_GameCoin(dayz * GamebalanceManager.Instance.Reward_DefenceMode_Day);
        }
        // The two 2.5-second waits place the interstitial ad between the message and the end
        // panel, five seconds in all.
        yield return new WaitForSeconds(2.5f);
        Admop_Ads.Instance.ShowInterstitialAd();
        yield return new WaitForSeconds(2.5f);
        UI_HUDCombat.Instance.GameOver_Ob.SetActive(true);
    }
    /// <summary>
    /// Local end for this player only, not sent by RPC. Players below step 3 return at once, so the
    /// gold line is shown without the step check that GameOver_All_C makes.
    /// </summary>
    public void GameOver_One()
    {
        StartCoroutine(GameOver_One_C());
    }
    public IEnumerator GameOver_One_C()
    {
        if (PlayerController_Z.Instance.Step_InRoom < 3) yield break;
        if (Room_Property.Instance.GameEnd_Did) yield break;
        // GameEnd_Did is set before the Reward_Done check, so it blocks later end screens even
        // when a reward was already paid.
        Room_Property.Instance.GameEnd_Did = true;

        if (Reward_Done) yield break;
        Reward_Done = true;
        Rewards.Instance.Give_GameCoin(dayz * GamebalanceManager.Instance.Reward_DefenceMode_Day);
        Massage.Instance.Do_CenterMassage_Up("M_GameOver", Color.red);
        if (Language.Instance.SysLanguage == "Korean")
        {
            UI_HUDCombat.Instance.Middle_GameOver_T.text = string.Format("{0}", dayz) + "일간 생존하였습니다.";
            UI_HUDCombat.Instance.Bottom_GameOver_T.text = "획득 골드 : " + string.Format("{0}", dayz * GamebalanceManager.Instance.Reward_DefenceMode_Day);
        }
        else
        {
            UI_HUDCombat.Instance.Middle_GameOver_T.text = "SURVIVE " + string.Format("{0}", dayz) + " DAYZ";
            UI_HUDCombat.Instance.Bottom_GameOver_T.text = "GET GOLD : " + string.Format("{0}", dayz * GamebalanceManager.Instance.Reward_DefenceMode_Day);
        }
        UI_HUDCombat.Instance.GameOver_Gold.SetActive(true);
        yield return new WaitForSeconds(2.5f);
        Admop_Ads.Instance.ShowInterstitialAd();
        yield return new WaitForSeconds(2.5f);
        UI_HUDCombat.Instance.GameOver_Ob.SetActive(true);
    }
    /// <summary>
    /// RPC for a won round. The Top label gets a localisation term and then its text is set
    /// directly. Coins follow the same step rule as GameOver_All_C, and the end panel opens five
    /// seconds later; unlike the game-over paths, this does not check or set GameEnd_Did.
    /// </summary>
    [PunRPC]
    public void GameClear()
    {
        if (Reward_Done) return;
        Reward_Done = true;
        Massage.Instance.Do_CenterMassage_Normal("M_WinDefence", 5, new Color32(251, 191, 55, 255));
        UI_HUDCombat.Instance.Top_GameOver_T.GetComponent<I2.Loc.Localize>().SetTerm("M_WinDefence_2");

        UI_HUDCombat.Instance.Top_GameOver_T.text = "We rescue the people. But another day is coming..";
        UI_HUDCombat.Instance.Middle_GameOver_T.text = "Alive " + string.Format("{0}", dayz) + " Dayz";
        UI_HUDCombat.Instance.Bottom_GameOver_T.text = "Rewards Coin: " + string.Format("{0}", dayz * GamebalanceManager.Instance.Reward_DefenceMode_Day);
        UI_HUDCombat.Instance.GameOver_Gold.SetActive(true);
        if (PlayerController_Z.Instance.Step_InRoom < 3)
        {
            UI_HUDCombat.Instance.Bottom_GameOver_T.gameObject.SetActive(false);
            UI_HUDCombat.Instance.GameOver_Gold.SetActive(false);
        }
        else
        {
            Rewards.Instance.Give_GameCoin(dayz * GamebalanceManager.Instance.Reward_DefenceMode_Day);
        }
        StartCoroutine(GameClear_Co());

    }
    IEnumerator GameClear_Co()
    {
        yield return new WaitForSeconds(5f);
        UI_HUDCombat.Instance.GameOver_Ob.SetActive(true);
    }


}
