/*
 * Checks the hero list, the hero detail and the skill, star and summon actions by clicking through
 * HeroPage and its child pages, then compares the page text with PlayManager.instance and
 * Play.Account. The list helpers find heroes by the names shown, so the tests do not depend on
 * where a hero sits in the list. The last four tests skip login and call HeroPage, NewHeroPage and
 * PlayManager directly with known numbers, pinning down the fight value, list-order and hero-exp
 * rules behind the page tests. Every test begins with Play.Start.
 */
using System.Collections.Generic;
using System.Linq;
using com.seltavio.bus.hero;
using com.seltavio.json;
using com.seltavio.kernel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Hero list and detail, skill up, star up and summon from souls against the server stand-in, and the hero rules they rest on.</summary>
public class HeroTests
{
    const string List = "HeroPage/HeroListPanel/HeroList/HeroContent";
    const string Main = "HeroPage/HeroDetailPanel/MainPanel";
    const string Skills = "HeroPage/HeroDetailPanel/Skill/SkillList/SkillContent";

    /// <summary>
    /// Reads the shown names in the order of the list's children, after a frame so the list has
    /// been rebuilt.
    /// </summary>
    static List<string> Names()
    {
        Play.Frames(1);
        return Driver.Find(List).transform.Cast<Transform>().Select(t => t.FindChild("HeroName").GetComponent<Text>().text).ToList();
    }

    static void ClickHero(string name)
    {
        // Finds the clone's index from its position in Names, so clicking works whatever order the
        // current filter gives.
        Driver.Click(List + "/HeroBtnItemPref(Clone)[" + Names().IndexOf(name) + "]");
    }

    /// <summary>
    /// Reads one text child of the i-th skill row.
    /// </summary>
    static string SkillRow(int i, string child) { return Play.Text(Skills + "/SkillOnePref(Clone)[" + i + "]/" + child); }

    [Fact]
    public void HeroListFiltersSortsAndShowsTheDetailTabs()
    {
        Play.Start();
        Play.LoginNew();
        Driver.Click("LeftMenu/Panel/Hero");
        // On a fresh account the order is Mage, Paladin, Knight, Archer, Rogue. This is the order
        // produced by the priority rule tested below in HeroFightSkillFightAndListPriority.
        Assert.Equal(new[] { "Mage", "Paladin", "Knight", "Archer", "Rogue" }, Names());
        // Archer (index 3) is not owned. Its row shows souls held over souls needed, 0/10, and is
        // drawn faded at alpha 0.38.
        Assert.Equal("0/10", Play.Text(List + "/HeroBtnItemPref(Clone)[3]/Info"));
        Assert.Equal(0.38f, Driver.Find(List + "/HeroBtnItemPref(Clone)[3]").GetComponent<Image>().color.a);
        Driver.Click("HeroPage/HeroListPanel/TypeSel/front");
        // The front, mid and back filters split the five heroes 3, 1 and 1, and each filter keeps
        // the same relative order.
        Assert.Equal(new[] { "Paladin", "Knight", "Rogue" }, Names());
        Driver.Click("HeroPage/HeroListPanel/TypeSel/mid");
        Assert.Equal(new[] { "Archer" }, Names());
        Driver.Click("HeroPage/HeroListPanel/TypeSel/back");
        Assert.Equal(new[] { "Mage" }, Names());
        Driver.Click("HeroPage/HeroListPanel/TypeSel/all");
        ClickHero("Knight");
        Assert.Equal("Knight", Play.Text(Main + "/HeroName"));
        Assert.Equal("1", Play.Text(Main + "/InfoPanel/lv"));
        Assert.Equal("0/99", Play.Text(Main + "/InfoPanel/exp"));
        Assert.Equal(HeroPage.getHeroFight(1).ToString(), Play.Text(Main + "/InfoPanel/fight"));
        // Knight holds 30 souls against 20 needed. The soul bar still reads 1, so its value is
        // capped at full.
        Assert.Equal("30/20", Play.Text(Main + "/soulNum"));
        Assert.Equal(1f, Driver.Find(Main + "/SoulBar").GetComponent<Slider>().value);
        Assert.Equal("Knight Strike\nlv.1", SkillRow(0, "SkillNameLv"));
        // The third skill has not been learned yet, so it is listed at lv.0.
        Assert.Equal("Knight Guard\nlv.0", SkillRow(2, "SkillNameLv"));
        Driver.Click("HeroPage/HeroDetailPanel/MainPanel/TypeSel/detail");
        // Each tab shows only its own panel, so every check also makes sure the previous panel was
        // hidden.
        Assert.True(Play.Active("HeroPage/HeroDetailPanel/Detial") && !Play.Active("HeroPage/HeroDetailPanel/Skill"));
        Assert.Contains("HP:", Play.Text("HeroPage/HeroDetailPanel/Detial/PropText"));
        Driver.Click("HeroPage/HeroDetailPanel/MainPanel/TypeSel/img");
        Assert.True(Play.Active("HeroPage/HeroDetailPanel/HeroImg") && !Play.Active("HeroPage/HeroDetailPanel/Detial"));
        Driver.Click("HeroPage/HeroDetailPanel/MainPanel/TypeSel/skill");
        Driver.Click(Skills + "/SkillOnePref(Clone)[1]/SkillIcon");
        // Clicking a skill icon opens a popup with the skill name, its level, and a description
        // that includes the level.
        Assert.Equal("Knight Burst lv.1", Play.Text("HeroPage/Panel/Panel/Title"));
        Assert.Equal("Major skill of Knight, level 1.\nDeals damage.", Play.Text("HeroPage/Panel/Panel/Text"));
    }

