// What one player does in the game, through the scripts as the example joins them.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Example;
using TapjoyUnity.Internal;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives the scene two ways: typed lines through Do, the same commands the example
/// reads, and frames advanced by Until or Program.Frame. Asserts then read the scripts' singletons
/// and the ES2 save directly.
/// </summary>
public class OnePlayerTests : GameTest
{
    /// <summary>
    /// A room switch counts as done only when the client is in a room, that room's synced r_mode
    /// equals the given name, and the own character's Step_InPlayer is at least 1.
    /// </summary>
    static bool InMode(string mode) => PhotonNetwork.inRoom && Room_Property.Instance.r_mode == mode && PlayerController_Z.Instance != null && PlayerController_Z.Instance.Step_InPlayer >= 1;

    /// <summary>
    /// Shared opening for the defence tests. It starts from the lobby room and presses
    /// Join_Defence_Room. The assert fails the test if InMode is not reached within Until's default
    /// 20 game seconds.
    /// </summary>
    void EnterDefence()
    {
        Start();
        Do("click UI_HUDCombat.Join_Defence_Room");
        Assert.True(Until(() => InMode("defence")));
    }

    [Fact]
    public void StartReachesTheLobbyWithOwnCharacter()
    {
        // Does the steps of Start by hand, so the screen can be checked after a single frame,
        // before the connection completes.
        ES2.Save("Tester", "PlayerName");
        EngineDriver.LoadScene("combat");
        Program.Frame();
        Assert.Contains("gui ConnectingToMasterserver", Printed("show"));
        Assert.True(Until(() => OwnCharacterInRoom));
        Assert.Contains("gui Joined", Printed("show"));
        var log = UI_OutGame.Instance.ServerLog.text;
        // The log must hold both the failed random join and the later joined room.
        Assert.Contains("OnPhotonRandomJoinFailed", log);
        Assert.Contains("OnJoinedRoom", log);
        Assert.Equal(1, PlayerController_Z.Instance.Step_InRoom);
        Assert.False(UI_OutGame.Instance.Intro_Ob.activeSelf);
        Assert.Contains("character Tester", Printed("show"));
        // After a disconnect, the disconnect panel must appear within 3 game seconds.
        PhotonNetwork.Disconnect();
        Assert.True(Until(() => Photon_Z.Instance.DisConnect_Ob.activeSelf, 3));
    }

    [Fact]
    public void FirstRunAsksForANameAndSavesIt()
    {
        // With no saved name, the name prompt is open.
        Start(named: false);
        Assert.True(UserSingleton.Instance.UserName_Ob.activeSelf);
        // Confirming an empty name shows the M_WriteUserName message and writes no PlayerName key.
        Do("click UserSingleton.Confirm_PlayerName");
        Assert.Equal("M_WriteUserName", Massage.Instance.CenterMassage_Up.text);
        Assert.False(ES2.Exists("PlayerName"));
        // The wait runs frames after the click, before the saved name, the nickname and the closed
        // prompt are checked.
        Do("type UserSingleton.UserName_T Alice", "click UserSingleton.Confirm_PlayerName", "wait 0.2");
        Assert.Equal("Alice", ES2.Load<string>("PlayerName"));
        Assert.Equal("Alice", PhotonNetwork.player.NickName);
        Assert.False(UserSingleton.Instance.UserName_Ob.activeSelf);
    }

