/*
 * Holds the match state of a Photon room for the local client. It copies the room's custom
 * properties into r_ fields, keeps the match clock and a table of player objects, and runs the
 * start and end of a round for the defence, teambattle, zombie and zombieio modes. The master
 * client sets the start time, counts humans and zombies and advances GamePlayTime, then streams
 * those values to the other clients through OnPhotonSerializeView. Writes to shared room and
 * player properties go through the Ini_ and Set_ helpers. Their check-and-set form lets the server
 * reject a write that was based on an old value.
 */
using ExitGames.Client.Photon;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Room_Property : MonoBehaviour
{

    /// <summary>
    /// PhotonView on the same GameObject, fetched in Awake; the RPCs sent here and the streamed
    /// values in OnPhotonSerializeView both go through it.
    /// </summary>
    public PhotonView PV;
    /// <summary>
    /// Static handle set in Awake that other scripts, and this class itself, use to reach the
    /// component; if a second instance wakes, it replaces the first.
    /// </summary>
    public static Room_Property Instance;

    /// <summary>
    /// Local copies of the room's r_ properties. RoomProperty_ini fills them first, and
    /// Sync_Room_Property refreshes them on each room property change; r_mode picks the mode branch
    /// in most methods here.
    /// </summary>
    public string r_mode;
    public bool r_oncombat;
    public bool r_gameend;
    public double r_initime;
    public int r_blueteamkill;
    public int r_redteamkill;
    public int r_peoplecount;
    public int r_zombiecount;



    public int MaxPlayer_Defence;
    public int MaxPlayer_TeamBattle;
    public int MaxPlayer_Zombie;
    public int MaxPlayer_ZombieIO;
    public int Defence_RoomCount;
    public int TeamBattle_RoomCount;
    public int Zombie_RoomCount;
    public int ZombieIO_RoomCount;
    
    public Transform PlayerRespone_A;
    public Transform PlayerRespone_B;
    /// <summary>
    /// Written in two ways: AddCombatPlayer stores the highest occupied slot index plus one, and
    /// Checked_CombatPlayer stores the number of active occupied slots; CheckCombatStart compares
    /// whichever value was written last.
    /// </summary>
    public int CombatPlayerCount;
    /// <summary>
    /// Slot in Player whose object the camera and footstep sound follow; AutoShow chooses it, and
    /// it starts at 0.
    /// </summary>
    public int ViewIndex;
    /// <summary>
    /// Seconds GameEnd spends between the result messages and the end popups, split into two halves
    /// around an interstitial ad.
    /// </summary>
    public float AfterGameEndTime;

    /// <summary>
    /// Slot table filled by AddCombatPlayer; the loops here index slots 0 to 99, so the array must
    /// have at least 100 entries.
    /// </summary>
    public GameObject[] Player;

    /// <summary>
    /// Shared by the Ini_RoomValue_ methods and never cleared here, so each call adds its key and
    /// then sends every key added so far; Hashtable.Add throws on a key that is already present, so
    /// each name can be initialised once per instance.
    /// </summary>
    public ExitGames.Client.Photon.Hashtable propsToSet = new ExitGames.Client.Photon.Hashtable();
    /// <summary>
    /// Plays the same add-then-send role for the Ini_PlayerValue_ methods on the local player's
    /// properties.
    /// </summary>
    public ExitGames.Client.Photon.Hashtable someCustomPropertiesToSet = new ExitGames.Client.Photon.Hashtable();
    public ExitGames.Client.Photon.Hashtable setValue = new ExitGames.Client.Photon.Hashtable();
    public ExitGames.Client.Photon.Hashtable expectedValue = new ExitGames.Client.Photon.Hashtable();
    public ExitGames.Client.Photon.Hashtable setValue_Player = new ExitGames.Client.Photon.Hashtable();
    public ExitGames.Client.Photon.Hashtable expectedValue_Player = new ExitGames.Client.Photon.Hashtable();

    /// <summary>
    /// StartCombatTime and GameEndTime are on the PhotonNetwork.time clock, in seconds.
    /// GamePlayTime counts seconds of combat on the master, and GamePlayTime_Set is the length the
    /// zombie end check compares it with. StartLeaveTime is the seconds left before the start,
    /// lowered each frame.
    /// </summary>
    public double StartCombatTime;
    public double GamePlayTime;
    public double GamePlayTime_Set;
    public double WaitingTimeToStart;
    public double StartLeaveTime;
    public double GameEndTime;




    /// <summary>
    /// Gates Check_FootStep and the room-property handler; until it is true, property changes are
    /// not copied into the r_ fields.
    /// </summary>
    public bool PlayerZ_On;
    public string RoomName;
    public UILabel RoomName_T;


    public bool Lobby_Immediate;
    /// <summary>
    /// Set on the first line of GameEnd, so Check_GameEnd, which runs every frame, starts the end
    /// sequence once; CheckCombatStart also refuses to start a round once it is set.
    /// </summary>
    public bool GameEnd_Did;

    /// <summary>
    /// Makes GameStart take effect once per client, even when the master sends the RPC on several
    /// frames.
    /// </summary>
    public bool GameStart_B;
    /// <summary>
    /// Cached master flag; RoomProperty_ini only ever sets it to true, while CheckMaster sets it
    /// either way when the master changes.
    /// </summary>
    public bool isMaster;
    public GameObject DefenceMode_Ob;
    public GameObject DayNight_Ob;
    /// <summary>
    /// OnTimer arrives through the stream and gates the master part of Check_Time;
    /// OnTimer_RestClient marks that a non-master client has worked out its countdown in
    /// IniTime_Other and now lowers StartLeaveTime.
    /// </summary>
    public bool OnTimer;
    public bool OnTimer_RestClient;
    public int test;
    public float FPS;
    /// <summary>
    /// Seconds and frames gathered for the FPS figure, reset every ten seconds by Check_FPS.
    /// </summary>
    float time_10;
    int count;

    public bool infinity;

    public bool didIniTime;
    /// <summary>
    /// Counted on the master in Check_HumanZomnbieCount and received by the other clients through
    /// OnPhotonSerializeView.
    /// </summary>
    public int HumanInCombat;
    public int ZombieInCombat;


    void Awake()
    {
        // The RPCs and the stream depend on the PhotonView being on this same GameObject.
        PV = GetComponent<PhotonView>();
        Instance = this;
    }


    public void Update()
    {

        // The counts are refreshed before Check_GameEnd, so on the master the end check sees this
        // frame's human and zombie numbers.
        Check_Time();
        Check_FootStep();
        Check_HumanZomnbieCount();
        Check_FPS();
        Check_GameEnd();

    }

    public void Check_HumanZomnbieCount()
    {
        // During the first five seconds of combat time the counts keep their previous values;
        // Check_GameEnd's zombie branch waits the same five seconds.
        if(GamePlayTime <5)
        {
            return;
        }
        // Only the master recounts; other clients keep what the stream delivers. Each non-null
        // slot counts as a zombie if its PlayerController_Z has Zombie_On and as a human
        // otherwise, whether or not the object is active, so every stored object needs that
        // component.
        if (isMaster) {
            HumanInCombat = 0;
            ZombieInCombat = 0;
            for (int i = 0; i < 100; i++)
            {
                if (Player[i] != null)
                {
                    if (Player[i].GetComponent<PlayerController_Z>().Zombie_On)
                    {
                        ZombieInCombat++;
                    }
                    else {
                        HumanInCombat++;
                    }
                }
            }
        }

        // In zombie mode the HUD's alive counter shows the human count, refreshed every frame once
        // the five-second wait has passed.
        if (Room_Property.Instance.r_mode == "zombie")
        {
            UI_HUDCombat.Instance.Score_Alive_int = HumanInCombat;
            UI_HUDCombat.Instance.Score_Alive_InHUD.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Alive_int);
        }

    }

    /// <summary>
    /// Adds to the same totals as Check_FPS but never reports, so its calls count toward the next
    /// ten-second window.
    /// </summary>
    public void Start_FPS()
    {
        time_10 += Time.deltaTime;
        count++;
    }

    /// <summary>
    /// Once more than ten seconds have built up, FPS holds the mean frame time and the label shows
    /// its inverse. For example, 10.02 s over 600 frames gives about 0.0167 s, and (int)(1 /
    /// 0.0167) shows 59.
    /// </summary>
    public void Check_FPS()
    {
        time_10 += Time.deltaTime;
        count++;
        if (time_10 > 10)
        {
            FPS = time_10 / count;
            UI_HUDCombat.Instance.PersonalDataName[5].text = "FPS";
            UI_HUDCombat.Instance.PersonalData[5].text = string.Format("{0}", (int)(1 / FPS));
            time_10 = 0;
            count = 0;
        }
    }

    public void RoomProperty_ini()
    {
        // Each of the eight properties must exist with exactly the type it is cast to: unboxing a
        // null throws, and an int stored under r_initime would not unbox as double.
        r_mode = (string)PhotonNetwork.room.CustomProperties["r_mode"];
        r_oncombat = (bool)PhotonNetwork.room.CustomProperties["r_oncombat"];
        r_gameend = (bool)PhotonNetwork.room.CustomProperties["r_gameend"];
        r_initime = (double)PhotonNetwork.room.CustomProperties["r_initime"];
        r_blueteamkill = (int)PhotonNetwork.room.CustomProperties["r_blueteamkill"];
        r_redteamkill = (int)PhotonNetwork.room.CustomProperties["r_redteamkill"];
        r_peoplecount = (int)PhotonNetwork.room.CustomProperties["r_peoplecount"];
        r_zombiecount = (int)PhotonNetwork.room.CustomProperties["r_zombiecount"];

        RoomName_T.text = RoomName;
        // The map is chosen from r_mode first; defence mode then switches on the defence and
        // day-night objects and sets DefenceMode on.
        StageObjectManager.Instance.Set_Map(r_mode);
        if((string)PhotonNetwork.room.CustomProperties["r_mode"] == "defence")
        {
            DefenceMode_Ob.SetActive(true);
            DayNight_Ob.SetActive(true);
            DefenceMode_Ob.GetComponent<DefenceMode>().OnDefenceMode = true;
        }

        if (PhotonNetwork.isMasterClient) {
            isMaster = true;
        }
    }

    public void PlayerProperty_ini()
    {
        // In both zombie modes p_deadonce ends up false even if it already exists, because
        // Ini_PlayerValue_Bool overwrites an existing value with the given default.
        if(r_mode == "zombie" || r_mode == "zombieio")
        {
            Ini_PlayerValue_Bool("p_deadonce", false);
        }
        // Whether p_kill exists decides the path. A player without stats gets five counters, with
        // p_exp starting at 1. A player who has them gets each one set to 0, with its current
        // value as the expected value; counters already at 0 send nothing.
        if (PhotonNetwork.player.CustomProperties["p_kill"] == null) {
            Ini_PlayerValue_Int("p_gamestep", 0);
            Ini_PlayerValue_Int("p_kill", 0);
            Ini_PlayerValue_Int("p_dead", 0);
            Ini_PlayerValue_Int("p_assist", 0);
            Ini_PlayerValue_Int("p_exp", 1);
        }
        else
        {
            Set_PlayerValue_Int("p_gamestep", (int)PhotonNetwork.player.CustomProperties["p_gamestep"], 0);
            Set_PlayerValue_Int("p_kill", (int)PhotonNetwork.player.CustomProperties["p_kill"], 0);
            Set_PlayerValue_Int("p_dead", (int)PhotonNetwork.player.CustomProperties["p_dead"], 0);
            Set_PlayerValue_Int("p_assist", (int)PhotonNetwork.player.CustomProperties["p_assist"], 0);
            Set_PlayerValue_Int("p_exp", (int)PhotonNetwork.player.CustomProperties["p_exp"], 0);
        }
    }

    public void MakeStage_ini()
    {
        // Only a player alone in the room builds the stage objects and clears the HUD text list;
        // in zombieio the master sends stage state to each new player through
        // OnPhotonPlayerConnected.
        if (PhotonNetwork.room.playerCount <= 1)
        { StageObjectManager.Instance.ini_StageObject();
          StageObjectManager.Instance.Ini_StageObject_Master();
            UI_HUDCombat.Instance.TextList.Clear();
        }
            
    }

    public void UserList_ini()
    {
        // In these three modes one RPC asks every client to rebuild its plain list once; in
        // zombieio a coroutine sends the ranked-list RPC every second.
        if (r_mode == "defence" || r_mode == "teambattle" || r_mode == "zombie") {   
            PV.RPC("ReNewal_UserList", PhotonTargets.All);
        }
        else if (r_mode == "zombieio")
        {
            StartCoroutine("Start_ReNewal_UserList_ZombieIO");
        }
    }

    /// <summary>
    /// Builds one line per player in PhotonNetwork.playerList order, joined by newlines; the first
    /// name replaces the "aa" seed, so the seed only remains if the list is empty.
    /// </summary>
    [PunRPC]
    public void ReNewal_UserList()
    {
        PhotonPlayer[] players = PhotonNetwork.playerList;
        string UserList = "aa";
        int i = 0;
        foreach (PhotonPlayer player in players)
        {
            if (i == 0)
            {
                UserList = player.NickName;
            }
            else
            {
                UserList = UserList + "\n" + player.NickName;
            }
            i++;
        }
        UserSingleton.Instance.UI_HUDCombat.UserList_T.text = UserList;
    }

    /// <summary>
    /// Sends the ranked-list RPC to every client once a second, for up to 100000 rounds, about 27.8
    /// hours.
    /// </summary>
    IEnumerator Start_ReNewal_UserList_ZombieIO()
    {
        for (int i = 0; i < 100000; i++)
        {
            PV.RPC("ReNewal_UserList_ZombieIO", PhotonTargets.All);
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Sorts players by p_exp, highest first; a player whose p_exp is not synced yet counts 0.
    /// Nicknames must be unique, because Dictionary.Add throws on a duplicate key.
    /// </summary>
    [PunRPC]
    public void ReNewal_UserList_ZombieIO()
    {

        Dictionary<string, int> Name_Exp = new Dictionary<string, int>();
        PhotonPlayer[] players = PhotonNetwork.playerList;

        foreach (PhotonPlayer player in players)
        {
            Name_Exp.Add(player.NickName, (int)(player.CustomProperties["p_exp"] ?? 0));
        }

        // OrderByDescending is a stable sort, so players with equal p_exp keep their playerList
        // order. For example, A with 5 and the local player B with 12 give "[7AFF7B]#1. B (12)"
        // followed by "#2. A (5)".
        var Descending = Name_Exp.OrderByDescending(name => name.Value)
                          .Select(name => new { Id = name.Key, Point = name.Value });



        string UserList = "aa";
        string UserLine = "bb"; 
        int rank = 1;
        // The local player is matched by comparing nicknames with PlayerName_S and gets the
        // [7AFF7B] color prefix. The first entry replaces the "aa" seed and later entries are
        // added after a newline. "bb" never appears, because UserLine is assigned before each use.
        foreach (var entry in Descending)
        {
            if (rank == 1)
            {
                
                if (entry.Id == PlayerController_Z.Instance.PlayerName_S)
                {
                    UserList = "[7AFF7B]#" + string.Format("{0}", rank) + ". " + entry.Id + " (" + entry.Point + ")";
                }
                else
                {
                    UserList = "#" + string.Format("{0}", rank) + ". " + entry.Id + " (" + entry.Point + ")";
                }
            }
            else
            {
                if (entry.Id == PlayerController_Z.Instance.PlayerName_S)
                {
                    UserLine = "[7AFF7B]#" + string.Format("{0}", rank) + ". " + entry.Id + " (" + entry.Point + ")";
                    UserList = UserList + "\n" + UserLine;
                }
                else
                {
                    UserLine = "#" + string.Format("{0}", rank) + ". " + entry.Id + " (" + entry.Point + ")";
                    UserList = UserList + "\n" + UserLine;
                }
            }
            rank++;
        }
        UI_HUDCombat.Instance.UserList_Sort_T.text = UserList;
    }


    public void AddCombatPlayer(GameObject Value)
    {
        // Stores the object in the first empty slot; when all 100 slots are full, the object is
        // not stored.
        for (int i = 0; i < 100; i++)
        {
            if (Player[i] == null)
            {
                Player[i] = Value;
                break;
            }
        }

        // The result is the highest occupied index plus one, not the number of occupied slots:
        // with slots 0 and 3 filled it is 4.
        for (int i = 0; i < 100; i++)
        {
            if (Player[i] != null)
            {
                CombatPlayerCount = i + 1;
            }
        }
    }

    public IEnumerator AutoShow()
    {
        // Every five seconds, for up to 10000 rounds (about 13.9 hours), picks the player to
        // follow while Step_InRoom is 1; with fewer than two active players, ViewIndex is left as
        // it is.
        for (int i = 0; i < 10000; i++)
        {
            if (PlayerController_Z.Instance.Step_InRoom == 1)
                {
                    Checked_CombatPlayer();
                    if (CombatPlayerCount > 1)
                    {
                        // The int overload excludes the upper bound, so the pick is in 0 to
                        // CombatPlayerCount-1. The count here comes from Checked_CombatPlayer,
                        // which counts active players, so slots beyond that count are reached
                        // only by the scans below, which cover every slot.
                        ViewIndex = Random.RandomRange(0, CombatPlayerCount);

                        // An empty or inactive pick moves to the lowest active slot whose object
                        // name differs from the local PlayerName_S; if no slot qualifies,
                        // ViewIndex keeps the random pick.
                        if (Player[ViewIndex] == null || Player[ViewIndex].activeInHierarchy == false)
                        {
                            for (int j = 0; j < Player.Length; j++)
                            {
                                if (Player[j] != null && Player[j].activeInHierarchy == true)
                                {
                                    if (Player[j].name != PlayerController_Z.Instance.PlayerName_S)
                                    {
                                        ViewIndex = j;
                                        break;
                                    }
                                }
                            }
                        }
                        else if (Player[ViewIndex].name == PlayerController_Z.Instance.PlayerName_S)
                        {
                            // A pick that is the local player's own object moves to the lowest
                            // non-empty slot with another name. This scan does not test
                            // activeInHierarchy, so the new target may be inactive, and then
                            // View_Camera and Check_FootStep change nothing.
                            for (int j = 0; j < Player.Length; j++)
                            {
                                if (Player[j] != null && Player[j].name != PlayerController_Z.Instance.PlayerName_S)
                                {
                                    ViewIndex = j;
                                    break;
                                }
                            }
                        }
                    }
                }
                yield return new WaitForSeconds(5);

        }
    }

    public void Check_FootStep()
    {
        if(PlayerZ_On == false)
        {
            return;
        }
        // While Step_InRoom is 1 and the viewed player exists and is active, the footstep object
        // is on exactly when that player's RunVector is non-zero; in any other case the sound
        // keeps its last state.
        if (PlayerController_Z.Instance.Step_InRoom == 1 && Player[ViewIndex] != null && Player[ViewIndex].activeInHierarchy == true)
        {
            if (Player[ViewIndex].GetComponent<PlayerController_Z>().RunVector != Vector3.zero)
            {
                SoundManager.Instance.FootStep.gameObject.SetActive(true);
            }
            else
            {
                SoundManager.Instance.FootStep.gameObject.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Puts the camera 10 units above and 10 units along +z from the viewed player and aims it
    /// there: a target at (5, 0, 5) puts the camera at (5, 10, 15). Nothing moves if the slot is
    /// empty or inactive.
    /// </summary>
    public void View_Camera()
    {
        if (Player[ViewIndex] != null && Player[ViewIndex].activeInHierarchy == true) {
            PlayerController_Z.Instance.MainCamera.transform.position = Player[ViewIndex].transform.position + new Vector3(0, 10, 10);

            PlayerController_Z.Instance.MainCamera.transform.LookAt(Player[ViewIndex].transform);
        }
    }


    /// <summary>
    /// Counts only occupied slots whose objects are active, so gaps and inactive players are left
    /// out, unlike the count AddCombatPlayer stores.
    /// </summary>
    public void Checked_CombatPlayer()
    {
        int BestPoint = 0;
        for (int i = 0; i < 100; i++)
        {
            if (Player[i] != null && Player[i].activeInHierarchy == true)
            {
                BestPoint++;
            }
        }
        CombatPlayerCount = BestPoint;
    }

    /// <summary>
    /// Fills a debug panel. Slots 0 to 7 show room and player properties whose keys are listed in
    /// RoomData_String and PersonalData_String, and keys missing from the properties are skipped.
    /// Fixed slots then show counts, limits, times and equipment.
    /// </summary>
    public void TestText()
    {

        for (int i = 0; i < 8; i++)
        {
            if (PhotonNetwork.room.CustomProperties[UI_HUDCombat.Instance.RoomData_String[i]] != null)
            {
                UI_HUDCombat.Instance.RoomDataName[i].text = UI_HUDCombat.Instance.RoomData_String[i];
                UI_HUDCombat.Instance.RoomData[i].text = string.Format("{0}", PhotonNetwork.room.CustomProperties[UI_HUDCombat.Instance.RoomData_String[i]]);
            }

            if (PhotonNetwork.player.CustomProperties[UI_HUDCombat.Instance.PersonalData_String[i]] != null)
            {
                UI_HUDCombat.Instance.PersonalDataName[i].text = UI_HUDCombat.Instance.PersonalData_String[i];
                UI_HUDCombat.Instance.PersonalData[i].text = string.Format("{0}", PhotonNetwork.player.CustomProperties[UI_HUDCombat.Instance.PersonalData_String[i]]);
            }
        }

        UI_HUDCombat.Instance.RoomDataName[8].text ="CombatPlayerCount";
        UI_HUDCombat.Instance.RoomData[8].text = string.Format("{0}", CombatPlayerCount);

        if (r_mode == "defence")
        {
            UI_HUDCombat.Instance.DisPlayDataName[0].text = "MaxPlayer";
            UI_HUDCombat.Instance.DisPlayData[0].text = string.Format("{0}", (byte)Room_Property.Instance.MaxPlayer_Defence);
        }


        else if (r_mode == "teambattle")
        {
            UI_HUDCombat.Instance.DisPlayDataName[0].text = "MaxPlayer";
            UI_HUDCombat.Instance.DisPlayData[0].text = string.Format("{0}", (byte)Room_Property.Instance.MaxPlayer_TeamBattle);
        }
        else if (r_mode == "zombie")
        {
            UI_HUDCombat.Instance.DisPlayDataName[0].text = "MaxPlayer";
            UI_HUDCombat.Instance.DisPlayData[0].text = string.Format("{0}", (byte)Room_Property.Instance.MaxPlayer_Zombie);
        }
        else if (r_mode == "zombieio")
        {
            UI_HUDCombat.Instance.DisPlayDataName[0].text = "MaxPlayer";
            UI_HUDCombat.Instance.DisPlayData[0].text = string.Format("{0}", (byte)Room_Property.Instance.MaxPlayer_ZombieIO);
        }

        UI_HUDCombat.Instance.DisPlayDataName[1].text = "Player_Property.Instance.MyCharacterBoundColorStep";
        UI_HUDCombat.Instance.DisPlayData[1].text = string.Format("{0}", Player_Property.Instance.MyCharacterBoundColorStep);

        UI_HUDCombat.Instance.DisPlayDataName[2].text = "RoomName";
        UI_HUDCombat.Instance.DisPlayData[2].text = string.Format("{0}", RoomName);

        UI_HUDCombat.Instance.DisPlayDataName[3].text = "StartCombatTime";
        // "#,#.##" groups thousands and keeps at most two decimals, so 1234.567 shows as
        // "1,234.57"; a value of 0 prints as an empty string, because no digit is forced.
        UI_HUDCombat.Instance.DisPlayData[3].text = string.Format("{0}", StartCombatTime.ToString("#,#.##"));

        UI_HUDCombat.Instance.DisPlayDataName[4].text = "GamePlayTime";
        UI_HUDCombat.Instance.DisPlayData[4].text = string.Format("{0}", GamePlayTime.ToString("#,#.##"));

        UI_HUDCombat.Instance.DisPlayDataName[5].text = "GamePlayTime_Set";
        UI_HUDCombat.Instance.DisPlayData[5].text = string.Format("{0}", GamePlayTime_Set.ToString("#,#.##"));

        UI_HUDCombat.Instance.DisPlayDataName[6].text ="IniTime";
        UI_HUDCombat.Instance.DisPlayData[6].text = string.Format("{0}", r_initime.ToString("#,#.##"));

        UI_HUDCombat.Instance.DisPlayDataName[7].text = "StartLeaveTime";
        UI_HUDCombat.Instance.DisPlayData[7].text = string.Format("{0}", StartLeaveTime.ToString("#,#.##"));

        UI_HUDCombat.Instance.DisPlayDataName[8].text = "GameEndTime";
        UI_HUDCombat.Instance.DisPlayData[8].text = string.Format("{0}", GameEndTime.ToString("#,#.##"));

        UI_HUDCombat.Instance.DisPlayDataName[14].text = "HumanEquip";
        // Reads the saved integer under the EquipHuman key from local save data each time the
        // panel is filled.
        UI_HUDCombat.Instance.DisPlayData[14].text = string.Format("{0}", ES2.Load<int>("EquipHuman"));


        UI_HUDCombat.Instance.DisPlayDataName[15].text = "CurWeapon";
        UI_HUDCombat.Instance.DisPlayData[15].text = string.Format("{0}", PlayerController_Z.Instance.CurWeapon);
    }

    /// <summary>
    /// Defence, teambattle and zombieio show the button once and end. Zombie mode checks once a
    /// second: it shows the button while r_oncombat is false, and hides it and stops once
    /// Step_InRoom equals 3. While combat is on and the step is not 3, the button keeps its last
    /// state.
    /// </summary>
    public IEnumerator Check_PlayButton()
    {
        if (r_mode == "defence")
        {
            UI_HUDCombat.Instance.PlayButton.SetActive(true);
            yield return null;
        }
        else if (r_mode == "teambattle")
        {
            UI_HUDCombat.Instance.PlayButton.SetActive(true);
            yield return null;
        }
        else if (r_mode == "zombie")
        {
            for (int i = 0; i < 100000; i++)
            {
                if (PlayerController_Z.Instance.Step_InRoom == 3)
                {
                    UI_HUDCombat.Instance.PlayButton.SetActive(false);
                    break;
                }
                if (r_oncombat == false)
                {
                    UI_HUDCombat.Instance.PlayButton.SetActive(true);
                }
                yield return new WaitForSeconds(1);
            }
        }
        else if(r_mode == "zombieio")
        {
            UI_HUDCombat.Instance.PlayButton.SetActive(true);
            yield return null;
        }
    }

    public void ConfirmTeam()
    {
        PhotonPlayer[] players = PhotonNetwork.playerList;
        int blue = 0;
        int red = 0;
        // Counts the current blue and red members, which includes the local player if it already
        // has a team.
        foreach (PhotonPlayer player in players)
        {
            if(player.GetTeam() == PunTeams.Team.blue)
            {
                blue++;
            }

            if (player.GetTeam() == PunTeams.Team.red)
            {
                red++;
            }
        }

        if (r_mode == "defence")
        {
            PlayerController_Z.Instance.PlayerTag = "Team A";
            Set_Team_A();
        }
        else if(r_mode == "teambattle")
        {
            // In teambattle the player joins the smaller side: blue 3 against red 2 gives Team B.
            // On a tie, a red player becomes Team B, and any other team, including none, becomes
            // Team A. Set_Team_A always means blue and Set_Team_B red.
            if(blue > red)
            {
            PlayerController_Z.Instance.PlayerTag = "Team B";
                Set_Team_B();
            }
            else if (blue < red)
            {
                PlayerController_Z.Instance.PlayerTag = "Team A";
                Set_Team_A();
            }
            else {
                if (PhotonNetwork.player.GetTeam() == PunTeams.Team.red)
                {
                    Set_Team_B();
                }
                else
                {
                    Set_Team_A();
                }
            }  

        }
        else if (r_mode == "zombie")
        {
            PlayerController_Z.Instance.PlayerTag = "Team A";
            Set_Team_A();
        }
        else if (r_mode == "zombieio")
        {
            PlayerController_Z.Instance.PlayerTag = "None";
            Set_Team_None();
        }
        // Raises r_peoplecount by one with the cached value as the expected value; if another
        // client raised it first, the server rejects this write and the count is not raised for
        // this player.
        int peopleCount = (int)PhotonNetwork.room.CustomProperties["r_peoplecount"];
        Set_RoomValue_int("r_peoplecount", peopleCount, peopleCount + 1);
        // Copies the final tag to UserSingleton and to the player's GameObject; Unity requires
        // each tag used here to be defined in the project's tag list.
        UserSingleton.Instance.PlayerTag = PlayerController_Z.Instance.PlayerTag;
        PlayerController_Z.Instance.gameObject.tag = PlayerController_Z.Instance.PlayerTag;

    }

    /// <summary>
    /// Puts the player on blue: both colliders move to layer 12, and layerMask clears the
    /// recognition and melee layers and layer 12 itself. Shift binds tighter than |, so the mask is
    /// the complement of those three bits, which means this team's colliders fall outside it.
    /// </summary>
    public void Set_Team_A()
    {

        PlayerController_Z.Instance.PlayerTag = "Team A";
        PhotonNetwork.player.SetTeam(PunTeams.Team.blue);
        PlayerController_Z.Instance.HeadCollider.layer = 12;
        PlayerController_Z.Instance.BodyCollider.layer = 12;
        PlayerController_Z.Instance.layerMask = ~(1 << LayerMask.NameToLayer("RecongnintionCollider") | 1 << LayerMask.NameToLayer("MeleeAttackCollider")
                | 1<< 12);
    }
    /// <summary>
    /// The red counterpart of Set_Team_A, using layer 13 both for the colliders and for the bit
    /// cleared from layerMask.
    /// </summary>
    public void Set_Team_B()
    {

        PlayerController_Z.Instance.PlayerTag = "Team B";
        PhotonNetwork.player.SetTeam(PunTeams.Team.red);
        PlayerController_Z.Instance.HeadCollider.layer = 13;
        PlayerController_Z.Instance.BodyCollider.layer = 13;
        PlayerController_Z.Instance.layerMask = ~(1 << LayerMask.NameToLayer("RecongnintionCollider") | 1 << LayerMask.NameToLayer("MeleeAttackCollider")
                | 1 << 13);
    }

    /// <summary>
    /// Used in zombieio: team none and layer 14 on both colliders. layerMask is not changed, so it
    /// keeps whatever an earlier Set_Team_ call gave it.
    /// </summary>
    public void Set_Team_None()
    {

        PlayerController_Z.Instance.PlayerTag = "None";
        PhotonNetwork.player.SetTeam(PunTeams.Team.none);
        PlayerController_Z.Instance.HeadCollider.layer = 14;
        PlayerController_Z.Instance.BodyCollider.layer = 14;
    }

    /// <summary>
    /// Writes the default only when the key is missing; otherwise it writes the current value back
    /// unchanged. Neither path passes expected values, so the write is unconditional.
    /// </summary>
    public void Ini_RoomValue_Bool(string Name, bool value)
    {
        if (PhotonNetwork.room.CustomProperties[Name] == null)
        {
            propsToSet.Add(Name, value);
            PhotonNetwork.room.SetCustomProperties(propsToSet);
        }
        else
        {
            bool NameValue = (bool)PhotonNetwork.room.CustomProperties[Name];
            propsToSet.Add(Name, NameValue);
            PhotonNetwork.room.SetCustomProperties(propsToSet);
        }
    }

    /// <summary>
    /// Takes the old value from the local cache and sends nothing if the new one is equal.
    /// Otherwise it sends a check-and-set, which the server applies only if the room still holds
    /// oldValue. The key must already exist, since unboxing a missing value throws.
    /// </summary>
    public void Set_RoomValue_Bool(string Name, bool newValue)
    {
        bool oldValue = (bool)PhotonNetwork.room.CustomProperties[Name];

        if (newValue == oldValue)
        {
            return;
        }

        var setValue = new ExitGames.Client.Photon.Hashtable();
        var expectedValue = new ExitGames.Client.Photon.Hashtable();

        setValue.Add(Name, newValue);
        expectedValue.Add(Name, oldValue);

        PhotonNetwork.room.SetCustomProperties(setValue, expectedValue);
    }

    public void Ini_RoomValue_Double(string Name, double value)
    {
        if (PhotonNetwork.room.CustomProperties[Name] == null)
        {
            propsToSet.Add(Name, value);
            PhotonNetwork.room.SetCustomProperties(propsToSet);
        }
        else
        {
            double NameValue = (double)PhotonNetwork.room.CustomProperties[Name];
            propsToSet.Add(Name, NameValue);
            PhotonNetwork.room.SetCustomProperties(propsToSet);
        }
    }

    /// <summary>
    /// The double version of the same check-and-set; equality is exact, so any difference, however
    /// small, is sent.
    /// </summary>
    public void Set_RoomValue_Double(string Name, double newValue)
    {
        double oldValue = (double)PhotonNetwork.room.CustomProperties[Name];

        if (newValue == oldValue)
        {
            return;
        }

        var setValue = new ExitGames.Client.Photon.Hashtable();
        var expectedValue = new ExitGames.Client.Photon.Hashtable();

        setValue.Add(Name, newValue);
        expectedValue.Add(Name, oldValue);

        PhotonNetwork.room.SetCustomProperties(setValue, expectedValue);
    }

    /// <summary>
    /// The int version of the same default-or-write-back pattern, through the shared propsToSet.
    /// </summary>
    public void Ini_RoomValue_Int(string Name, int value)
    {
        if (PhotonNetwork.room.CustomProperties[Name] == null)
        {
            propsToSet.Add(Name, value);
            PhotonNetwork.room.SetCustomProperties(propsToSet);
        }
        else
        {
            int NameValue = (int)PhotonNetwork.room.CustomProperties[Name];
            propsToSet.Add(Name, NameValue);
            PhotonNetwork.room.SetCustomProperties(propsToSet);
        }
    }
    /// <summary>
    /// Adds one by check-and-set: with a value of 4 it asks for 5 and expects 4, and if another
    /// client has already made it 5 the server refuses, so the increment is lost rather than
    /// applied twice.
    /// </summary>
    public void Set_RoomValue_PlusOne(string Name)
    {

        int oldValue = (int)PhotonNetwork.room.CustomProperties[Name];
        int newValue= oldValue + 1;
        if (newValue == oldValue)
        {
            return;
        }

        var setValue = new ExitGames.Client.Photon.Hashtable();
        var expectedValue = new ExitGames.Client.Photon.Hashtable();

        setValue.Add(Name, newValue);
        expectedValue.Add(Name, oldValue);

        PhotonNetwork.room.SetCustomProperties(setValue, expectedValue);
    }

    /// <summary>
    /// The caller supplies the expected current value; nothing is read from the cache, and equal
    /// values send nothing. ConfirmTeam passes the count and the count plus one.
    /// </summary>
    public void Set_RoomValue_int(string Name, int value, int newValue)
    {
        if (newValue == value)
        {
            return;
        }

        var setValue = new ExitGames.Client.Photon.Hashtable();
        var expectedValue = new ExitGames.Client.Photon.Hashtable();

        setValue.Add(Name, newValue);
        expectedValue.Add(Name, value);

        PhotonNetwork.room.SetCustomProperties(setValue, expectedValue);
    }

    public void Ini_RoomValue_String(string Name, string value)
    {
        if (PhotonNetwork.room.CustomProperties[Name] == null)
        {
            propsToSet.Add(Name, value);
            PhotonNetwork.room.SetCustomProperties(propsToSet);
        }
        else
        {
            string NameValue = (string)PhotonNetwork.room.CustomProperties[Name];
            propsToSet.Add(Name, NameValue);
            PhotonNetwork.room.SetCustomProperties(propsToSet);
        }
    }

    public void Set_RoomValue_String(string Name, string newValue)
    {
        string oldValue = (string)PhotonNetwork.room.CustomProperties[Name];

        if (newValue == oldValue)
        {
            return;
        }

        var setValue = new ExitGames.Client.Photon.Hashtable();
        var expectedValue = new ExitGames.Client.Photon.Hashtable();

        setValue.Add(Name, newValue);
        expectedValue.Add(Name, oldValue);

        PhotonNetwork.room.SetCustomProperties(setValue, expectedValue);
    }



    /// <summary>
    /// Unlike the int version, an existing key is overwritten with the given value through
    /// Set_PlayerValue_Bool, so the default here acts as a reset.
    /// </summary>
    public void Ini_PlayerValue_Bool(string Name, bool value)
    {
        if (PhotonNetwork.player.CustomProperties[Name] == null)
        {
            someCustomPropertiesToSet.Add(Name, value);
            PhotonNetwork.player.SetCustomProperties(someCustomPropertiesToSet);
        }
        else
        {
            bool NameValue = (bool)PhotonNetwork.player.CustomProperties[Name];
            Set_PlayerValue_Bool(Name, value);
        }
    }

    /// <summary>
    /// Same check-and-set rules as Set_RoomValue_Bool, applied to the local player's properties.
    /// </summary>
    public void Set_PlayerValue_Bool(string Name, bool newValue)
    {
        bool oldValue = (bool)PhotonNetwork.player.CustomProperties[Name];

        if (newValue == oldValue)
        {
            return;
        }

        var setValue = new ExitGames.Client.Photon.Hashtable();
        var expectedValue = new ExitGames.Client.Photon.Hashtable();

        setValue.Add(Name, newValue);
        expectedValue.Add(Name, oldValue);

        PhotonNetwork.player.SetCustomProperties(setValue, expectedValue);
    }

    /// <summary>
    /// The same pattern as Ini_RoomValue_Int, applied to the local player through the shared
    /// someCustomPropertiesToSet.
    /// </summary>
    public void Ini_PlayerValue_Int(string Name, int value)
    {
        if (PhotonNetwork.player.CustomProperties[Name] == null)
        {
            someCustomPropertiesToSet.Add(Name, value);
            PhotonNetwork.player.SetCustomProperties(someCustomPropertiesToSet);
        }
        else
        {
            int NameValue = (int)PhotonNetwork.player.CustomProperties[Name];
            someCustomPropertiesToSet.Add(Name, NameValue);
            PhotonNetwork.player.SetCustomProperties(someCustomPropertiesToSet);
        }
    }

    /// <summary>
    /// A check-and-set increment on the local player: a value of 2 asks for 3 and expects 2.
    /// </summary>
    public void Set_PlayerValue_PlusOne(string Name)
    {
        int oldValue = (int)PhotonNetwork.player.CustomProperties[Name];
        int newValue = oldValue + 1;
        if (newValue == oldValue)
        {
            return;
        }

        var setValue = new ExitGames.Client.Photon.Hashtable();
        var expectedValue = new ExitGames.Client.Photon.Hashtable();

        setValue.Add(Name, newValue);
        expectedValue.Add(Name, oldValue);

        PhotonNetwork.player.SetCustomProperties(setValue, expectedValue);
    }

    /// <summary>
    /// PlayerProperty_ini calls this with the current value and 0 to reset a counter; a counter
    /// already at 0 sends nothing.
    /// </summary>
    public void Set_PlayerValue_Int(string Name, int value, int newValue)
    {
        if (newValue == value)
        {
            return;
        }

        var setValue = new ExitGames.Client.Photon.Hashtable();
        var expectedValue = new ExitGames.Client.Photon.Hashtable();

        setValue.Add(Name, newValue);
        expectedValue.Add(Name, value);

        PhotonNetwork.player.SetCustomProperties(setValue, expectedValue);
    }


    /// <summary>
    /// Same reads and type rules as RoomProperty_ini, without the map and master setup; runs on
    /// each room property change once the handler's gates pass.
    /// </summary>
    void Sync_Room_Property()
    {
        r_mode = (string)PhotonNetwork.room.CustomProperties["r_mode"];
        r_oncombat = (bool)PhotonNetwork.room.CustomProperties["r_oncombat"];
        r_gameend = (bool)PhotonNetwork.room.CustomProperties["r_gameend"];
        r_initime = (double)PhotonNetwork.room.CustomProperties["r_initime"];
        r_blueteamkill = (int)PhotonNetwork.room.CustomProperties["r_blueteamkill"];
        r_redteamkill = (int)PhotonNetwork.room.CustomProperties["r_redteamkill"];
        r_peoplecount = (int)PhotonNetwork.room.CustomProperties["r_peoplecount"];
        r_zombiecount = (int)PhotonNetwork.room.CustomProperties["r_zombiecount"];
    }

    void Sync_Player_Property()
    {
        // Copies the local player's Photon score into AssistCount.
        PlayerController_Z.Instance.AssistCount = PhotonNetwork.player.GetScore();
    }


    public void SetTeamScore()
    {
        // Before step 3 the in-view labels show the raw blue and red kills. At step 3 the HUD
        // shows the local team's kills under Ateam: a blue player gets A = blue and B = red, and a
        // red player gets B = blue, then A = red. A player with no team has Bteam written twice
        // and ends up showing red kills.
        if (r_mode == "teambattle")
        {

            if (PlayerController_Z.Instance.Step_InPlayer < 3)
            {
                UI_HUDCombat.Instance.BlueTeamKill_InView.text = string.Format("{0}", r_blueteamkill);
                UI_HUDCombat.Instance.RedTeamKill_InView.text = string.Format("{0}", r_redteamkill);
            }

            if (PlayerController_Z.Instance.Step_InPlayer == 3)
            {
                if (PhotonNetwork.player.GetTeam() == PunTeams.Team.blue)
                {
                    UI_HUDCombat.Instance.Score_Ateam_int = (int)PhotonNetwork.room.CustomProperties["r_blueteamkill"];
                    UI_HUDCombat.Instance.Score_Ateam.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Ateam_int);
                    UI_HUDCombat.Instance.Score_Ateam_InHUD.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Ateam_int);

                }
                else
                {
                    UI_HUDCombat.Instance.Score_Bteam_int = (int)PhotonNetwork.room.CustomProperties["r_blueteamkill"];
                    UI_HUDCombat.Instance.Score_Bteam.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Bteam_int);
                    UI_HUDCombat.Instance.Score_Bteam_InHUD.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Bteam_int);
                }

                if (PhotonNetwork.player.GetTeam() == PunTeams.Team.red)
                {
                    UI_HUDCombat.Instance.Score_Ateam_int = (int)PhotonNetwork.room.CustomProperties["r_redteamkill"];
                    UI_HUDCombat.Instance.Score_Ateam.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Ateam_int);
                    UI_HUDCombat.Instance.Score_Ateam_InHUD.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Ateam_int);
                }
                else
                {
                    UI_HUDCombat.Instance.Score_Bteam_int = (int)PhotonNetwork.room.CustomProperties["r_redteamkill"];
                    UI_HUDCombat.Instance.Score_Bteam.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Bteam_int);
                    UI_HUDCombat.Instance.Score_Bteam_InHUD.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Bteam_int);
                }
            }

        }
        else if (Room_Property.Instance.r_mode == "zombie")
        {
            UI_HUDCombat.Instance.Score_Alive_int =  HumanInCombat;
            UI_HUDCombat.Instance.Score_Alive_InHUD.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Alive_int);
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Runs every frame on each client against its own copies of the values; defence and zombieio
    /// rounds never end through this method.
    /// </summary>
    void  Check_GameEnd()
    {
        if (GameEnd_Did)
        {
            return;
        }


        if (r_mode == "teambattle")
        {
            // Blue is checked first, so if both teams reach TeamBattleWinCount in the same update,
            // blue wins.
            if (Instance.r_blueteamkill >= GamebalanceManager.Instance.TeamBattleWinCount)
            {
                StartCoroutine(GameEnd("BlueTeamWin"));
            }
            else if (Instance.r_redteamkill >= GamebalanceManager.Instance.TeamBattleWinCount)
            {
                StartCoroutine(GameEnd("RedTeamWin"));
            }
        }
        else if (r_mode == "zombie")
        {
            if (GamePlayTime < 5)
            {
                return;
            }
            else
            {
                // Humans win once GamePlayTime passes GamePlayTime_Set or no zombies remain;
                // zombies win only when zombies remain and no humans do. A frame with both counts
                // at 0 therefore counts as a human win.
                if (GamePlayTime_Set < GamePlayTime || ZombieInCombat <= 0)
                {
                    StartCoroutine(GameEnd("Human Win"));
                }
                else if (HumanInCombat <= 0)
                {
                    StartCoroutine(GameEnd("Zombie Win"));
                }
            }
        }


    }

    public IEnumerator GameEnd(string value)
    {

        // The flag is set before any wait, so the per-frame check cannot start a second run while
        // this coroutine is waiting.
        GameEnd_Did = true;
        string rewardcoin;
        // The reward label uses the Korean text when the system language is Korean and the English
        // text otherwise.
        if (Language.Instance.SysLanguage == "Korean")
        {
            rewardcoin = "획득 골드 : ";
        }
        else
        {
            rewardcoin = "GET GOLD : ";
        }



        // Below step 3 the player sees only a game-over message and moves to a fast-join room
        // after AfterGameEndTime, then carries on through the shared waits below.
        if (PlayerController_Z.Instance.Step_InRoom < 3)
        {
            Massage.Instance.Do_CenterMassage_Up("M_GameOver", Color.red);
            yield return new WaitForSeconds(AfterGameEndTime);
            UI_HUDCombat.Instance.Join_Fast_Room();
        }
        else if (r_mode == "teambattle")
        {
            UI_HUDCombat.Instance.GameOver_Gold.SetActive(true);
            // Team A is blue, so a blue win gives Team A the win reward and any other result the
            // loss reward; Team B does the same for red. A player on neither team gets only the
            // game-over message and no coins.
            if (PlayerController_Z.Instance.PlayerTag == "Team A")
            {
                if (value == "BlueTeamWin")
                {
                    Massage.Instance.Do_CenterMassage_Up("M_VICTORY", new Color32(251, 191, 55, 255));
                    UI_HUDCombat.Instance.Reward_GameOver_T.text = rewardcoin + string.Format("{0}", GamebalanceManager.Instance.Reward_TeamBattle_Win);
                    Rewards.Instance.Give_GameCoin(GamebalanceManager.Instance.Reward_TeamBattle_Win);
                }
                else
                {
                    Massage.Instance.Do_CenterMassage_Up("M_DEFEAT", new Color32(251, 191, 55, 255));
                    UI_HUDCombat.Instance.Reward_GameOver_T.text = rewardcoin + string.Format("{0}", GamebalanceManager.Instance.Reward_Teambattle_Lost);
                    UI_HUDCombat.Instance.Reward_GameOver_T.text = rewardcoin + string.Format("{0}", GamebalanceManager.Instance.Reward_Teambattle_Lost);
                    Rewards.Instance.Give_GameCoin(GamebalanceManager.Instance.Reward_Teambattle_Lost);
                }
            }
            else if (PlayerController_Z.Instance.PlayerTag == "Team B")
            {
                if (value == "RedTeamWin")
                {
                    Massage.Instance.Do_CenterMassage_Up("M_VICTORY", new Color32(251, 191, 55, 255));
                    UI_HUDCombat.Instance.Reward_GameOver_T.text = rewardcoin + string.Format("{0}", GamebalanceManager.Instance.Reward_TeamBattle_Win);

                    Rewards.Instance.Give_GameCoin(GamebalanceManager.Instance.Reward_TeamBattle_Win);
                }
                else
                {
                    Massage.Instance.Do_CenterMassage_Up("M_DEFEAT", new Color32(251, 191, 55, 255));
                    UI_HUDCombat.Instance.Reward_GameOver_T.text = rewardcoin + string.Format("{0}", GamebalanceManager.Instance.Reward_Teambattle_Lost);
                    Rewards.Instance.Give_GameCoin(GamebalanceManager.Instance.Reward_Teambattle_Lost);
                }
            }
            else
            {
                Massage.Instance.Do_CenterMassage_Up("M_GameOver", new Color32(251, 191, 55, 255));
            }
        }
        else if (r_mode == "zombie")
        {
            UI_HUDCombat.Instance.TimeToEnd.gameObject.SetActive(false);
            UI_HUDCombat.Instance.GameOver_Gold.SetActive(true);
            // Team A wins on "Human Win" and Team B on "Zombie Win"; each side gets the matching
            // message, the sprite loaded from Resources and the reward. A player on neither team
            // gets only the game-over text.
            if (PlayerController_Z.Instance.PlayerTag == "Team A")
            {
                if (value == "Human Win")
                {
                    Massage.Instance.Do_CenterMassage_Up("M_HumanWin", new Color32(251, 191, 55, 255));
                    UI_HUDCombat.Instance.Top_GameOver_T.GetComponent<I2.Loc.Localize>().SetTerm("M_HumanWin");
                    UI_HUDCombat.Instance.GameOver_Sprite.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprite/HumanWin");
                    UI_HUDCombat.Instance.Bottom_GameOver_T.text = rewardcoin + string.Format("{0}",GamebalanceManager.Instance.Reward_Zombie_Win);
                    Rewards.Instance.Give_GameCoin(GamebalanceManager.Instance.Reward_Zombie_Win);
                }
                else
                {
                    Massage.Instance.Do_CenterMassage_Up("M_ZombieWin", new Color32(251, 191, 55, 255));
                    UI_HUDCombat.Instance.Top_GameOver_T.GetComponent<I2.Loc.Localize>().SetTerm("M_ZombieWin");
                    UI_HUDCombat.Instance.GameOver_Sprite.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprite/ZombieWin");
                    UI_HUDCombat.Instance.Bottom_GameOver_T.text = rewardcoin + string.Format("{0}", GamebalanceManager.Instance.Reward_Zombie_Lost);
                    Rewards.Instance.Give_GameCoin(GamebalanceManager.Instance.Reward_Zombie_Lost);
                }
            }
            else if (PlayerController_Z.Instance.PlayerTag == "Team B")
            {
                if (value == "Zombie Win")
                {
                    Massage.Instance.Do_CenterMassage_Up("M_ZombieWin", new Color32(251, 191, 55, 255));
                    UI_HUDCombat.Instance.Top_GameOver_T.GetComponent<I2.Loc.Localize>().SetTerm("M_ZombieWin");
                    UI_HUDCombat.Instance.GameOver_Sprite.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprite/ZombieWin");
                    UI_HUDCombat.Instance.Bottom_GameOver_T.text = rewardcoin + string.Format("{0}", GamebalanceManager.Instance.Reward_Zombie_Win);
                    Rewards.Instance.Give_GameCoin(GamebalanceManager.Instance.Reward_Zombie_Win);
                }
                else
                {
                    Massage.Instance.Do_CenterMassage_Up("M_HumanWin", new Color32(251, 191, 55, 255));
                    UI_HUDCombat.Instance.Top_GameOver_T.GetComponent<I2.Loc.Localize>().SetTerm("M_HumanWin");
                    UI_HUDCombat.Instance.GameOver_Sprite.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprite/HumanWin");
                    UI_HUDCombat.Instance.Bottom_GameOver_T.text = rewardcoin + string.Format("{0}", GamebalanceManager.Instance.Reward_Zombie_Lost);
                    Rewards.Instance.Give_GameCoin(GamebalanceManager.Instance.Reward_Zombie_Lost);
                }
            }
            else
            {
                Massage.Instance.Do_CenterMassage_Up("M_GameOver", new Color32(251, 191, 55, 255));
            }
        }
        // With AfterGameEndTime at 6, the ad is requested 3 seconds after the result, and the
        // mode's end popup opens 3 seconds after that.
        yield return new WaitForSeconds(AfterGameEndTime / 2);
        Admop_Ads.Instance.ShowInterstitialAd();
        yield return new WaitForSeconds(AfterGameEndTime/2);
        if (r_mode == "teambattle")
        {
            UI_HUDCombat.Instance.Confirm_GameEnd.SetActive(true);
            UI_HUDCombat.Instance.ChangeWeapon.SetActive(false);
            UI_OutGame.Instance.BackGroundButton_Popup.SetActive(true);
            UI_HUDCombat.Instance.Open_PopUp_Score();
        }
        else if (r_mode == "zombie")
        {
            Admop_Ads.Instance.ShowInterstitialAd();
            UI_HUDCombat.Instance.Open_GameEnd_PopUp(false);
            UI_OutGame.Instance.BackGroundButton_Popup.SetActive(true);
            if (value == string.Empty)
            {
                UI_HUDCombat.Instance.Top_GameOver_T.GetComponent<I2.Loc.Localize>().SetTerm(value);
            }

        }


        // Closing the room stops new joins, and hiding it removes it from the lobby list. The two
        // flags are then written by check-and-set, so when several clients run this, only writes
        // that still see the old value are sent.
        PhotonNetwork.room.IsOpen = false;
        PhotonNetwork.room.IsVisible = false;
        Set_RoomValue_Bool("r_gameend", true);
        Set_RoomValue_Bool("r_oncombat", false);
    }


    /// <summary>
    /// Runs only on the master, before combat and before the end. Defence starts with one counted
    /// player; other modes need two. The first qualifying call fixes the start time, and GameStart
    /// goes to every client once Check_Time has brought StartLeaveTime below 0. Until r_oncombat
    /// returns from the server, the RPC may go out on several frames, and GameStart_B absorbs the
    /// extra calls.
    /// </summary>
    public void CheckCombatStart()
    {
        if (!isMaster)
        {
            return;
        }

        if (r_oncombat == true)
        {
            return;
        }
        if (GameEnd_Did == true)
        {
            return;
        }
        if (r_mode == "defence")
        {
            if (CombatPlayerCount >= 1)
            { 
                IniTime_ini();
                if (StartLeaveTime < 0)
                {
                    PV.RPC("GameStart", PhotonTargets.All);
                }
        }
    }
        else {
            if (CombatPlayerCount >= 2)
            {
                IniTime_ini();
                if (StartLeaveTime < 0)
                {
                 PV.RPC("GameStart", PhotonTargets.All);
                }
            }
        }
    }


    /// <summary>
    /// Runs on every client through the RPC, once per client. Only the master marks the room as in
    /// combat. In zombie mode only the master calls TurnPlayerZombieTeam, while in zombieio each
    /// client turns its own player with TurnZombie.
    /// </summary>
    [PunRPC]
    public void GameStart()
    {

        if (GameStart_B) {
            return;
        }
        GameStart_B = true;

        Player_Property.Instance.MyCharacterBoundColorStep++;
        UI_HUDCombat.Instance.GameStart_text();
        if (isMaster && r_oncombat == false)
        {
            Set_RoomValue_Bool("r_oncombat", true);
        }
        if ((string)PhotonNetwork.room.CustomProperties["r_mode"] == "zombie")
        {
            if (isMaster)
            {
                PlayerController_Z.Instance.TurnPlayerZombieTeam();
            }
        }
        else if ((string)PhotonNetwork.room.CustomProperties["r_mode"] == "zombieio")
        {
            PlayerController_Z.Instance.TurnZombie();
        }
    }

    /// <summary>
    /// Runs once. On the master, r_initime 1000.0 in teambattle gives StartCombatTime 1010.0, and
    /// GameEndTime is 1010.0 plus GamePlayTime_Set; zombie mode adds GameEndTime_Zombie instead. On
    /// a non-master only GameEndTime is set, from whatever StartCombatTime already holds.
    /// </summary>
    public void IniTime_ini()
    {
        if (didIniTime)
        {
            return;
        }
        didIniTime = true;
        if (isMaster)
        {
        
            r_initime = PhotonNetwork.time;
            Set_RoomValue_Double("r_initime", r_initime);
            if (r_mode == "defence") {
                WaitingTimeToStart = 30;
            }
            else
            {
                WaitingTimeToStart = 10;
            }
            
            StartCombatTime = r_initime + WaitingTimeToStart;
        }

        if (r_mode == "zombie")
        {
            GameEndTime = StartCombatTime + GamebalanceManager.Instance.GameEndTime_Zombie;
        }
        else
        {
            GameEndTime = StartCombatTime + GamePlayTime_Set;
        }
    }

    public void IniTime_Other()
    {
        // Sets up the non-master countdown once, after r_initime has reached the local copy. For
        // example, with r_initime 1000 and a shared clock of 1003 in zombie mode, 1010 − 1003
        // leaves 7 s, which Check_Time then lowers each frame.
        if (!isMaster && OnTimer_RestClient == false && r_initime != 0)
        {
            r_initime = (double)PhotonNetwork.room.CustomProperties["r_initime"];
            if (r_mode == "defence")
            {
                WaitingTimeToStart = 30;
            }
            else
            {
                WaitingTimeToStart = 10;
            }
            
            StartCombatTime = r_initime + WaitingTimeToStart;

            StartLeaveTime = StartCombatTime - PhotonNetwork.time;
            OnTimer_RestClient = true;
        }
    }

    public void Check_Time()
    {
        // Non-masters lower StartLeaveTime before any gate. The rest runs only on the master while
        // the streamed OnTimer is true. It lowers the countdown until GameStart_B is set, and adds
        // to GamePlayTime only while r_oncombat is true and r_gameend is false; that value reaches
        // other clients through the stream.
        if (OnTimer_RestClient == true)
        {
            StartLeaveTime -= Time.deltaTime;
        }

        if (OnTimer == false)
        {
            return;
        }


        if (!isMaster)
        {
            return;
        }
        if(GameStart_B == false)
        {
            StartLeaveTime -= Time.deltaTime;
        }
        // 여기서부터는 호트들에게만

        // 인게임시작되면    


        if (r_oncombat && !r_gameend)
        {
            GamePlayTime += Time.deltaTime;
        }


    }

    /// <summary>
    /// Called when the master changes, so the new master takes over counting, timing and the start
    /// decision.
    /// </summary>
    public void CheckMaster()
    {
        if (PhotonNetwork.isMasterClient)
        {
            isMaster = true;
        }
        else
        {
            isMaster = false;
        }
    }

    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        // In zombieio the master sends the current stage object state only to the joining player;
        // the argument order must match the parameters of the receiving RPC.
        if (PhotonNetwork.isMasterClient && Room_Property.Instance.r_mode == "zombieio")
        {
            StageObjectManager.Instance.PV.RPC("Send_StageObject", player, StageObjectManager.Instance.StageObject_Vector3, StageObjectManager.Instance.StageObject_B,
                StageObjectManager.Instance.ResponLeaveTime_Set, StageObjectManager.Instance.ResponLeaveTime
                , StageObjectManager.Instance.Type, StageObjectManager.Instance.RewardValue);
        }
    }

    void OnPhotonCustomRoomPropertiesChanged()
    {
        // Ignored until PlayerZ_On is true and Step_InRoom is at least 1. After that, each room
        // property change refreshes the r_ fields, the assist count and the score labels, and
        // raises MyCharacterBoundColorStep by one.
        if (PlayerZ_On == false)
        {
            return;
        }
        if (PlayerController_Z.Instance.Step_InRoom < 1)
        {
            return;
        }
        Sync_Room_Property();
        Sync_Player_Property();
        SetTeamScore();
        Player_Property.Instance.MyCharacterBoundColorStep++;
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // A departure rebuilds the user list; in zombieio this starts another once-a-second loop.
        UserList_ini();
    }

    void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        CheckMaster();
    }


    void OnPhotonSerializeView(PhotonStream Stream, PhotonMessageInfo Info)
    {
        // The writer sends four values, and readers take them back in the same order and with the
        // same types; a change on one side must be matched on the other, or the casts throw.
        if (Stream.isWriting)
        {
            Stream.SendNext(OnTimer);
            Stream.SendNext(GamePlayTime);
            Stream.SendNext(HumanInCombat);
            Stream.SendNext(ZombieInCombat);
        }
        else
        {
            OnTimer = (bool)Stream.ReceiveNext();
            GamePlayTime = (double)Stream.ReceiveNext();
            HumanInCombat = (int)Stream.ReceiveNext();
            ZombieInCombat = (int)Stream.ReceiveNext();
        }
    }
}