    [Fact]
    public void SkillUpRaisesTheLevelAndTakesTheShownCost()
    {
        Play.Start();
        Play.LoginNew();
        Driver.Click("LeftMenu/Panel/Hero");
        ClickHero("Knight");
        // The skill row shows the next upgrade's cost, which is 100 at level 1.
        Assert.Equal("100", SkillRow(0, "Text"));
        Driver.Click(Skills + "/SkillOnePref(Clone)[0]/SkillUp");
        // The level and money change only after the reply, and the extra frame lets the row
        // redraw.
        Play.Reply();
        Play.Frames(1);
        Assert.Equal("Knight Strike\nlv.2", SkillRow(0, "SkillNameLv"));
        Assert.Equal(49900, PlayManager.instance.getMoeny());
        Assert.Equal(Play.Account.getMoeny(), PlayManager.instance.getMoeny());
        Assert.Equal("49900", Play.Text("TopMenu/MoneyPanel/Text"));
        Driver.Click(Skills + "/SkillOnePref(Clone)[0]/SkillUp");
        Play.Reply();
        Play.Frames(1);
        // The second upgrade costs 200, so money goes from 49900 to 49700.
        Assert.Equal(49700, Play.Account.getMoeny());
        Assert.Equal(Play.Account.getMoeny(), PlayManager.instance.getMoeny());
        Driver.Click(Skills + "/SkillOnePref(Clone)[0]/SkillUp");
        // The third try is refused on the client with "skill max!". The test awaits no reply here.
        Assert.Equal("skill max!", Play.ErrorText);
    }