    [Fact]
    public void ModesAndRoomsAreChosen()
    {
        Start();
        Do("click UI_HUDCombat.Join_ZvsZ_Room");
        Assert.True(Until(() => InMode("zombieio")));
        Do("click UI_HUDCombat.Open_FindRoomWindow");
        // Going from a room back to the lobby takes frames. The next click waits until the window
        // is open and the client state is JoinedLobby.
        Assert.True(Until(() => UI_HUDCombat.Instance.FindRoomWindow.activeSelf && PhotonNetwork.connectionStateDetailed == ClientState.JoinedLobby));
        Do("click UI_HUDCombat.Create_HvsZ_Room");
        // An HvsZ room is recognised by Zombie_Map turning on, and the name in RoomName_T must
        // equal the server's room name.
        Assert.True(Until(() => PhotonNetwork.inRoom && StageObjectManager.Instance.Zombie_Map.activeSelf));
        Assert.Equal(PhotonNetwork.room.Name, Room_Property.Instance.RoomName_T.text);

        Do("click UI_HUDCombat.Open_FindRoomWindow");
        Assert.True(Until(() => UI_HUDCombat.Instance.FindRoomWindow.activeSelf && PhotonNetwork.connectionStateDetailed == ClientState.JoinedLobby));
        // SecretRoom makes the manual room invisible in the lobby list, as the IsVisible assert
        // checks.
        Do("click UI_HUDCombat.Open_ManualRoom", "click UI_HUDCombat.Button_SecretRoom", "type UI_HUDCombat.ManualRoomID hideout", "click UI_HUDCombat.Confirm_CreateManualRoom");
        Assert.True(Until(() => InMode("defence") && PhotonNetwork.room.Name == "hideout"));
        Assert.False(PhotonNetwork.room.IsVisible);

        Do("click UI_HUDCombat.Open_FindRoomWindow");
        Assert.True(Until(() => UI_HUDCombat.Instance.FindRoomWindow.activeSelf && PhotonNetwork.connectionStateDetailed == ClientState.JoinedLobby));
        Do("click UI_HUDCombat.Open_JoinManualRoom", "type UI_HUDCombat.ManualRoomID_Join nowhere", "click UI_HUDCombat.Confirm_JoinManualRoom");
        // No room named nowhere exists, so the join fails. The wait holds until the log records
        // the attempt and the client is in a room again; that room must be another one, shown with
        // the M_JoinRoomFail message.
        Assert.True(Until(() => UI_OutGame.Instance.ServerLog.text.Contains("ManualJoin : ManualRoomID nowhere") && PhotonNetwork.inRoom));
        Assert.NotEqual("nowhere", PhotonNetwork.room.Name);
        Assert.Equal("M_JoinRoomFail", Massage.Instance.CenterMassage_Up.text);

        // ReJoin, from here, must end in a teambattle room.
        Do("click UI_HUDCombat.ReJoin");
        Assert.True(Until(() => InMode("teambattle")));
    }

    [Fact]
    public void SpectateThenPlay()
    {
        EnterDefence();
        // EnterRoom takes the own character from step 1 to step 2, and PlayComBat then takes it to
        // step 3, with the Equip_1 weapon loaded.
        Do("click UI_HUDCombat.EnterRoom", "wait 0.2");
        Assert.Equal(2, PlayerController_Z.Instance.Step_InPlayer);
        Do("click UI_HUDCombat.PlayComBat", "wait 0.5");
        var me = PlayerController_Z.Instance;
        Assert.Equal(3, me.Step_InPlayer);
        Assert.Equal("Team A", me.tag);
        Assert.Equal(ES2.Load<int>("Equip_1"), me.CurWeapon);
        Assert.Equal("30 / 30", UI_HUDCombat.Instance.Ammo_T.text);
        Vector3 before = me.transform.position;
        // Holding W for one game second must move the character more than one unit.
        Do("key W 1");
        Assert.True(Vector3.Distance(before, me.transform.position) > 1);
        float facing = me.transform.eulerAngles.y;
        // At 12 pixels of drag a degree, 120 pixels turn 10 degrees. The heading change is folded
        // into -180..180 by adding 540, taking the remainder by 360 and subtracting 180. From 355
        // to 5: (5 - 355 + 540) % 360 - 180 = 10.
        Do("drag 120 0");
        Assert.InRange(Math.Abs((me.transform.eulerAngles.y - facing + 540) % 360 - 180), 9f, 11f);
        // Alpha2 switches to the weapon saved as Equip_2.
        Do("key Alpha2 0.1", "wait 0.1");
        Assert.Equal(ES2.Load<int>("Equip_2"), me.CurWeapon);
        // With the third weapon in hand, each ZoomInOut toggles the scope. Two clicks leave a 60
        // degree field of view and the scope hidden; a third gives 10.
        Do("key Alpha3 0.1", "click UI_HUDCombat.ZoomInOut", "wait 0.1", "click UI_HUDCombat.ZoomInOut", "wait 1");
        Assert.Equal(60, me.MainCamera.GetComponent<Camera>().fieldOfView);
        Assert.False(UI_HUDCombat.Instance.Scope.activeSelf);
        Do("click UI_HUDCombat.ZoomInOut", "wait 1");
        Assert.Equal(10, me.MainCamera.GetComponent<Camera>().fieldOfView);
        // Keys are set directly, so Keypad2 is held for exactly one frame before Animation_int is
        // read.
        EngineDriver.SetKey(KeyCode.Keypad2, true);
        Program.Frame();
        Assert.Equal(2, me.Animator.GetInteger("Animation_int"));
        EngineDriver.SetKey(KeyCode.Keypad2, false);
        // Space stays down until the character rises above 0.2, within one game second, and is
        // released after.
        EngineDriver.SetKey(KeyCode.Space, true);
        Assert.True(Until(() => me.transform.position.y > 0.2f, 1));
        EngineDriver.SetKey(KeyCode.Space, false);
        Do("click UI_HUDCombat.Button_Quit");
        Assert.True(UI_HUDCombat.Instance.GameQuit.activeSelf);
    }

