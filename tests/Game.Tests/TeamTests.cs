/*
 * Opens the team page for a logged-in account, checks rank, stats and equipment slots, ranks up
 * through the confirm dialog against the in-process server, and wears an item. The last test calls
 * PlayManager.getTeamFightAdd and TeamPage.equipClick directly. Worn equipment is kept as a JSON
 * string such as {"list":[1]} on both the client and the account, and tests write both sides to
 * start from a known state.
 */
using com.seltavio.json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The team page, rank up and wearing equipment against the server stand-in, and the team rules they rest on.</summary>
public class TeamTests
{
    const string Info = "TeamPage/DetailPanel/InfoPanel";
    const string Slots = "TeamPage/DetailPanel/EquipPanel";

    /// <summary>
    /// Reads a slot image's alpha: the asserts expect 1 for a worn slot and 0.38 for an empty one.
    /// </summary>
    static float Alpha(int slot) { return Driver.Find(Slots + "/Equip" + slot).GetComponent<Image>().color.a; }

    [Fact]
    public void TeamPageShowsTheTeamAndRanksUpUntilRankMax()
    {
        Play.Start();
        string user = Play.LoginNew();
        // Slot 2 is marked worn on both sides before the page opens, so its alpha reads 1 and hp
        // shows 140.
        PlayManager.instance.equipInfo = "{\"list\":[2]}";
        Play.Account.equipInfo = PlayManager.instance.equipInfo;
        Driver.Click("LeftMenu/Panel/Team");
        Assert.Equal("Bronze", Play.Text("TeamPage/DetailPanel/EquipTitle/Text"));
        Assert.Equal("1", Play.Text(Info + "/lv"));
        Assert.Equal("1", Play.Text(Info + "/rank"));
        Assert.Equal("0/99", Play.Text(Info + "/exp"));
        Assert.Equal("Nick" + user, Play.Text(Info + "/nickname"));
        Assert.Equal("140", Play.Text(Info + "/hpAdd"));
        Assert.Equal("Helm", Play.Text(Slots + "/Equip3/Text"));
        Assert.Equal(1f, Alpha(2));
        Assert.Equal(0.38f, Alpha(1));
        Driver.Click("TeamPage/DetailPanel/RankUpBtn");
        Assert.Equal("Rank up? Cost: Gold 1000 ", Play.Text("ConfirmPage/Panel/Content"));
        Driver.Click("ConfirmPage/Panel/OkBtn");
        Play.Reply();
        Assert.Equal("Silver", Play.Text("TeamPage/DetailPanel/EquipTitle/Text"));
        Assert.Equal("2", Play.Text(Info + "/rank"));
        // Ranking up clears equipInfo on the account, so slot 2 goes back to 0.38. Gold drops from
        // 50000 by the cost of 1000.
        Assert.Equal(0.38f, Alpha(2));
        Assert.Equal(49000, PlayManager.instance.getMoeny());
        Assert.Equal(49000, Play.Account.getMoeny());
        Assert.Equal("", Play.Account.equipInfo);
        Driver.Click("TeamPage/DetailPanel/RankUpBtn");
        Driver.Click("ConfirmPage/Panel/OkBtn");
        Play.Reply();
        Assert.Equal(3, Play.Account.rank);
        // Rank 3 is the highest rank, so this click refuses with an error before any confirm page.
        Driver.Click("TeamPage/DetailPanel/RankUpBtn");
        Assert.Equal("rank max", Play.ErrorText);
    }

    [Fact]
    public void WearingEquipmentLightsTheSlotOrOpensCompose()
    {
        Play.Start();
        Play.LoginNew();
        Driver.Click("LeftMenu/Panel/Team");
        Driver.Click(Slots + "/Equip1");
        Assert.Equal("Sword", Play.Text("TeamPage/EquipView/Equip/ItemName"));
        Assert.Equal("Owned: 1", Play.Text("TeamPage/EquipView/Equip/HavingText"));
        Driver.Click("TeamPage/EquipView/Equip/Btn");
        Play.Reply();
        Assert.Equal(1f, Alpha(1));
        Assert.Equal("120", Play.Text(Info + "/hpAdd"));
        Assert.Equal("15", Play.Text(Info + "/atkAdd"));
        // Wearing uses up the single owned item 301 (1 to 0) and records slot 1 in the account's
        // equipInfo; slot 1 adds 20 hp and 5 atk.
        Assert.Equal(0, PlayManager.instance.getItemCount(301));
        Assert.Equal("{\"list\":[1]}", Play.Account.equipInfo);
        Assert.False(Play.Active("TeamPage/EquipView"));
        // Slot 3 has no owned item, so clicking it opens ComposePage for Helm instead.
        Driver.Click(Slots + "/Equip3");
        Assert.True(Play.Active("ComposePage"));
        Assert.Equal("Compose Helm", Play.Text("ComposePage/Panel/Title"));
    }

    [Fact]
    public void TeamBonusResolvesWornSlotsAtTheCurrentRankAndWornSlotsAreIgnored()
    {
        Play.Start();
        PlayManager pm = PlayManager.instance;
        pm.equipInfo = "";
        // An empty string parses to an empty list, and rank 1 alone gives 100 hp.
        Assert.Empty(pm.getEquipInfoJson().list);
        FightInfoJson bare = pm.getTeamFightAdd();
        Assert.Equal(100, bare.hp);
        pm.equipInfo = "{\"list\":[1,6]}";
        FightInfoJson worn = pm.getTeamFightAdd();
        // Slots 1 and 6 add 20 and 120 hp, and 5 and 30 atk, to the rank's 100 hp and 10 atk.
        Assert.Equal(100 + 20 + 120, worn.hp);
        Assert.Equal(10 + 5 + 30, worn.atk);
        // At rank 3 the base hp becomes 300 while the worn bonuses stay the same, and atkPer is
        // 0.1.
        pm.rank = 3;
        Assert.Equal(300 + 20 + 120, pm.getTeamFightAdd().hp);
        Assert.Equal(0.1, pm.getTeamFightAdd().atkPer, 6);
        pm.rank = 1;
        // Item 306 is owned and slot 6 is already in equipInfo, so clicking slot 6 only records
        // the index and leaves the equip view closed. Slot 5 has no owned item and opens
        // ComposePage.
        pm.addItem(306, 1);
        TeamPage team = Play.Page<TeamPage>();
        team.equipView.SetActive(false);
        team.equipClick(6);
        Assert.False(team.equipView.activeInHierarchy);
        Assert.Equal(6, team.curEquipIndx);
        team.equipClick(5);
        Assert.True(Play.Active("ComposePage"));
    }
}