    [Fact]
    public void StarUpThroughTheConfirmUntilStarMax()
    {
        Play.Start();
        Play.LoginNew();
        Driver.Click("LeftMenu/Panel/Hero");
        ClickHero("Knight");
        Driver.Click(Main + "/StarUpBtn");
        // Star up asks for confirmation first. The confirm text lists the gold cost, 400 for 1 → 2
        // stars.
        Assert.Equal("Raise Knight to 2 stars? Cost: Gold 400 ", Play.Text("ConfirmPage/Panel/Content"));
        Driver.Click("ConfirmPage/Panel/OkBtn");
        Play.Reply();
        Play.Frames(1);
        Assert.Equal(2, ((HeroInfo)PlayManager.instance.heroTabel[1]).heroStar);
        Assert.Equal(2, ((HeroInfo)Play.Account.heroTabel[1]).heroStar);
        Assert.Equal(2, Driver.Find(Main + "/StarList").transform.childCount);
        // Going to 2 stars used 20 of the 30 Knight souls (201) plus 400 gold, leaving 10 souls
        // and 49600 gold.
        Assert.Equal(10, PlayManager.instance.getItemCount(201));
        Assert.Equal(49600, PlayManager.instance.getMoeny());
        Driver.Click(Main + "/StarUpBtn");
        Driver.Click("ConfirmPage/Panel/OkBtn");
        // The 10 remaining souls are not enough for the next star. Play.Until waits until the
        // error text appears.
        Play.Until(() => !string.IsNullOrEmpty(Play.ErrorText));
        Assert.Equal("Not enough items.", Play.ErrorText);
        Play.CloseError();
        ((HeroInfo)PlayManager.instance.heroTabel[1]).heroStar = 5;
        Play.Page<HeroPage>().showHeroDeail(1);
        Driver.Click(Main + "/StarUpBtn");
        Assert.Equal("star max", Play.ErrorText);
    }

    [Fact]
    public void SummonFromSoulsOrShowWhereSoulsDrop()
    {
        Play.Start();
        Play.LoginNew();
        Driver.Click("LeftMenu/Panel/Hero");
        ClickHero("Mage");
        // Mage is not owned but has enough souls, so clicking it asks to summon instead of opening
        // the detail page.
        Assert.Equal("Summon Mage? Cost:", Play.Text("ConfirmPage/Panel/Content"));
        Driver.Click("ConfirmPage/Panel/OkBtn");
        Play.Reply();
        Assert.Equal("Mage", Play.Text("NewHeroPage/HeroImg/HeroName"));
        Assert.True(PlayManager.instance.heroTabel.Contains(3) && Play.Account.heroTabel.Contains(3));
        // Summoning adds hero 3 on both sides and uses up all of its souls (203).
        Assert.Equal(0, PlayManager.instance.getItemCount(203));
        Driver.Click("NewHeroPage/Button");
        ClickHero("Archer");
        // Archer is neither owned nor summonable, so clicking it opens the page that shows where
        // its souls drop.
        Assert.True(Play.Active("DropPage"));
        Assert.Equal("Archer Soul", Play.Text("DropPage/Panel/HeroName"));
        Assert.NotNull(Driver.Find("DropPage/Panel/HeroIcon").GetComponent<Image>().sprite);
        ClickHero("Knight");
        // For an owned hero the same drop page opens from GetSoulBtn on the detail panel.
        Driver.Click(Main + "/GetSoulBtn");
        Assert.Equal("Knight Soul", Play.Text("DropPage/Panel/HeroName"));
    }