    [Fact]
    public void DefenceRoundBringsMonstersAndEnds()
    {
        EnterDefence();
        // Do_PlayDirect starts the round. The round-start flag r_oncombat may take up to 40 game
        // seconds.
        Do("click UI_HUDCombat.Do_PlayDirect");
        Assert.True(Until(() => Room_Property.Instance.r_oncombat, 40));
        // MonsterPool holds the pooled monsters; at least one must be active and alive within 5
        // seconds.
        Assert.True(Until(() => DefenceMode.Instance.MonsterPool.Any(m => m.activeInHierarchy && m.GetComponent<Monster>().Alive), 5));
        Assert.Contains("monster Monster_0", Printed("show"));
        // The waits follow the round in order: WeaponType 2, then damage to the tower, then the
        // first day counted.
        Assert.True(Until(() => DefenceMode.Instance.WeaponType == 2, 5));
        Assert.True(Until(() => DefenceMode.Instance.TowerHP < DefenceMode.Instance.TowerHP_Max, 30));
        Assert.True(Until(() => DefenceMode.Instance.dayz >= 1, 15));
        // Gold is read before the end, so the payout can be checked against it.
        int gold = ES2.Load<int>("Gold");
        // Captured wraps the wait for the game-over panel, up to 200 game seconds, so the
        // interstitial ad printed on the way is caught.
        Assert.Contains("[Ads] Interstitial", Captured(() => Assert.True(Until(() => UI_HUDCombat.Instance.GameOver_Ob.activeSelf, 200))));
        // The payout is parsed from the GET GOLD text. Days survived are payout / 50 in integer
        // division, so 120 gold reads SURVIVE 2 DAYZ. The saved Gold must grow by exactly the
        // payout.
        int paid = int.Parse(UI_HUDCombat.Instance.Bottom_GameOver_T.text.Replace("GET GOLD : ", ""));
        Assert.Equal("SURVIVE " + paid / 50 + " DAYZ", UI_HUDCombat.Instance.Middle_GameOver_T.text);
        Assert.Equal(gold + paid, ES2.Load<int>("Gold"));
    }

    [Fact]
    public void ChatLinesAndRoomMessages()
    {
        EnterDefence();
        Do("click UI_HUDCombat.Do_PlayDirect", "wait 0.3");
        var lines = UI_HUDCombat.Instance.TextList.lines;
        Assert.Contains("[FFEF33]Tester Join the Game", lines);
        int count = lines.Count;
        // A message of markup only adds no line. Markup the user types is dropped, so
        // [ff0000]hello appears as plain white hello after the green name, and the input field is
        // cleared.
        Do("type UI_HUDCombat.mInput [b][-]", "click UI_HUDCombat.OnSubmit");
        Assert.Equal(count, lines.Count);
        Do("type UI_HUDCombat.mInput [ff0000]hello", "click UI_HUDCombat.OnSubmit");
        Assert.Equal("[00ff00]Tester : [ffffff]hello", lines.Last());
        Assert.Equal("", UI_HUDCombat.Instance.mInput.value);
        Assert.Equal("Tester", UI_HUDCombat.Instance.UserList_T.text);
    }

