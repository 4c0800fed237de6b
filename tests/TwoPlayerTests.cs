// What needs two players: two copies of the example, each driven through its typed input, meet
// on the server stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

public class TwoPlayerTests : GameTest
{
    /// <summary>
    /// Groups: 1 the first word after "character", 2 the rest up to "hp", 3 and 4 current and
    /// maximum HP, 5 to 7 x, y and z, 8 facing, 9 the " (you)" mark of the copy's own character.
    /// </summary>
    static readonly Regex Character = new Regex(@"character (\w+) (.*?) hp (-?\d+)/(\d+) at \((-?[\d.]+), (-?[\d.]+), (-?[\d.]+)\) facing ([\d.]+)( \(you\))?");
    /// <summary>
    /// Groups: 1 the object path, 2 to 4 its x, y and z.
    /// </summary>
    static readonly Regex Thing = new Regex(@"object (\S+) at \((-?[\d.]+), (-?[\d.]+), (-?[\d.]+)\)");
    /// <summary>
    /// The invariant culture keeps the decimal point parsing the same under any locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Polls the copy's screen until it holds the text.</summary>
    static bool Screen(Copy c, string filter, string text, int seconds = 30)
    {
        // Checks the filtered screen every 300 ms and gives false once the deadline passes.
        var until = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < until) { if (c.Show(filter).Contains(text)) return true; Thread.Sleep(300); }
        return false;
    }

    /// <summary>Two copies in one room of the mode, both in combat, the first copy the master.</summary>
    (Copy, Copy) Pair(string join, string mode)
    {
        var a = new Copy(Port, "Alice");
        Assert.True(Screen(a, "ServerLog", "OnJoinedRoom"));
        a.Type("click UI_HUDCombat." + join);
        Assert.True(Screen(a, "ServerLog", "GameMode : " + mode));
        Assert.True(Screen(a, "ServerLog", "OnJoinedRoom"));
        // Bob joins only after Alice is in a room of the mode, and both names in Bob's user list
        // show they share one room.
        var b = new Copy(Port, "Bob");
        Assert.True(Screen(b, "ServerLog", "OnJoinedRoom"));
        b.Type("click UI_HUDCombat." + join);
        Assert.True(Screen(b, "ServerLog", "GameMode : " + mode));
        Assert.True(Screen(b, "UserList", "Alice") && Screen(b, "UserList", "Bob"));
        var tutorial = Enumerable.Repeat("click Tutorial.Press_TutorialButton", 4).ToArray();
        // Each copy goes straight to play and clicks through four tutorial steps; the 1.5 s sleep
        // lets Alice enter play first.
        a.Type("click UI_HUDCombat.Do_PlayDirect", "wait 1");
        a.Type(tutorial);
        Thread.Sleep(1500);
        b.Type("click UI_HUDCombat.Do_PlayDirect", "wait 1");
        b.Type(tutorial);
        return (a, b);
    }

    /// <summary>Turns the copy's player toward a point and returns the distance.</summary>
    static float Face(Copy c, float x, float z)
    {
        // The copy's own character is the one whose line carries the group 9 mark.
        var me = Character.Matches(c.Show("character")).Cast<Match>().First(m => m.Groups[9].Success);
        float mx = F(me.Groups[5].Value), mz = F(me.Groups[7].Value);
        c.Type(DragToward(mx, mz, F(me.Groups[8].Value), x, z));
        // The distance uses only x and z, ignoring height.
        return (float)Math.Sqrt((x - mx) * (x - mx) + (z - mz) * (z - mz));
    }

    /// <summary>
    /// Gives the first character with that name that is not the copy's own, or null when none is
    /// shown.
    /// </summary>
    static Match Other(Copy c, string name) => Character.Matches(c.Show("character")).Cast<Match>().FirstOrDefault(m => m.Groups[1].Value == name && !m.Groups[9].Success);

    /// <summary>Aims at the other player and holds the attack, walking up first where the weapon is a melee one.</summary>
    static void Attack(Copy c, string target, bool melee)
    {
        var t = Other(c, target);
        // With no target on screen, this turn does nothing.
        if (t == null) return;
        float d = Face(c, F(t.Groups[5].Value), F(t.Groups[7].Value));
        // With a melee weapon beyond 1.6 m the turn is a walk and not an attack: (d − 1.2) / 7 s,
        // at most 4 s, so from 8.2 m it walks 1 s and the next call aims anew.
        if (melee && d > 1.6f) { c.Type("key W " + Math.Min(4.0, (d - 1.2) / 7).ToString(CultureInfo.InvariantCulture)); return; }
        c.Type("key R 1.5");
        c.Show();
    }

    /// <summary>
    /// Walks the copy's player across a point: in legs that stop short of it at any speed of 4.5 to 7.5 m/s, each
    /// aimed anew, then on through it from close by.
    /// </summary>
    static void WalkThrough(Copy c, float x, float z)
    {
        float d = Face(c, x, z);
        // Each leg lasts (d − 1.5) / 7.5 s, so even at 7.5 m/s it stops 1.5 m short; there are at
        // most five legs, and only while more than 3 m remain.
        for (int i = 0; i < 5 && d > 3; i++)
        {
            c.Type("key W " + ((d - 1.5) / 7.5).ToString(CultureInfo.InvariantCulture));
            d = Face(c, x, z);
        }
        // The last stretch lasts (d + 1) / 4.5 s, so even at 4.5 m/s it ends at least 1 m beyond
        // the point; from 2 m that is 0.67 s.
        c.Type("key W " + ((d + 1) / 4.5).ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Neither copy printed an exception since the marks, taken once both play.</summary>
    static void NoException(Copy a, int fromA, Copy b, int fromB)
    {
        // Only output after the marks is searched, so messages from joining and setup are not
        // counted.
        Assert.DoesNotContain("Exception", a.Output.Substring(fromA));
        Assert.DoesNotContain("Exception", b.Output.Substring(fromB));
    }

    [Fact]
    public void TeamBattleIsWonByKills()
    {
        var (a, b) = Pair("Join_HvsH_Room", "teambattle");
        using (a) using (b)
        {
            Assert.True(Screen(a, "Massage", "M_GameStart", 40));
            int markA = a.Output.Length, markB = b.Output.Length;
            // Alice attacks for up to 40 turns, stopping once her reward text shows gold.
            for (int i = 0; i < 40 && !a.Show("Reward_GameOver_T").Contains("GET GOLD"); i++) Attack(a, "Bob", false);
            // The game ends after three kills; the winner is paid 100 and the loser 30, as both
            // save files show.
            Assert.Contains("UI_HUDCombat/KillCount: 3", a.Show());
            Assert.Contains("UI_HUDCombat/DeadCount: 3", b.Show());
            Assert.True(Screen(b, "Reward_GameOver_T", "GET GOLD : 30", 5));
            Assert.True(Screen(a, "Confirm_GameEnd", "object UI_HUDCombat/Confirm_GameEnd", 10));
            Assert.Equal(100, Saved(a, "Gold"));
            Assert.Equal(30, Saved(b, "Gold"));
            NoException(a, markA, b, markB);
        }
    }

    /// <summary>
    /// In each save file a key maps to an object whose "value" holds the number.
    /// </summary>
    static int Saved(Copy c, string key) =>
        System.Text.Json.JsonDocument.Parse(System.IO.File.ReadAllText(c.Save)).RootElement.GetProperty(key).GetProperty("value").GetInt32();

    [Fact]
    public void ZombieTurnsTheKilledAndWins()
    {
        var (a, b) = Pair("Join_HvsZ_Room", "zombie");
        using (a) using (b)
        {
            Assert.True(Screen(a, "Massage", "M_GameStart", 40));
            // Bob's screen announces that Alice will turn zombie, so she starts as the zombie.
            Assert.True(Screen(b, "", "Alice is to be zombie", 15));
            int markA = a.Output.Length, markB = b.Output.Length;
            for (int i = 0; i < 80 && !a.Show("Top_GameOver_T").Contains("M_ZombieWin"); i++) Attack(a, "Bob", true);
            // Bob, once killed, is turned, which gives the zombies the win and Alice 100 gold.
            Assert.True(Screen(b, "", "Bob is to be zombie", 5));
            Assert.True(Screen(a, "Bottom_GameOver_T", "GET GOLD : 100", 10));
            NoException(a, markA, b, markB);
        }
    }

    [Fact]
    public void ZombieIoSharesPickupsAndRanksByExp()
    {
        var (a, b) = Pair("Join_ZvsZ_Room", "zombieio");
        using (a) using (b)
        {
            // Both copies see the other player with None as the second word.
            Assert.True(Screen(a, "character", "character Bob None", 20) && Screen(b, "character", "character Alice None", 20));
            // Alice's eighth button is the zombie version, not the human one.
            Assert.True(Screen(a, "UIButton_8", "Zombie_UIButton_8 at", 40));
            Assert.DoesNotContain("Human_UIButton_8 at", a.Show("UIButton_8"));
            // Each pickup name maps to its x and z text joined together, so equal values mean the
            // same place on both screens.
            var pickupsA = Thing.Matches(a.Show("EXP_")).Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value + m.Groups[4].Value);
            var pickupsB = Thing.Matches(b.Show("EXP_")).Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value + m.Groups[4].Value);
            var shown = pickupsA.Keys.Intersect(pickupsB.Keys).ToList();
            // At least five pickups are shown on both copies, each at the same x and z.
            Assert.True(shown.Count >= 5);
            Assert.All(shown, name => Assert.Equal(pickupsA[name], pickupsB[name]));
            int markA = a.Output.Length, markB = b.Output.Length;

            // The master's own orbs float at y = 2; walking under one collects it on both copies.
            var me = Character.Matches(a.Show("character")).Cast<Match>().First(m => m.Groups[9].Success);
            // The nearest such orb is chosen by the sum of its x and z gaps to Alice.
            var orb = Thing.Matches(a.Show("EXP_")).Cast<Match>().Where(m => m.Groups[1].Value.Contains("/EXP_Parent/") && F(m.Groups[3].Value) == 2)
                .OrderBy(m => Math.Abs(F(m.Groups[2].Value) - F(me.Groups[5].Value)) + Math.Abs(F(m.Groups[4].Value) - F(me.Groups[7].Value))).First();
            WalkThrough(a, F(orb.Groups[2].Value), F(orb.Groups[4].Value));
            // The collected orb is gone from both screens.
            Assert.DoesNotContain(orb.Groups[1].Value + " at", a.Show("EXP_"));
            Assert.DoesNotContain(orb.Groups[1].Value + " at", b.Show("EXP_"));

            // Alice attacks for up to 80 turns, until Bob's screen shows a Distance_KillMe value.
            for (int i = 0; i < 80 && !b.Show("Distance_KillMe").Contains("Distance_KillMe: "); i++) Attack(a, "Bob", true);
            var dead = Character.Matches(b.Show("character")).Cast<Match>().First(m => m.Groups[9].Success);
            var drops = Thing.Matches(a.Show("PlayerDeadEXP_Parent")).Cast<Match>().First();
            // The dropped pickups lie within 1 m in x and z of where Bob's own screen places him.
            Assert.True(Math.Abs(F(drops.Groups[2].Value) - F(dead.Groups[5].Value)) < 1 && Math.Abs(F(drops.Groups[4].Value) - F(dead.Groups[7].Value)) < 1);
            // Alice is ranked first in the sorted list.
            Assert.True(Screen(a, "UserList_Sort_T", "[7AFF7B]#1. Alice (", 5));
            // The backreference requires Alice's current HP to equal her maximum.
            Assert.Matches(@"character Alice None hp (\d+)/\1 at", a.Show("character"));
            NoException(a, markA, b, markB);
        }
    }

    [Fact]
    public void DeadFloorKillsWhoWalksOntoIt()
    {
        var (a, b) = Pair("Join_HvsH_Room", "teambattle");
        using (a) using (b)
        {
            Assert.True(Screen(a, "Massage", "M_GameStart", 40));
            // Bob faces (60, 0) and walks (distance + 2) / 6 s, through that point.
            float d = Face(b, 60, 0);
            b.Type("key W " + ((d + 2) / 6).ToString(CultureInfo.InvariantCulture));
            // Bob is at 0 HP and sees the game-over message, while Alice keeps full HP.
            Assert.Matches(@"character Bob .*? hp 0/", b.Show("character"));
            Assert.True(Screen(b, "Massage", "M_GameOver", 5));
            Assert.Matches(@"character Alice .*? hp (\d+)/\1 at", a.Show("character"));
            // Within 8 s Bob is shown again as his own character at full HP.
            var until = DateTime.Now.AddSeconds(8);
            while (DateTime.Now < until && !Regex.IsMatch(b.Show("character"), @"character Bob .*? hp (\d+)/\1 at .*\(you\)")) Thread.Sleep(300);
            Assert.Matches(@"character Bob .*? hp (\d+)/\1 at .*\(you\)", b.Show("character"));
        }
    }
}