    [Fact]
    public void HeroFightSkillFightAndListPriority()
    {
        Play.Start();
        PlayManager pm = PlayManager.instance;
        Assert.Equal(0, HeroPage.getSkillFight(null));
        // Skill fight is 0 for a missing skill and for a level-0 skill. Level 3 gives 12.
        Assert.Equal(0, HeroPage.getSkillFight(new HeroSkillJson { Level = 0 }));
        Assert.Equal(12, HeroPage.getSkillFight(new HeroSkillJson { Level = 3 }));
        NewHeroPage.addNewHero(1);
        // rank 1 {hp 100, atk 10} + level 1 {hp 60, atk 150} + star 1 {hp 40, atk 40}, atkspd 1; skills 2 + 2.
        Assert.Equal((int)(200 / 1f * 200 / 100f) + 4, HeroPage.getHeroFight(1));
        HeroPage page = Play.Page<HeroPage>();
        HeroConfigDao heroes = UIManager.findConfigDao<HeroConfigDao>();
        // List priority: an owned hero gets 1, a hero without enough souls gets 0, and a hero that
        // can be summoned gets int.MaxValue.
        Assert.Equal(1, page.getHeroPR(heroes.findByNo(1)));
        Assert.Equal(0, page.getHeroPR(heroes.findByNo(2)));
        pm.addItem(202, 10);
        // Adding 10 souls (202) makes hero 2 summonable, so it ranks above everything else.
        Assert.Equal(int.MaxValue, page.getHeroPR(heroes.findByNo(2)));
        List<HeroConfig> shown = new List<HeroConfig>();
        foreach (int h in new[] { 3, 1, 2, 4 }) page.sortAddHero(shown, heroes.findByNo(h));
        // Inserted in the order 3, 1, 2, 4, the list ends as 2, 1, 3, 4. Higher priority comes
        // first, and heroes 3 and 4, which tie, keep the order they were added in.
        Assert.Equal(new[] { 2, 1, 3, 4 }, shown.Select(c => c.heroNo).ToArray());
    }

    [Fact]
    public void HeroFightInfoAddsRankWornEquipmentLevelAndStar()
    {
        Play.Start();
        PlayManager pm = PlayManager.instance;
        NewHeroPage.addNewHero(2);
        FightInfoJson bare = pm.getHeroFightInfo(2);
        // With no equipment at rank 1, hp is the rank, level and star parts added together: 100 +
        // 60 + 40 = 200, and attack speed is 1.
        Assert.Equal(100 + 60 + 40, bare.hp);
        Assert.Equal(1, bare.atkspd);
        pm.equipInfo = "{\"list\":[1,3]}";
        pm.rank = 2;
        FightInfoJson worn = pm.getHeroFightInfo(2);
        // Wearing items 1 and 3 at rank 2 gives hp 200 + 20 + 60 + 60 + 40 = 380, plus a 5% attack
        // bonus checked to 6 decimal places.
        Assert.Equal(200 + 20 + 60 + 60 + 40, worn.hp);
        Assert.Equal(0.05, worn.atkPer, 6);
        ((HeroInfo)pm.heroTabel[2]).heroExp = 250;
        ((HeroInfo)pm.heroTabel[2]).heroStar = 3;
        // With exp 250 and 3 stars the expected hp is 200 + 80 + 80 + 120 = 480.
        Assert.Equal(200 + 80 + 80 + 120, pm.getHeroFightInfo(2).hp);
    }

    [Fact]
    public void HeroExpIsCappedAtTheTeamLevelAndGrantsSkillsOfEachLevelCrossed()
    {
        Play.Start();
        PlayManager pm = PlayManager.instance;
        NewHeroPage.addNewHero(1);
        HeroInfo hi = (HeroInfo)pm.heroTabel[1];
        // Team exp is 0, so hero exp is capped at 99 whatever is added. Reaching that cap grants 2
        // skills.
        pm.addHeroExp(150, 1);
        Assert.Equal(99, hi.heroExp);
        Assert.Equal(2, Utils.json2object<HeroSkillListJson>(hi.skillInfo).list.Count);
        pm.exp = 250;
        // With team exp set to 250 the cap becomes 299. Crossing levels grants skill 1003 at level
        // 1, after 1001 and 1002.
        pm.addHeroExp(500, 1);
        Assert.Equal(299, hi.heroExp);
        HeroSkillListJson skills = Utils.json2object<HeroSkillListJson>(hi.skillInfo);
        Assert.Equal(new[] { 1001, 1002, 1003 }, skills.list.Select(s => s.SkillNo).ToArray());
        Assert.Equal(1, skills.list[2].Level);
        pm.exp = 999;
        // Later exp gained with a higher cap does not grant the same skills again; the list stays
        // at 3.
        pm.addHeroExp(1, 1);
        Assert.Equal(3, Utils.json2object<HeroSkillListJson>(hi.skillInfo).list.Count);
    }
}