    [Fact]
    public void CouponPaysOnce()
    {
        Start();
        // ZOMBIETOWN pays 1000 gold and character 7 once. A second try reads UsedCode and an
        // unknown code reads WrongCode; neither changes the gold.
        Do("type Coupon.CouponCodeTextUI ZOMBIETOWN", "click Coupon.Check_Coupon");
        Assert.Equal(1000, ES2.Load<int>("Gold"));
        Assert.True(ES2.Load<bool>("Human_Own_7"));
        Assert.Equal("1000", Coupon.Instance.Reward_1_Amount_T.text);
        Assert.Equal("Character_7", Coupon.Instance.Reward_2_Amount_Ob.GetComponent<UISprite>().spriteName);
        Assert.True(Coupon.Instance.CouponReward_Display.activeSelf);
        Assert.Equal("1000", UI_OutGame.Instance.Gold_T.text);
        Do("type Coupon.CouponCodeTextUI ZOMBIETOWN", "click Coupon.Check_Coupon");
        Assert.Equal("UsedCode", Coupon.Instance.CouponCodeTextUI.text);
        Do("type Coupon.CouponCodeTextUI NOPE", "click Coupon.Check_Coupon");
        Assert.Equal("WrongCode", Coupon.Instance.CouponCodeTextUI.text);
        Assert.Equal(1000, ES2.Load<int>("Gold"));
    }

    [Fact]
    public void LevelsAndTheirRewardPaidOnce()
    {
        Start();
        // GetEXP takes the amount as its argument: 120 + 200 = 320 EXP, which the save holds as
        // level 3.
        Do("click PlayerLevel.GetEXP 120", "click PlayerLevel.GetEXP 200");
        Assert.Equal(320, ES2.Load<int>("PlayerEXP"));
        Assert.Equal(3, ES2.Load<int>("PlayerLevel"));
        // Check_Next opens the level reward of 300 gold. After Get_Rewards, the same check opens
        // nothing, so the reward is paid once.
        Do("click ConditionPopUp.Check_Next");
        Assert.True(PlayerLevel.Instance.PopUpWindow.activeSelf);
        Assert.Equal("300", PlayerLevel.Instance.Reward_Count_T.text);
        Do("click PlayerLevel.Get_Rewards");
        Assert.Equal(300, ES2.Load<int>("Gold"));
        Assert.False(PlayerLevel.Instance.PopUpWindow.activeSelf);
        Do("click ConditionPopUp.Check_Next");
        Assert.False(PlayerLevel.Instance.PopUpWindow.activeSelf);
    }

    [Fact]
    public void LinksOpenAndRewardsPay()
    {
        Start();
        // The URLs are found in what the stubbed OpenURL prints. Across all these clicks, the gold
        // must come to exactly 200.
        string printed = Printed("click Review.Go_Review", "click Review.Get_Reward", "click FacebookLike.Go_Facebook", "click FacebookLike.Get_Reward",
            "click Video.Open_Video", "click Video.Go_Video", "click OtherGame.Go_RaisingHeroes");
        Assert.Contains("OpenURL https://store.example/review", printed);
        Assert.Contains("OpenURL https://social.example/zombietown", printed);
        Assert.Contains("OpenURL https://video.example/zombietown", printed);
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.ZenvoLin.Clicker", printed);
        Assert.Equal(200, ES2.Load<int>("Gold"));
    }

