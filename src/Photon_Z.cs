/*
 * Drives the Photon connection and matchmaking for a Unity scene. Awake connects, and the lobby
 * callback reads the RoomMakingType, GameMode and ManualRoomID keys from ES2 storage to decide
 * what to do: create or join a named room, join any random room, or join a random room filtered by
 * mode and player cap. Failed random or named joins fall through to CreateRoom, which picks a mode
 * when none is stored and builds the room's properties. Once a room is joined, MatchMaking_Ini
 * resets the stored choices to random matching and a networked character is spawned. A coroutine,
 * started once, polls the connection every second and shows the disconnect panel when it drops.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Stopwatch = System.Diagnostics.Stopwatch;
/// <summary>
/// 매치메이킹에 이용되는 포톤 네트워크 통신 핸들러
/// </summary>
/// <remarks>
/// 기본적으로 포톤 네트워크 서비스에 로그인과 매치메이킹을 다룹니다.
/// </remarks>
public class Photon_Z : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last component to run Awake is the one reachable here.
    /// </summary>
    public static Photon_Z Instance;

    /// <summary>
    /// 빌드한 버젼
    /// </summary>
    public string Version;
    public bool OnPhotonConnect = false;

    /// <summary>
    /// Disconnect panel, shown by Check_Network and Check_Network_Once in place of the intro
    /// object.
    /// </summary>
    public GameObject DisConnect_Ob;

    /// <summary>
    /// Becomes true on the first OnJoinedLobby and stays true; Update uses it to start the
    /// connection watchdog.
    /// </summary>
    public bool IniLobby = false;

    /// <summary>
    /// Guard so Update starts Check_Network only once, even though IniLobby stays true on every
    /// later frame.
    /// </summary>
    public bool Ini_Check_Impotant = false;

    /// <summary>
    /// While true, the watchdog does not show the disconnect panel even when Photon is
    /// disconnected.
    /// </summary>
    public bool ShowRewardAD_b = false;

    void Awake()
    {
        Instance = this;
        // Connects with the settings asset and the Version string. The lobby join below is issued
        // before the connection exists, and OnConnectedToMaster issues it again once the master
        // server answers.
        PhotonNetwork.ConnectUsingSettings(Version);
        PhotonNetwork.JoinLobby(TypedLobby.Default);
    }

    public void Start()
    {
        // The intro coroutine starts before any check, so it runs even when the network is
        // unreachable.
        StartCoroutine(UI_OutGame.Instance.Intro());
        // When the device reports no reachability, the disconnect panel is already shown and the
        // player-name check is skipped.
        if(!Check_Network_Once()) return;
        if(!UserSingleton.Instance.Check_PlayerName_Exist()) return;
    }

    void Update()
    {
        if (IniLobby && !Ini_Check_Impotant)
        {
            // Set before starting the coroutine so the next frame doesn't start a second watchdog.
            Ini_Check_Impotant = true;
            StartCoroutine(Check_Network());
        }
    }

    void OnConnectedToMaster()
    {
        UI_OutGame.Instance.ServerLog.text += "\nOnConnectedToMaster(40)";
        // Entering the lobby leads to OnJoinedLobby, where the matchmaking choice is made.
        PhotonNetwork.JoinLobby();
    }

    void OnJoinedLobby()
    {
        UI_OutGame.Instance.ServerLog.text += "\nOnJoinedLobby(46)";
	    if (!IniLobby) IniLobby = true;

        // RoomMakingType is persisted, so a choice made before a scene reload is acted on here.
        // Only the exact strings ManualCreate and ManualJoin leave random matching.
        if(ES2.Load<string>("RoomMakingType") == "ManualCreate")
        {
            UI_OutGame.Instance.ServerLog.text += "\nManualCreate : ManualRoomID " + ES2.Load<string>("ManualRoomID") + "(50)";
            // MatchMaking_Ini switches back to random matching once the room is joined or its
            // creation fails, so OnPhotonCreateRoomFailed still sees the manual create.
            CreateRoom(ES2.Load<string>("ManualRoomID"));        
        }
        else if(ES2.Load<string>("RoomMakingType") == "ManualJoin")
        {
            UI_OutGame.Instance.ServerLog.text += "\nManualJoin : ManualRoomID " + ES2.Load<string>("ManualRoomID") + "(55)";
            // MatchMaking_Ini switches back to random matching once a room is joined, so
            // OnPhotonJoinRoomFailed still sees the manual join.
            PhotonNetwork.JoinRoom(ES2.Load<string>("ManualRoomID"));
        }
        else
        {
            // On first run there is no GameMode key yet, so an empty one is stored and an
            // unfiltered random join is made. An empty value later means the same thing.
            if (!ES2.Exists("GameMode"))
            {
                UI_OutGame.Instance.ServerLog.text += "\nGameModeNotExist(62)";
                ES2.Save<string>(string.Empty, "GameMode");
                JoinRandomRoom_Z(); 
            }
            else
            {
                // When Lobby_Immediate is set, no join is attempted here; the room-finder window
                // is shown instead.
                if(Room_Property.Instance.Lobby_Immediate)
                {
                    UI_HUDCombat.Instance.EnterButton.SetActive(false);
                    UI_HUDCombat.Instance.FindRoomWindow.SetActive(true);
                }
                else
                {
                    Room_Property.Instance.propsToSet.Clear();
                    
                    // Each branch below compares against one stored mode string. A value matching
                    // none of them makes no join or create call, leaving the client in the lobby.
                    if(ES2.Load<string>("GameMode") == string.Empty)
                    {
                        UI_OutGame.Instance.ServerLog.text += "\nGameMode : empty(77)";
                        JoinRandomRoom_Z(); 
                    }
                    else if(ES2.Load<string>("GameMode") == "defence")
                    {
                        UI_OutGame.Instance.ServerLog.text += "\nGameMode : defence(84)";
                        JoinRoom_Z("defence",Room_Property.Instance.MaxPlayer_Defence);

                    }
                    else if(ES2.Load<string>("GameMode") == "teambattle")
                    {
                        UI_OutGame.Instance.ServerLog.text += "\nGameMode : teambattle(89)";
                        JoinRoom_Z("teambattle",Room_Property.Instance.MaxPlayer_TeamBattle);
                    }
                    else if(ES2.Load<string>("GameMode") == "zombie")
                    {
                        UI_OutGame.Instance.ServerLog.text += "\nGameMode : zombie(94)";
                        JoinRoom_Z("zombie",Room_Property.Instance.MaxPlayer_Zombie);
                    }
                    else if(ES2.Load<string>("GameMode") == "zombieio")
                    {
                        UI_OutGame.Instance.ServerLog.text += "\nGameMode : zombieio(99)";
                        JoinRoom_Z("zombieio",Room_Property.Instance.MaxPlayer_ZombieIO);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Joins any open room without property filters; if none exists, OnPhotonRandomJoinFailed
    /// creates one.
    /// </summary>
    void JoinRandomRoom_Z()
    {
        UI_OutGame.Instance.ServerLog.text += "\nJoinRandomRoom(112)";
        PhotonNetwork.JoinRandomRoom();
    }
    void JoinRoom_Z(string value,int maxplayer)
    {
        UI_OutGame.Instance.ServerLog.text += "\nJoinRoom_" + value + "_" + string.Format("{0}",maxplayer) + "(143)";
        // The mode is stored so that CreateRoom, reached through OnPhotonRandomJoinFailed, builds
        // a room of the same mode.
        ES2.Save<string>(value, "GameMode");

        ExitGames.Client.Photon.Hashtable customRoomProperties;
        // The filter also requires r_gameend to be false, so rooms flagged as ended are not
        // matched.
        customRoomProperties = new ExitGames.Client.Photon.Hashtable() {
            {"r_mode", value},
            {"r_gameend", false}                          
        };
        
        // Each mode filters on its own player cap, the maxplayer argument, as CreateRoom sets it.
        UI_OutGame.Instance.ServerLog.text += "\nJoinRoom_" + value + "_" + string.Format("{0}",maxplayer) + "(156)";        
        // Matches only rooms whose lobby-listed r_mode equals this mode and whose max players
        // equals maxplayer. If none matches, OnPhotonRandomJoinFailed creates a room.
        PhotonNetwork.JoinRandomRoom(customRoomProperties, (byte)maxplayer);    
    }

    /// <summary>
    /// Any failed random join, filtered or not, ends in creating a room with an empty name and the
    /// stored GameMode.
    /// </summary>
    void OnPhotonRandomJoinFailed()
    {
        UI_OutGame.Instance.ServerLog.text += "\n" + PhotonNetwork.connectionStateDetailed.ToString() + "(212)";

        UI_OutGame.Instance.ServerLog.text += "\nOnPhotonRandomJoinFailed(188)";    
        CreateRoom(string.Empty);
    }

    /// <summary>
    /// A failed named join shows the failure message only for a manual join, then creates a room
    /// rather than retrying.
    /// </summary>
    void OnPhotonJoinRoomFailed()
    {
        UI_OutGame.Instance.ServerLog.text += "\n" + PhotonNetwork.connectionStateDetailed.ToString() + "(21)";
        if(ES2.Load<string>("RoomMakingType") == "ManualJoin")
        {
            Massage.Instance.Do_CenterMassage_Up("M_JoinRoomFail",Color.white);
            UI_OutGame.Instance.ServerLog.text += "\nOnPhotonJoinRoomFailed_ManualJoin(196)";
        }
        else
        {
            UI_OutGame.Instance.ServerLog.text += "\nOnPhotonRandomJoinFailed_else(200)";   
        }
        
        CreateRoom(string.Empty);
    }

    /// <summary>
    /// value is only the room name passed to Photon; the room's mode comes from the stored
    /// GameMode, not from this argument.
    /// </summary>
    void CreateRoom(string value)
    {
        UI_OutGame.Instance.ServerLog.text += "\nCreateRoom_1_" + ES2.Load<string>("GameMode") + "_" + ES2.Load<int>("RoomTypeOrder") + value + "(208)";
        RoomOptions roomOptions = new RoomOptions();        //  방 설정할 방옵션 변수     
        // Only these keys are visible to lobby filters such as the one in JoinRoom_Z.
        // r_zombiecount is set on the room but is not listed, so it can't be filtered on.
        string[] roomPropsInLobby = { "r_mode", "r_gameend", "r_initime", "r_blueteamkill", "r_redteamkill", "r_peoplecount", "r_oncombat" };
        roomOptions.CustomRoomPropertiesForLobby = roomPropsInLobby;  

        // With no stored mode, one is chosen here. When rooms already exist, RoomTypeOrder cycles
        // through teambattle, defence, zombie and zombieio: a stored 2 gives zombie and saves 3,
        // and the next call gives zombieio and saves 0. With no rooms, teambattle is used and the
        // counter is left as is.
        if(ES2.Load<string>("GameMode") == string.Empty)
        {
            if(PhotonNetwork.countOfRooms > 0)      //  서버에 방이 있으면 방을 만들 방식을 바꿔서 방을 만든다
            {
                int roomTypeOrder = ES2.Load<int>("RoomTypeOrder");
                string gameMode;

                if(roomTypeOrder == 0)
                {
                    roomTypeOrder = roomTypeOrder + 1;
                    ES2.Save<int>(roomTypeOrder,"RoomTypeOrder");
                    gameMode = "teambattle";
                }
                else if(roomTypeOrder == 1)
                {
                    roomTypeOrder = roomTypeOrder + 1;
                    ES2.Save<int>(roomTypeOrder,"RoomTypeOrder");
                    gameMode = "defence";
                }
                else if(roomTypeOrder == 2)
                {
                    roomTypeOrder = roomTypeOrder + 1;
                    ES2.Save<int>(roomTypeOrder,"RoomTypeOrder");
                    gameMode = "zombie";
                }
                else
                {
                    // Any value other than 0, 1 or 2, including out-of-range ones, picks zombieio
                    // and resets the counter to 0.
                    ES2.Save<int>(0,"RoomTypeOrder");
                    gameMode = "zombieio";
                }

                // The branches below read the mode back from storage, so it is saved first.
                ES2.Save<string>(gameMode,"GameMode");
            }
            else        //  서버에 방이 없으면 default로 생성
            {
                ES2.Save<string>("teambattle","GameMode");
            }
        }
       
        // Every mode starts with the same zeroed counters and false flags; only r_mode and
        // MaxPlayers differ between branches.
        if(ES2.Load<string>("GameMode") == "defence")
	    {
            roomOptions.MaxPlayers = (byte)Room_Property.Instance.MaxPlayer_Defence;
            ExitGames.Client.Photon.Hashtable customRoomProperties;
		    customRoomProperties = new ExitGames.Client.Photon.Hashtable() {
                {"r_mode", "defence"},
                {"r_gameend", false},
                {"r_initime", 0d},
                {"r_blueteamkill", 0},
                {"r_redteamkill", 0},
                {"r_peoplecount", 0},
                {"r_zombiecount", 0},                
                {"r_oncombat", false}                                            
            };
            roomOptions.CustomRoomProperties = customRoomProperties;  
	    }
        
        else if(ES2.Load<string>("GameMode") == "zombie")
	    {
            roomOptions.MaxPlayers = (byte)Room_Property.Instance.MaxPlayer_Zombie;
            ExitGames.Client.Photon.Hashtable customRoomProperties;
		    customRoomProperties = new ExitGames.Client.Photon.Hashtable() {
                {"r_mode", "zombie"},
                {"r_gameend", false},
                {"r_initime", 0d},
                {"r_blueteamkill", 0},
                {"r_redteamkill", 0},
                {"r_peoplecount", 0},
                {"r_zombiecount", 0},                
                {"r_oncombat", false}                                            
            };
            roomOptions.CustomRoomProperties = customRoomProperties;  
	    }

        else if(ES2.Load<string>("GameMode") == "zombieio")
	    {
            roomOptions.MaxPlayers = (byte)Room_Property.Instance.MaxPlayer_ZombieIO;
            ExitGames.Client.Photon.Hashtable customRoomProperties;
		    customRoomProperties = new ExitGames.Client.Photon.Hashtable() {
                {"r_mode", "zombieio"},
                {"r_gameend", false},
                {"r_initime", 0d},
                {"r_blueteamkill", 0},
                {"r_redteamkill", 0},
                {"r_peoplecount", 0},
                {"r_zombiecount", 0},                
                {"r_oncombat", false}                                            
            };
            roomOptions.CustomRoomProperties = customRoomProperties;  
	    }
        
        else
	    {
            // Any stored mode other than defence, zombie or zombieio gets a teambattle room, but
            // the stored GameMode string is not changed.
            roomOptions.MaxPlayers = (byte)Room_Property.Instance.MaxPlayer_TeamBattle;
            ExitGames.Client.Photon.Hashtable customRoomProperties;
		    customRoomProperties = new ExitGames.Client.Photon.Hashtable() {
                {"r_mode", "teambattle"},
                {"r_gameend", false},
                {"r_initime", 0d},
                {"r_blueteamkill", 0},
                {"r_redteamkill", 0},
                {"r_peoplecount", 0},
                {"r_zombiecount", 0},                
                {"r_oncombat", false}                                            
            };
            roomOptions.CustomRoomProperties = customRoomProperties;  
	    }

        // A room that isn't visible is left out of lobby listings, so it can only be joined by
        // name. The flag is cleared so it applies to this one creation only.
        if(ES2.Load<bool>("SecretRoom_B"))
        {
            roomOptions.IsVisible = false;
            ES2.Save<bool>(false,"SecretRoom_B");
        }

		UI_OutGame.Instance.ServerLog.text += "\nCreateRoom_2_" + ES2.Load<string>("GameMode") + "_" + ES2.Load<int>("RoomTypeOrder") + value + "(283)";        
        // Success arrives at OnJoinedRoom, failure at OnPhotonCreateRoomFailed.
        PhotonNetwork.CreateRoom(value,roomOptions,TypedLobby.Default);
    }
    
    void OnJoinedRoom()
    {
        UI_OutGame.Instance.ServerLog.text += "\nOnJoinedRoom";
        UI_OutGame.Instance.JoinRoom = true;
        Room_Property.Instance.RoomName = PhotonNetwork.room.Name;
        UI_HUDCombat.Instance.EnterButton.SetActive(true);
        UI_HUDCombat.Instance.PlayDirect.SetActive(true);
        // Stored choices are reset to random matching so the next lobby entry doesn't repeat a
        // manual create or join.
        MatchMaking_Ini();
        CreateCharacter();   
    }

    void OnGUI()
    {
        // Draws the detailed connection state as a label on every GUI pass.
        GUILayout.Label(PhotonNetwork.connectionStateDetailed.ToString());
    }
    void CreateCharacter()
    {
        // The integer range excludes its upper bound, so the offset is -1 or 0 and the spawn point
        // is (-1,1,-1) or (0,1,0).
        int randOffset = UnityEngine.Random.RandomRange(-1,1);
        // Spawned through Photon from the resource named Character, so other clients in the room
        // get the character too.
        PhotonNetwork.Instantiate("Character",new Vector3(randOffset,1,randOffset),Quaternion.identity,0);
    }
    // 방 생성에 실패했을 때
    void OnPhotonCreateRoomFailed()
    {
        if(ES2.Load<string>("RoomMakingType") == "ManualCreate")
        {
            UI_OutGame.Instance.ServerLog.text += "\nOnPhotonCreateRoomFailed_ManualCreate(315)";            
            Massage.Instance.Do_CenterMassage_Up("M_CreateRoomFail",Color.white);
        }
        else
        {
            UI_OutGame.Instance.ServerLog.text += "\nOnPhotonCreateRoomFailed_NoneManualCreate(319)";               
        }
        
        // Matchmaking is reset before the combat scene reloads, so the next lobby entry uses
        // random matching rather than the failed manual create.
        MatchMaking_Ini();
        UnityEngine.SceneManagement.SceneManager.LoadScene("combat");
    }
    // 매치메이킹 재시작
    public void MatchMaking_Ini()
    {
        // An empty GameMode makes the next lobby entry join an unfiltered random room. Any
        // creation that follows picks its mode through the RoomTypeOrder cycle.
        ES2.Save<string>("Random","RoomMakingType");
        ES2.Save<string>(string.Empty,"GameMode");
        ES2.Save<bool>(false,"SecretRoom_B");
        ES2.Save<string>(string.Empty,"ManualRoomID");
    }
    //  로비로 나갔을 때(연결이 끊겼다가 복구됐을 때)
    public void Button_ConfirmDisConnect()
    {
        // Disconnects before reloading the combat scene.
        PhotonNetwork.Disconnect();
        UnityEngine.SceneManagement.SceneManager.LoadScene("combat");
    }    
    
    public IEnumerator Check_Network()
    {
        bool infinity = false;
        // infinity is never set, so the loop checks once a second for as long as the coroutine
        // runs.
        while(!infinity)
        {
            if(!PhotonNetwork.connected && !ShowRewardAD_b)
            {
                UI_OutGame.Instance.Intro_Ob.SetActive(false);
                DisConnect_Ob.SetActive(true);
            }

            yield return new WaitForSeconds(1f);    // 속도문제
        }
    }

    public bool Check_Network_Once()
    {
        // Checks only whether the device can reach a network, not the Photon connection;
        // Check_Network covers that.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            UI_OutGame.Instance.Intro_Ob.SetActive( false );
            DisConnect_Ob.SetActive(true);
            return false;
        }

        return true;
    }
}
