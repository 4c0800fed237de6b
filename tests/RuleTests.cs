// The rules the game rests on: matchmaking, checked property writes, levels, character ownership in an
// older save, the defence tables, team choice and the game-end winners with their gold.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Example;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    /// <summary>
    /// True only when the client is in a room whose r_mode equals the given mode and the local
    /// PlayerController_Z exists with Step_InPlayer at 1 or more, so a join counts as settled only
    /// once the player has been placed, not just when the room is entered.
    /// </summary>
    static bool InRoomOf(string mode) => PhotonNetwork.inRoom && Room_Property.Instance.r_mode == mode && PlayerController_Z.Instance != null && PlayerController_Z.Instance.Step_InPlayer >= 1;

    [Fact]
    public void FastJoinRotatesTheModeWhileOtherRoomsExist()
    {
        // The second player holds a hidden defence room for the whole test, so another room exists
        // on the server during every fast join.
        using var other = new OtherPlayer(Port);
        other.Create("hidden", "defence", 8, visible: false);
        Start();
        // The list starts with the mode of the room entered at start, and each of the four fast
        // joins adds one, giving five entries.
        var modes = new System.Collections.Generic.List<string> { Room_Property.Instance.r_mode };
        for (int i = 0; i < 4; i++)
        {
            Do("click UI_HUDCombat.Join_Fast_Room");
            // The wait below needs a room name different from this one, so the room already
            // occupied cannot satisfy it.
            string previous = PhotonNetwork.room?.Name;
            Assert.True(Until(() => PhotonNetwork.inRoom && PhotonNetwork.room.Name != previous && InRoomOf(Room_Property.Instance.r_mode)), UI_OutGame.Instance.ServerLog.text);
            modes.Add(Room_Property.Instance.r_mode);
        }
        // Starting in teambattle, the four joins step through defence, zombie and zombieio and
        // come back to teambattle.
        Assert.Equal(new[] { "teambattle", "defence", "zombie", "zombieio", "teambattle" }, modes);
    }

    [Fact]
    public void ModeChoiceJoinsOnlyARoomOfThatMode()
    {
        using var other = new OtherPlayer(Port);
        // This room is visible, so the local copy's start lands in it, as the next assertion
        // checks.
        other.Create("zombies", "zombie", 12, visible: true);
        Start();
        Assert.Equal("zombies", PhotonNetwork.room.Name);
        // Asking for the human-versus-human mode has to leave the open zombie room for a
        // teambattle room.
        Do("click UI_HUDCombat.Join_HvsH_Room");
        Assert.True(Until(() => InRoomOf("teambattle")));
        Assert.NotEqual("zombies", PhotonNetwork.room.Name);
        // Asking for the zombie mode goes back to the other player's room; since that player
        // created it, the local copy is not the master.
        Do("click UI_HUDCombat.Join_HvsZ_Room");
        Assert.True(Until(() => InRoomOf("zombie")));
        Assert.Equal("zombies", PhotonNetwork.room.Name);
        Assert.Equal(2, PhotonNetwork.playerList.Length);
        Assert.False(PhotonNetwork.isMasterClient);
    }

    [Fact]
    public void RoomWriteWithAStaleExpectedValueIsRefused()
    {
        Start();
        var room = Room_Property.Instance;
        // The current count read from the room's custom properties is the baseline for both
        // writes.
        int count = (int)PhotonNetwork.room.CustomProperties["r_peoplecount"];
        string printed = Captured(() =>
        {
            // The expected value count + 6 does not match the stored count, so the checked write
            // must be refused.
            room.Set_RoomValue_int("r_peoplecount", count + 5, count + 6);
            // With a condition that is never true, this only waits 0.3 s so any refusal can be
            // printed inside the capture.
            Until(() => false, 0.3f);
        });
        Assert.Contains("refused", printed);
        Assert.Equal(count, (int)PhotonNetwork.room.CustomProperties["r_peoplecount"]);
        // Here the expected value matches the stored count, so the write to count + 1 must go
        // through.
        room.Set_RoomValue_int("r_peoplecount", count, count + 1);
        Assert.True(Until(() => (int)PhotonNetwork.room.CustomProperties["r_peoplecount"] == count + 1, 1));
    }

    [Fact]
    public void LevelThresholdsAndRewardRows()
    {
        Start();
        // Experience adds up: 99 points keep level 1, the next single point reaches level 2, and
        // 500 more reach level 4.
        Do("click PlayerLevel.GetEXP 99");
        Assert.Equal(1, ES2.Load<int>("PlayerLevel"));
        Do("click PlayerLevel.GetEXP 1");
        Assert.Equal(2, ES2.Load<int>("PlayerLevel"));
        Do("click PlayerLevel.GetEXP 500");
        Assert.Equal(4, ES2.Load<int>("PlayerLevel"));
        // Setting the before-level to 2 makes the popup see a rise from 2 to 4; it shows a reward
        // of 500 and moves the before-level up to 4.
        ES2.Save(2, "PlayerLevel_Before");
        Do("click ConditionPopUp.Check_Next");
        Assert.Equal("500", PlayerLevel.Instance.Reward_Count_T.text);
        Assert.Equal(4, ES2.Load<int>("PlayerLevel_Before"));
        Do("click PlayerLevel.GetEXP 100000");
        // Even a grant of 100000 points ends at level 11.
        Assert.Equal(11, ES2.Load<int>("PlayerLevel"));
    }

    [Fact]
    public void SaveFromBeforeNewCharacterRowsGetsTheirOwnershipKeys()
    {
        Start();
        // A copy of the save with the Human_Own_21 key taken out stands for a save written before
        // that character row existed.
        var save = JsonNode.Parse(File.ReadAllText(Save)).AsObject();
        Assert.True(save.Remove("Human_Own_21"));
        string older = Save + ".older";
        File.WriteAllText(older, save.ToJsonString());
        // Loading reads from the copy through ES2_PATH; the finally block points it back at the
        // real save and deletes the copy even if an assertion fails.
        Environment.SetEnvironmentVariable("ES2_PATH", older);
        try
        {
            EngineDriver.LoadScene("combat");
            Program.Frame();
            Assert.True(ES2.Exists("Human_Own_21"));
        }
        finally { Environment.SetEnvironmentVariable("ES2_PATH", Save); File.Delete(older); }
    }

    [Fact]
    public void DefenceTablesDriveWavesWeaponRoundsAndDaysToTheClear()
    {
        Start();
        Do("click UI_HUDCombat.Join_Defence_Room");
        Assert.True(Until(() => InRoomOf("defence")));
        var defence = DefenceMode.Instance;
        // Huge tower and player HP keep the round from being lost while the test waits up to 130 s
        // for it to end.
        defence.TowerHP = defence.TowerHP_Max = 10000000;
        Do("click UI_HUDCombat.Do_PlayDirect", "wait 0.1");
        PlayerController_Z.Instance.CurHP = PlayerController_Z.Instance.MaxHP = 10000000;
        int gold = ES2.Load<int>("Gold");
        Assert.True(Until(() => Room_Property.Instance.r_oncombat, 40));
        // The first wave brings five live monsters, whose MaxHP rises from 100 for the first to
        // 140 for the fifth.
        Assert.True(Until(() => defence.didEvent_Spone == 1, 2));
        Assert.Equal(5, defence.MonsterPool.Count(m => m.GetComponent<Monster>().Alive));
        Assert.Equal(100, defence.MonsterPool[0].GetComponent<Monster>().MaxHP);
        Assert.Equal(140, defence.MonsterPool[4].GetComponent<Monster>().MaxHP);
        Assert.True(Until(() => defence.WeaponType == 2, 5));
        Assert.True(Until(() => defence.Night, 5));
        Assert.True(Until(() => !defence.Night && defence.dayz == 1, 6));
        Assert.True(Until(() => defence.didEvent_Spone == 2, 12));
        // Each of the first ten pool entries is either alive or has HP at or below zero.
        Assert.True(defence.MonsterPool.Take(10).All(m => m.GetComponent<Monster>().Alive || m.GetComponent<Monster>().CurHP <= 0));
        Assert.True(Until(() => UI_HUDCombat.Instance.GameOver_Ob.activeSelf, 130));
        // The clear comes after day 11 and pays 550 coins, which are added to the saved gold.
        Assert.Equal(11, defence.dayz);
        Assert.Equal("Rewards Coin: 550", UI_HUDCombat.Instance.Bottom_GameOver_T.text);
        Assert.Equal(gold + 550, ES2.Load<int>("Gold"));
        Assert.False(PhotonNetwork.room.IsOpen);
        // Calling the game-over step a second time must not pay the 550 again.
        defence.GameOver_One();
        Do("wait 0.1");
        Assert.Equal(gold + 550, ES2.Load<int>("Gold"));
    }

    [Fact]
    public void TeamBattleJoinsTheSmallerTeam()
    {
        Start();
        Do("click UI_HUDCombat.Join_HvsH_Room");
        Assert.True(Until(() => InRoomOf("teambattle")));
        using var other = new OtherPlayer(Port);
        // The raw join message puts the other player in the room with a team property already set
        // before the local player picks a side.
        other.Send("{\"op\":\"join\",\"name\":\"" + PhotonNetwork.room.Name + "\",\"nick\":\"Other\",\"pprops\":{\"team\":[\"y\",2]}}");
        Assert.True(Until(() => PhotonNetwork.playerList.Length == 2, 2));
        Do("click UI_HUDCombat.Do_PlayDirect", "wait 0.1");
        // The local player lands in Team B, the red team, with its body collider on layer 13.
        Assert.Equal("Team B", PlayerController_Z.Instance.PlayerTag);
        Assert.Equal(PunTeams.Team.red, PhotonNetwork.player.GetTeam());
        Assert.Equal(13, PlayerController_Z.Instance.BodyCollider.layer);
    }

    [Fact]
    public void GameEndPaysWinnersAndLosers()
    {
        Start();
        Do("click UI_HUDCombat.Join_HvsZ_Room");
        Assert.True(Until(() => InRoomOf("zombie")));
        Do("click UI_HUDCombat.Do_PlayDirect", "wait 0.1");
        var room = Room_Property.Instance;
        // Text and gold are checked straight after StartCoroutine, before any frame passes; on the
        // human side a human win pays 100.
        room.StartCoroutine(room.GameEnd("Human Win"));
        Assert.Equal("GET GOLD : 100", UI_HUDCombat.Instance.Bottom_GameOver_T.text);
        Assert.Equal("M_HumanWin", UI_HUDCombat.Instance.Top_GameOver_T.text);
        // As Team B the same result counts as a loss paying 30, and the saved 130 is the sum of
        // both payouts.
        PlayerController_Z.Instance.PlayerTag = "Team B";
        room.StartCoroutine(room.GameEnd("Human Win"));
        Assert.Equal("GET GOLD : 30", UI_HUDCombat.Instance.Bottom_GameOver_T.text);
        Assert.Equal(130, ES2.Load<int>("Gold"));
        Assert.True(Until(() => !PhotonNetwork.room.IsOpen && (bool)PhotonNetwork.room.CustomProperties["r_gameend"], 8));
    }

    [Fact]
    public void DeadFloorEndsTheDefenceRoundAndIgnoresAllButCharacters()
    {
        Start();
        Do("click UI_HUDCombat.Join_Defence_Room");
        Assert.True(Until(() => InRoomOf("defence")));
        Do("click UI_HUDCombat.Do_PlayDirect", "wait 0.2");
        // Four presses close the tutorial before the player is moved.
        Do(Enumerable.Repeat("click Tutorial.Press_TutorialButton", 4).ToArray());
        var floor = Find<DeadFloor>().transform.position;
        // A zombie NPC set on the dead floor must cause no exception and lose no HP, since the
        // floor acts only on characters.
        var npc = DefenceMode.Instance.GetComponentInChildrenNamed("Zombie_NPC").GetComponent<Zombie_NPC_DefeceMode>();
        npc.transform.position = floor;
        Assert.DoesNotContain("Exception", Printed("wait 0.2"));
        Assert.Equal(npc.MaxHP, npc.CurHP);

        var me = PlayerController_Z.Instance;
        Vector3 p = me.transform.position;
        // Holding W for (distance + 2) / 6 s carries the player past the floor's centre; for
        // example, 22 m away gives 4 s.
        Do(DragToward(p.x, p.z, me.transform.eulerAngles.y, floor.x, floor.z), "key W " + ((Vector3.Distance(p, floor) + 2) / 6).ToString(System.Globalization.CultureInfo.InvariantCulture));
        Assert.Equal(0, me.CurHP);
        Assert.Equal("M_GameOver", Massage.Instance.CenterMassage_Normal.text);
        Assert.True(Until(() => UI_HUDCombat.Instance.GameOver_Ob.activeSelf, 10));
        Assert.StartsWith("GET GOLD : ", UI_HUDCombat.Instance.Bottom_GameOver_T.text);
    }
}