    [Fact]
    public void SettingsAreSavedAndApplied()
    {
        Start();
        // Slider values are typed as fractions; the label shows percent (0.3 gives 30). Both
        // volumes are scaled by 0.8, so 0.3 gives 0.24 and 0.1 gives 0.08.
        Do("type Sound.BGM_Bar 0.3", "click Sound.Change_BGM");
        Assert.Equal("30", Sound.Instance.BGM_T.text);
        Assert.Equal(0.3f, ES2.Load<float>("BGM_Volumn"));
        Assert.Equal(0.8f * 0.3f, SoundManager.Instance.BGM.volume, 3);
        Do("type Sound.SoundFX_Bar 0.1", "click Sound.Change_SoundFX");
        Assert.Equal(0.08f, SoundManager.Instance.Attack.volume, 3);
        Do("type UserSingleton.ControlSensitive_Bar 0.6", "click UserSingleton.Change_ControlSensitive", "click UserSingleton.OutLine_On", "click UI_HUDCombat.Button_ChatWindow", "click UI_HUDCombat.Button_DebugWindow");
        Assert.Equal("60", UserSingleton.Instance.ControlSensitive_T.text);
        Assert.Equal(0.6f, ES2.Load<float>("RotationSpeed_Option"));
        Assert.True(ES2.Load<bool>("OutLine_On"));
        Assert.True(UserSingleton.Instance.OutLine_On_Ob.activeSelf && !UserSingleton.Instance.OutLine_Off_Ob.activeSelf);
        Assert.True(UI_HUDCombat.Instance.ChatWindow.activeSelf);
        Assert.True(UI_HUDCombat.Instance.DebugWindow.activeSelf);
        // Reloading the scene and running one frame shows that the saved 30 is read back.
        EngineDriver.LoadScene("combat");
        Program.Frame();
        Assert.Equal("30", Sound.Instance.BGM_T.text);
    }

    [Fact]
    public void SavedLanguagePicksTitleAndBackground()
    {
        var culture = CultureInfo.CurrentUICulture;
        // The Spanish culture is set only for the first run and restored in finally, so other
        // tests keep the machine culture. Spanish must then survive a reload without that culture.
        CultureInfo.CurrentUICulture = new CultureInfo("es-ES");
        try { Start(); } finally { CultureInfo.CurrentUICulture = culture; }
        EngineDriver.LoadScene("combat");
        Program.Frame();
        Assert.Equal("Spanish", I2.Loc.LocalizationManager.CurrentLanguage);

        // A saved Language value wins on the next load and switches the title text and the
        // background.
        ES2.Save("Korean", "Language");
        EngineDriver.LoadScene("combat");
        Program.Frame();
        Assert.Equal("Korean", I2.Loc.LocalizationManager.CurrentLanguage);
        Assert.Equal("[FF562F]좀비 마을[FFFFFF] 온라인", UI_HUDCombat.Instance.GameTitle_T.text);
        Assert.True(Language.Instance.Korean_BackGround.activeSelf && !Language.Instance.English_BackGround.activeSelf);
    }

    [Fact]
    public void TutorialOnFirstCombatAndDailyPopUps()
    {
        Start();
        // The first start popup shows on entry. Plus_StartPopUpOrder saves the order as 1, and the
        // second popup must stay hidden in the defence room.
        Assert.True(StartPopUp.Instance.StartPopUp_Ob[0].activeSelf);
        Do("click StartPopUp.Plus_StartPopUpOrder");
        Assert.Equal(1, ES2.Load<int>("StartPopUpOrder"));
        Do("click UI_HUDCombat.Join_Defence_Room");
        Assert.True(Until(() => InMode("defence")));
        Assert.False(StartPopUp.Instance.StartPopUp_Ob[1].activeSelf);
        Do("click UI_HUDCombat.Do_PlayDirect", "wait 0.2");
        // In a fresh save, the first round starts the tutorial. Three presses reach message 3, and
        // a fourth ends the tutorial and hides its button.
        Assert.True(Tutorial.Instance.OnTutorial);
        Assert.True(Tutorial.Instance.Massage_ob[0].activeSelf);
        Do("click Tutorial.Press_TutorialButton", "click Tutorial.Press_TutorialButton", "click Tutorial.Press_TutorialButton");
        Assert.True(Tutorial.Instance.Massage_ob[3].activeSelf);
        Do("click Tutorial.Press_TutorialButton");
        Assert.False(Tutorial.Instance.OnTutorial || Tutorial.Instance.Button_Tutorial.activeSelf);
    }

