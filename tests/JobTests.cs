// One short test a job of DESIGN.md, through the scripts as the example joins them.
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

public class JobTests : GameTest
{
    [Fact]
    public void Job01_StartReachesTheLobbyWithOwnCharacter()
    {
        Start();
        var log = UI_OutGame.Instance.ServerLog.text;
        Assert.Contains("OnJoinedLobby", log);
        Assert.Contains("OnPhotonRandomJoinFailed", log);
        Assert.Contains("OnJoinedRoom", log);
        Assert.Equal(1, PlayerController_Z.Instance.Step_InRoom);
        Assert.False(UI_OutGame.Instance.Intro_Ob.activeSelf);
        Assert.Contains("character Tester", Printed("show"));
        PhotonNetwork.Disconnect();
        Assert.True(Until(() => Photon_Z.Instance.DisConnect_Ob.activeSelf, 3));
    }

    [Fact]
    public void Job02_FirstRunAsksForANameAndSavesIt()
    {
        Start(named: false);
        Assert.True(UserSingleton.Instance.UserName_Ob.activeSelf);
        Do("click UserSingleton.Confirm_PlayerName");
        Assert.Equal("M_WriteUserName", Massage.Instance.CenterMassage_Up.text);
        Assert.False(ES2.Exists("PlayerName"));
        Do("type UserSingleton.UserName_T Alice", "click UserSingleton.Confirm_PlayerName", "wait 0.2");
        Assert.Equal("Alice", ES2.Load<string>("PlayerName"));
        Assert.Equal("Alice", PhotonNetwork.player.NickName);
        Assert.False(UserSingleton.Instance.UserName_Ob.activeSelf);
    }

    [Fact]
    public void Job05_DefenceRoundBringsMonstersAndEnds()
    {
        Start();
        Do("click UI_HUDCombat.Join_Defence_Room");
        Assert.True(Until(() => PhotonNetwork.inRoom && Room_Property.Instance.r_mode == "defence" && PlayerController_Z.Instance?.Step_InPlayer >= 1));
        Do("click UI_HUDCombat.Do_PlayDirect");
        Assert.True(Until(() => Room_Property.Instance.r_oncombat, 40));
        Assert.True(Until(() => DefenceMode.Instance.MonsterPool.Any(m => m.activeInHierarchy && m.GetComponent<Monster>().Alive), 5));
        Assert.Contains("monster Monster_0", Printed("show"));
        Assert.True(Until(() => DefenceMode.Instance.Night, 10));
        DefenceMode.Instance.Damaged_fromMonster(DefenceMode.Instance.TowerHP);
        Assert.True(Until(() => UI_HUDCombat.Instance.GameOver_Ob.activeSelf, 8));
        Assert.Equal("GET GOLD : " + DefenceMode.Instance.dayz * 50, UI_HUDCombat.Instance.Bottom_GameOver_T.text);
    }
}