    [Fact]
    public void AdsShowUnlessNoAds()
    {
        Start();
        Assert.Contains("[Tapjoy] ShowContent Video_Skip_Android", Printed("click TapJoy_Ads.Open_Video_Skip", "wait 0.1"));
        Assert.Contains("[Tapjoy] ShowContent OfferWall_Android", Printed("click TapJoy_Ads.Open_OfferWall", "wait 0.1"));
        // With NoAds saved, the skip video shows no content.
        ES2.Save(true, "NoAds");
        Assert.DoesNotContain("ShowContent", Printed("click TapJoy_Ads.Open_Video_Skip", "wait 0.1"));
    }

    [Fact]
    public void NewerStoreVersionPromptsAnUpdate()
    {
        var listener = new HttpListener();
        int port = Port + 1;
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        var serve = new Thread(() =>
        {
            try
            {
                // GetContext answers a single request. Stopping the listener makes a still-blocked
                // call throw HttpListenerException, which ends the thread.
                var ctx = listener.GetContext();
                var page = System.Text.Encoding.UTF8.GetBytes("<html><div class=\"content\" itemprop=\"softwareVersion\">2.0</div></html>");
                ctx.Response.OutputStream.Write(page, 0, page.Length);
                ctx.Response.Close();
            }
            catch (HttpListenerException) { }
        }) { IsBackground = true };
        serve.Start();
        Environment.SetEnvironmentVariable("STORE_URL", "http://127.0.0.1:" + port + "/store");
        try
        {
            Start();
            var checker = Find<VersionChecker>();
            // The page loads on another thread in real time, while test frames run as fast as they come.
            Assert.True(Until(() => checker.StoreVersion == 2f, 600));
            Assert.True(checker.VersionCheck_Ob.activeSelf);
            Assert.Equal("Go to Update2", checker._textVersion.text);
            Assert.Contains("OpenURL http://127.0.0.1:" + port + "/store", Printed("click VersionChecker.Go_Update"));

            // With the listener stopped, the reloaded scene's check gets no page. Nothing printed
            // meanwhile may contain Exception, and once entry 12 is filled, the name for entry 13
            // reads NoMarketVersion.
            listener.Stop();
            EngineDriver.LoadScene("combat");
            Assert.DoesNotContain("Exception", Captured(() => Assert.True(Until(() => UI_HUDCombat.Instance.DisPlayData[12].text != "", 600))));
            Assert.Equal("NoMarketVersion", UI_HUDCombat.Instance.DisPlayDataName[13].text);
        }
        finally { Environment.SetEnvironmentVariable("STORE_URL", null); listener.Stop(); }
    }

    [Fact]
    public void KillsReportedToTheBoardAndAchievement()
    {
        Start();
        // Two kill reports make the local best 2 on the board; Social keeps boards in this
        // process. The achievement reaches 100.
        Do("click Rank.Add_LeaderBoard_KillCount", "click Rank.Add_LeaderBoard_KillCount", "click Achivement.Betrue_Kill_Achivement", "click Rank.Get_LeaderBoard_KillCount");
        Assert.Contains("local 2", Rank.Instance.myScores_s);
        Assert.Equal(100.0, Social.progress["ACHIEVEMENT_ID_PLACEHOLDER"]);
        Assert.Contains("LEADERBOARD_ID_PLACEHOLDER: local 2", Printed("click Rank.Go_Rank"));
    }

    [Fact]
    public void SupportMailCarriesDeviceDataAndServerLog()
    {
        Start();
        string printed = Printed("click EmailSender.SendMail_ServerLog", "click EmailSender.SendMail_Video");
        // The mailto body is URL-escaped (%20 for spaces, %3A for the colon); only after
        // unescaping does the server log show inside it.
        Assert.Contains("OpenURL mailto:support@studio.example?subject=Bug%20Report&body=Device%20Model%20%3A%20", printed);
        Assert.Contains("OnJoinedRoom", Uri.UnescapeDataString(printed));
        Assert.Contains("subject=Uplaod%20Video&body=YouTube%20URL", printed);
    }

    [Fact]
    public void ShareOpensTheShareSheet()
    {
        Start();
        // The Android stub unwraps the intent passed through createChooser and prints its action,
        // type and extras.
        Assert.Contains("[Android] startActivity ACTION_SEND text/plain EXTRA_SUBJECT=Zombie Town Online, EXTRA_TITLE=Text Sharing , EXTRA_TEXT=Play Zombie Town Online with me",
            Printed("click Share.Do_Share"));
    }

    [Fact]
    public void WeaponInventoryEquipsOwnedAndLocksOthers()
    {
        Start();
        var icons = UI_OutGame.Instance.WeaponInven_Icon;
        // Weapon 6 goes to slot Equip_4 and is marked selected. Clicking the locked weapon 5 shows
        // its lock, clears 6's mark and leaves Equip_1 at 1.
        Do("click WeaponInven_Icon_6.Select_Weapon");
        Assert.Equal(6, ES2.Load<int>("Equip_4"));
        Assert.True(icons[6].Select.activeSelf);
        Assert.Equal("Weapon_6", UI_OutGame.Instance.WeaponInfo_Image.spriteName);
        Do("click WeaponInven_Icon_5.Select_Weapon");
        Assert.True(icons[5].Lock.activeSelf);
        Assert.False(icons[6].Select.activeSelf);
        Assert.Equal(1, ES2.Load<int>("Equip_1"));
    }

    [Fact]
    public void ExitAsksThenQuits()
    {
        // This test runs a separate copy of the example because quitting ends the program. After
        // AppQuit, the copy must exit with code 0 within 30 seconds, and the show typed after it
        // must never run.
        using var copy = new Copy(Port, "Quitter");
        copy.Type("wait 3", "click UI_HUDCombat.Button_Quit");
        Assert.Contains("object UI_HUDCombat/AppQuit", copy.Show("AppQuit"));
        copy.Type("click UI_HUDCombat.Button_AppQuit", "show");
        Assert.True(copy.Ended(30));
        Assert.DoesNotContain("> show", copy.Output.Substring(copy.Output.IndexOf("[Application] Quit")));
    }

    [Fact]
    public void TapjoyInitHandsSceneEventsToTheSdk()
    {
        Start();
        // The SDK layer must have recorded the combat scene's load and must see one scene, combat,
        // as active.
        Assert.Contains("sceneLoaded combat 0", UnityDependency.SceneEvents);
        Assert.Equal(1, UnityDependency.sceneCount());
        Assert.Equal("combat", UnityDependency.GetActiveScene().name);
        Assert.True(ApiBindingAndroid.Installed);
    }

    [Fact]
    public void DefenceZombieChasesAndBitesItsPlayer()
    {
        EnterDefence();
        Do("click UI_HUDCombat.Do_PlayDirect", "wait 0.2");
        var me = PlayerController_Z.Instance;
        var npc = DefenceMode.Instance.GetComponentInChildrenNamed("Zombie_NPC").GetComponent<Zombie_NPC_DefeceMode>();
        // set assigns the Player_Ob field by object name. The zombie must then draw blood within
        // 30 seconds and stand within AttackDist plus 0.5.
        Do("set Zombie_NPC_DefeceMode.Player_Ob Tester");
        Assert.Same(me.gameObject, npc.Player_Ob);
        int hp = me.CurHP;
        Assert.True(Until(() => me.CurHP < hp, 30));
        Assert.True(Vector3.Distance(npc.transform.position, me.transform.position) <= npc.AttackDist + 0.5f);
        // The indicator turns by the player's heading less the direction to the zombie.
        Vector3 to = npc.transform.position - me.transform.position;
        // Atan2(x, z) gives the bearing to the zombie, with 0 along +z. Adding 900 (720 + 180)
        // keeps the remainder positive and centres the difference on 0. Example: heading 90 with
        // the zombie along +x gives bearing 90 and expected 0.
        double expected = me.transform.eulerAngles.y - Math.Atan2(to.x, to.z) * 180 / Math.PI;
        Assert.InRange((UI_HUDCombat.Instance.DamagedDirection_Ob.transform.eulerAngles.z - expected + 900) % 360 - 180, -5, 5);
        Assert.True(npc.Animator.GetBool("Shoot_b"));
    }
}

static class SceneLookup
{
    /// <summary>
    /// Used to reach the Zombie_NPC child of the DefenceMode object.
    /// </summary>
    public static GameObject GetComponentInChildrenNamed(this Component c, string name) => c.transform.Find(name).gameObject;
}
