using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Map, task page, team pick, battle and back against the server stand-in (the battle runs frames without waiting), and the rules under them.</summary>
public class AdventureTests
{
    /// <summary>
    /// The task detail panel under the adventure page.
    /// </summary>
    const string Task = "AdventurePage/TaskDesPanel";
    /// <summary>
    /// The result panel sits on the battle camera's canvas in scene 1, not under the scene 0
    /// Canvas.
    /// </summary>
    const string Result = "Main Camera/Canvas/ResultPanel";

    static void Star(int taskNo, int star)
    {
        PlayManager.instance.adventureTabel[taskNo] = new AdventureInfo { taskNo = taskNo, star = star };
        Play.Account.adventureTabel[taskNo] = new AdventureInfo { taskNo = taskNo, star = star };
    }

    /// <summary>From the map to scene 1 with the first heroes of the list picked.</summary>
    static void GoFight(int chapter, int taskNo, int heroes)
    {
        Driver.Click("MainScrollPage/MainScrollContent/Adventure");
        Driver.Click("MapPage/ChapterPanel/Maps/Map" + chapter + "/Panel/Task" + taskNo);
        Driver.Click(Task + "/GoBtn");
        // One frame runs before each pick, and each pick clicks the first hero entry in the list;
        // with heroes at 0 nothing is clicked and the fight starts with the page's default team,
        // which a later test shows as hero 8.
        for (int i = 0; i < heroes; i++)
        {
            Play.Frames(1);
            Driver.Click("GoFightPage/SelectHeroPanel/HeroList/HeroContent/OneHeroPref(Clone)");
        }
        Driver.Click("GoFightPage/SelectHeroPanel/Button");
        // Main Camera becoming active marks the battle scene as loaded.
        Play.Until(() => Play.Active("Main Camera"));
    }

    static string Outcome()
    {
        // 20000 is the longer limit for a whole battle; the result is win only if the Win panel is
        // the one shown.
        Play.Until(() => Play.Active(Result + "/Win") || Play.Active(Result + "/Fail"), 20000);
        return Play.Active(Result + "/Win") ? "win" : "fail";
    }

    [Fact]
    public void MapOpensAtTheNextTaskChapterAndLocksByTheRules()
    {
        Play.Start();
        Play.LoginNew();
        Driver.Click("MainScrollPage/MainScrollContent/Adventure");
        // A new account opens the map at chapter 1: Task1 is fully opaque, Task2 is dimmed to
        // alpha 0.658 as not yet open, and moving to the next chapter shows unlock!.
        Assert.True(Play.Active("MapPage/ChapterPanel/Maps/Map1"));
        Assert.False(Play.Active("MapPage/ChapterPanel/Maps/Map2"));
        Assert.False(Play.Active("MapPage/ChapterPanel/PreChapter"));
        Assert.Equal(1f, Driver.Find("MapPage/ChapterPanel/Maps/Map1/Panel/Task1").GetComponent<Image>().color.a);
        Assert.Equal(0.658f, Driver.Find("MapPage/ChapterPanel/Maps/Map1/Panel/Task2").GetComponent<Image>().color.a);
        Driver.Click("MapPage/ChapterPanel/NextChapter");
        Assert.Equal("unlock!", Play.ErrorText);
        Play.CloseError();
        // These stars come before the restart; the test sets them again after the new login, on
        // the account then in use.
        Star(1, 3);
        Star(2, 2);
        Play.Start();
        Play.LoginNew();
        Star(1, 3);
        Star(2, 2);
        Driver.Click("MainScrollPage/MainScrollContent/Adventure");
        // With task 1 at 3 stars and task 2 at 2, the map opens at chapter 2; Task3 is still
        // dimmed because a new account lacks the exp it needs, as the gating test shows with exp 0
        // and 100.
        Assert.True(Play.Active("MapPage/ChapterPanel/Maps/Map2"));
        Assert.Equal(0.658f, Driver.Find("MapPage/ChapterPanel/Maps/Map2/Panel/Task3").GetComponent<Image>().color.a);
        Driver.Click("MapPage/ChapterPanel/PreChapter");
        Assert.True(Play.Active("MapPage/ChapterPanel/Maps/Map1"));
        Driver.Click("MapPage/ChapterPanel/NextChapter");
        Assert.True(Play.Active("MapPage/ChapterPanel/Maps/Map2"));
        // Chapter 2 is the last map here, so NextChapter is hidden.
        Assert.False(Play.Active("MapPage/ChapterPanel/NextChapter"));
    }

    [Fact]
    public void TaskPageShowsTheTaskAndTheSweepPanelAtThreeStars()
    {
        Play.Start();
        Play.LoginNew();
        Driver.Click("MainScrollPage/MainScrollContent/Adventure");
        Driver.Click("MapPage/ChapterPanel/Maps/Map1/Panel/Task1");
        Play.Frames(1);
        // Task 1's title, description and stamina cost of 6 come from the tables; the sweep panel
        // stays hidden below three stars.
        Assert.Equal("Forest Edge", Play.Text(Task + "/Title"));
        Assert.Equal("Slimes block the road.\nClear them.", Play.Text(Task + "/Des"));
        Assert.Equal("6", Play.Text(Task + "/tili"));
        Assert.Equal("0 / 10", Play.Text(Task + "/leaveText"));
        Assert.Equal("lv.1", Play.Text(Task + "/EnmeyPanel/HeroIconPref(Clone)/Text"));
        Assert.Equal(4, Driver.Find(Task + "/DropPanel").transform.childCount);
        Assert.False(Play.Active(Task + "/Panel"));
        // After Star(1, 3) the page is redrawn and a frame runs, then three stars and a sweep of
        // 100 Gold show.
        Star(1, 3);
        Play.Page<AdventurePage>().setAdventurePage(1);
        Play.Frames(1);
        Assert.Equal(3, Driver.Find(Task + "/StarList").transform.childCount);
        Assert.Equal("Gold", Play.Text(Task + "/Panel/itemName"));
        Assert.Equal("100", Play.Text(Task + "/Panel/SweepNum"));
    }

    [Fact]
    public void PickingHeroesShowsTeamPowerAndFightLoadsTheBattle()
    {
        Play.Start();
        Play.LoginNew();
        // Hero 3 is added on both sides so that client and server both own it.
        NewHeroPage.addNewHero(3);
        Play.Account.heroTabel[3] = PlayManager.instance.heroTabel[3];
        Driver.Click("MainScrollPage/MainScrollContent/Adventure");
        Driver.Click("MapPage/ChapterPanel/Maps/Map1/Panel/Task1");
        Driver.Click(Task + "/GoBtn");
        Assert.Equal("0", Play.Text("GoFightPage/SelectHeroPanel/NumPanel/FightNum"));
        // The back filter leaves one of the two heroes. It is picked, the filter is reset to all
        // and the first entry is picked again, giving a team of heroes 1 and 3 whose power is the
        // sum of their two fight values.
        Driver.Click("GoFightPage/SelectHeroPanel/TypeSel/back");
        Play.Frames(1);
        Assert.Equal(1, Driver.Find("GoFightPage/SelectHeroPanel/HeroList/HeroContent").transform.childCount);
        Driver.Click("GoFightPage/SelectHeroPanel/HeroList/HeroContent/OneHeroPref(Clone)");
        Driver.Click("GoFightPage/SelectHeroPanel/TypeSel/all");
        Play.Frames(1);
        Driver.Click("GoFightPage/SelectHeroPanel/HeroList/HeroContent/OneHeroPref(Clone)");
        Play.Frames(1);
        Assert.Equal((HeroPage.getHeroFight(1) + HeroPage.getHeroFight(3)).ToString(), Play.Text("GoFightPage/SelectHeroPanel/NumPanel/FightNum"));
        Assert.Equal(2, Driver.Find("GoFightPage/SelectHeroPanel/ChosedPanel").transform.childCount);
        // Clicking the second chosen entry removes it, and the team sent is 1, so that entry was
        // hero 3.
        Driver.Click("GoFightPage/SelectHeroPanel/ChosedPanel/OneHeroPref(Clone)[1]");
        Play.Frames(1);
        Assert.Equal(1, Driver.Find("GoFightPage/SelectHeroPanel/ChosedPanel").transform.childCount);
        int tili = Play.Account.tili;
        // Fighting costs the task's 6 stamina on the server and hides Canvas.
        Driver.Click("GoFightPage/SelectHeroPanel/Button");
        Play.Until(() => Play.Active("Main Camera"));
        Assert.False(Play.Active("Canvas"));
        Assert.Equal(tili - 6, Play.Account.tili);
        Assert.Equal("1", PlayManager.instance.heros);
        // The battle holds one hero per camp, 0 for the player and 1 for the enemy.
        Play.Until(() => TestCreate.instance != null && TestCreate.instance.heros.Count == 2);
        Assert.Equal(0, TestCreate.instance.heros[0].camp);
        Assert.Equal(1, TestCreate.instance.heros[1].camp);

        Play.Start();
        Play.LoginNew();
        // With no pick at all a battle still starts, with hero 8 as the team.
        GoFight(1, 1, 0);
        Play.Until(() => TestCreate.instance != null && TestCreate.instance.heros.Count == 2);
        Assert.Equal(8, TestCreate.instance.heros[0].heroConfig.heroNo);
        Assert.Equal("8", PlayManager.instance.heros);
    }

    [Fact]
    public void BattleRunsToAWinOrALossAndSendsTheResult()
    {
        Play.Start();
        Play.LoginNew();
        // Engine errors are cleared here and must be empty at the end of each battle.
        Engine.Errors.Clear();
        GoFight(1, 1, 1);
        Play.Until(() => TestCreate.instance.heros.Count == 2);
        Assert.False(Play.Active("Main Camera/Canvas/loadBar"));
        // Once both heroes exist, the load bar is full and hidden.
        Assert.Equal(1f, CameraControll.instance.loadBar.value);
        Hero knight = TestCreate.instance.heros[0], slime = TestCreate.instance.heros[1];
        Vector3 start = knight.transform.position;
        Play.Until(() => knight.transform.position != start);
        // The extra point of energy goes past full, and the skill bar still reads 1 because the
        // slider value is held within 0..1.
        Play.Until(() => knight.canAct(), 20000);
        knight.nowEnegry++;
        Assert.True(knight.canAct());
        Slider bar = Driver.Find("Main Camera/Canvas/SkillBtns/Skill0/Slider").GetComponent<Slider>();
        Assert.Equal(1f, bar.value);
        Vector3 near = slime.transform.position;
        // Moving the slime 30 units away on z makes canAct false, so canAct also depends on the
        // distance to the enemy; the slime is then put back.
        slime.transform.position = near + new Vector3(0, 0, 30);
        Assert.False(knight.canAct());
        slime.transform.position = near;
        int hp = slime.hp;
        // actSkill 0 is sent as a message to Main Camera: it spends all energy, empties the bar,
        // starts the major skill and shows the mask camera.
        Driver.Call("Main Camera", "actSkill", 0);
        Assert.Equal(0, knight.nowEnegry);
        Assert.Equal(0f, bar.value);
        Assert.True(knight.nowSkill.isMajor);
        Assert.True(CameraControll.s_maskCamera.activeInHierarchy);
        Play.Until(() => slime.hp < hp);
        // The win shows 3 stars, the title and the team text Knight with a trailing space, and
        // both sides record 3 stars for task 1.
        Assert.Equal("win", Outcome());
        Assert.Equal("Forest Edge", Play.Text(Result + "/Win/Title"));
        Assert.Equal(3, Driver.Find(Result + "/Win/StarList").transform.childCount);
        Assert.Equal("Knight ", Play.Text(Result + "/Win/Team"));
        Assert.Equal(3, ((AdventureInfo)Play.Account.adventureTabel[1]).star);
        Assert.Equal(3, ((AdventureInfo)PlayManager.instance.adventureTabel[1]).star);
        Play.Frames(90);
        Assert.Equal(Play.Account.dropCounts[Array.IndexOf(Play.Account.dropItems, 1)].ToString(), Play.Text("Main Camera/Canvas/moneyNum"));
        Assert.Empty(Engine.Errors);

        Play.Start();
        Play.LoginNew();
        foreach (int h in new[] { 2, 3 })
        {
            // Heroes 2 and 3 join both sides, and task 3 at 3 stars and exp 200 are set before the
            // three-hero fight at task 4 in chapter 2.
            NewHeroPage.addNewHero(h);
            Play.Account.heroTabel[h] = PlayManager.instance.heroTabel[h];
        }
        Star(3, 3);
        PlayManager.instance.exp = Play.Account.exp = 200;
        GoFight(2, 4, 3);
        HashSet<string> cast = new HashSet<string>();
        bool shipHit = false;
        // Each checked frame records the type names of live skills and whether a YouLingChuan
        // skill has hit an enemy-camp hero below full hp; the wait ends on the Fail panel.
        Play.Until(() =>
        {
            foreach (Skill s in TestCreate.instance.skills) if (s != null) cast.Add(s.GetType().Name);
            shipHit |= TestCreate.instance.skills.Any(s => s is YouLingChuan && s.hits.Any(h => h.camp == 1 && h.hp < h.maxHp));
            return Play.Active(Result + "/Fail");
        }, 20000);
        // All three skill kinds must have been cast, and the lost task gets no record on the
        // server.
        Assert.Equal(new[] { "GenZongDan", "Hit", "YouLingChuan" }, cast.OrderBy(n => n).ToArray());
        Assert.True(shipHit);
        Assert.Equal("Dragon Den", Play.Text(Result + "/Fail/Title"));
        Assert.False(Play.Account.adventureTabel.Contains(4));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BackFromBattleRestoresSceneZeroWithTheRewards()
    {
        Play.Start();
        Play.LoginNew();
        Driver.Click("LeftMenu/Panel/Bag");
        int[] items;
        int battles = 0;
        do
        {
            Assert.True(battles++ < 12, "the server never dropped the hero");
            PlayManager.instance.tili = Play.Account.tili = 55;
            GoFight(1, 1, battles == 1 ? 1 : 0);
            Assert.Equal("win", Outcome());
            items = Play.Account.dropItems;
            Driver.Click(Result + "/BackBtn");
            // Back needs Canvas and TopMenu again, and then two more frames run before the checks.
            Play.Until(() => Play.Active("Canvas") && Play.Page<TopMenu>() != null);
            Play.Frames(2);
        } while (!items.Contains(108));
        Assert.True(Play.Active("MainScrollPage/MainScrollContent/Call"));
        Assert.False(Play.Active("LoginPage"));
        // Every dropped item except 108 must show the same count on client and server; 108 shows
        // up instead as hero 8, Rogue, on the new hero page and in both hero tables.
        foreach (int item in items.Where(i => i != 108)) Assert.Equal(Play.Account.getItemCount(item), PlayManager.instance.getItemCount(item));
        Assert.Equal(Play.Account.getMoeny().ToString(), Play.Text("TopMenu/MoneyPanel/Text"));
        Assert.Equal(Play.Account.tili + "/55", Play.Text("TopMenu/TiliPanel/Text"));
        Assert.Equal("Rogue", Play.Text("NewHeroPage/HeroImg/HeroName"));
        Assert.True(PlayManager.instance.heroTabel.Contains(8) && Play.Account.heroTabel.Contains(8));
    }

    [Fact]
    public void AdventureGatingChapterUnlockAndLastMap()
    {
        Play.Start();
        PlayManager pm = PlayManager.instance;
        // Task 1 is open from the start, and task 2 opens only once task 1 has a record; two stars
        // are enough.
        Assert.True(pm.checkCanAdv(1));
        Assert.False(pm.checkCanAdv(2));
        Assert.False(pm.isChapterUnLock(2));
        Assert.True(pm.isChapterUnLock(1));
        Assert.Equal(1, pm.getLastMap());
        pm.adventureTabel[1] = new AdventureInfo { taskNo = 1, star = 2 };
        Assert.True(pm.checkCanAdv(2));
        pm.adventureTabel[2] = new AdventureInfo { taskNo = 2, star = 3 };
        // Chapter 2 unlocks and becomes the last map once task 2 has 3 stars.
        Assert.True(pm.isChapterUnLock(2));
        Assert.Equal(2, pm.getLastMap());
        // Task 3 also needs exp: it is closed at 0 and open at 100.
        Assert.False(pm.checkCanAdv(3));
        pm.exp = 100;
        Assert.True(pm.checkCanAdv(3));
        // Task 4 counts as open once it has its own record, even though task 3 has none, and the
        // last map stays 2.
        pm.adventureTabel[4] = new AdventureInfo { taskNo = 4, star = 2 };
        Assert.True(pm.checkCanAdv(4));
        Assert.Equal(2, pm.getLastMap());
    }

    [Fact]
    public void AStarGoesAroundABlockedCellFromStartToGoal()
    {
        // The grid has 19 rows of 10 columns, with cell y*10+x; findPath takes start x and y, then
        // goal x and y, so (1,1) is cell 11 and (3,1) is cell 13.
        int[] map = new int[19 * 10];
        // Column 2 is blocked in rows 0 to 2, so the path must dip to row 3 to get around.
        map[1 * 10 + 2] = 1;
        map[0 * 10 + 2] = 1;
        map[2 * 10 + 2] = 1;
        int[] path = AStar.findPath(map, 19, 10, 1, 1, 3, 1);
        Assert.Equal(1 * 10 + 1, path[0]);
        Assert.Equal(1 * 10 + 3, path[path.Length - 1]);
        for (int i = 0; i < path.Length; i++)
        {
            Assert.NotEqual(1, map[path[i]]);
            // Every step moves to one of the eight neighbours, and no step enters a blocked cell.
            if (i > 0) Assert.True(Math.Abs(path[i] % 10 - path[i - 1] % 10) <= 1 && Math.Abs(path[i] / 10 - path[i - 1] / 10) <= 1);
        }
        Assert.Contains(path, p => p / 10 == 3);
        Assert.Equal(new[] { 0, 1 }, AStar.findPath(new int[19 * 10], 19, 10, 0, 0, 1, 0));
        // The cost counts 1 for a straight step and 1.4 for a diagonal one, which checks that the
        // path is a shortest one.
        Func<int[], double> cost = p => Enumerable.Range(1, p.Length - 1).Sum(i => p[i] % 10 == p[i - 1] % 10 || p[i] / 10 == p[i - 1] / 10 ? 1 : 1.4);
        int[] wall = new int[19 * 10];
        // The wall fills column 4 from row 2 to 12. From (1,7) to (7,7) the best way goes round an
        // end at row 1 or 13, with 3 diagonals and 3 straight steps each way: 7.2 + 7.2 = 14.4.
        for (int y = 2; y <= 12; y++) wall[y * 10 + 4] = 1;
        Assert.Equal(14.4, cost(AStar.findPath(wall, 19, 10, 1, 7, 7, 7)), 3);
        int[] rocks = new int[19 * 10];
        // The rocks at cells 98, 146 and 147 leave the ideal cost from (8,16) to (4,7) unchanged:
        // 4 diagonals and 5 straight steps, 5.6 + 5 = 10.6.
        rocks[98] = rocks[146] = rocks[147] = 1;
        Assert.Equal(10.6, cost(AStar.findPath(rocks, 19, 10, 8, 16, 4, 7)), 3);
    }

    [Fact]
    public void EndScoresStarsBySurvivorsAndDropBoxCountsChests()
    {
        Play.Start();
        // The battle camera is built by hand, and each round adds a fresh TestCreate and makes it
        // the instance.
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraControll>();
        int[] stars = new int[3];
        // Two heroes with hp 0,0, then 50,0, then 50,50: none, one and two survivors give 0, 2 and
        // 3 stars.
        int[][] alive = { new[] { 0, 0 }, new[] { 50, 0 }, new[] { 50, 50 } };
        for (int k = 0; k < 3; k++)
        {
            TestCreate t = cam.AddComponent<TestCreate>();
            TestCreate.instance = t;
            PlayManager.instance.heros = "1,2";
            foreach (int hp in alive[k])
            {
                Hero h = new GameObject("hero").AddComponent<Hero>();
                h.camp = 0;
                h.hp = hp;
                t.heros.Add(h);
            }
            // The effects list holds one live effect and a null; End must pass over the null, and
            // after one engine frame the effect's object is destroyed.
            GameObject eff = new GameObject("eff");
            t.effects.Add(eff.AddComponent<LoseHp>());
            t.effects.Add(null);
            t.End();
            stars[k] = t.curStar;
            Engine.Frame(0);
            Assert.True(eff == null);
        }
        Assert.Equal(new[] { 0, 2, 3 }, stars);
        TestCreate d = TestCreate.instance;
        // Three kinds with counts 200, 5 and 3 give five drop objects, the first carrying all 200
        // and the last 1, and handerDrop is scheduled.
        d.dropBox(Vector3.zero, new[] { 1, 0, 501 }, new[] { 200, 5, 3 });
        Assert.Equal(5, d.dropItems.Count);
        Assert.Equal(200, d.dropItems[0].addCount);
        Assert.Equal(1, d.dropItems[4].addCount);
        Assert.True(d.IsInvoking("handerDrop"));
    }

    [Fact]
    public void HeroListStringsAndSortingByPositionBand()
    {
        Play.Start();
        // Hero lists are joined with commas; null gives an empty string, and an empty string gives
        // an empty list.
        Assert.Equal("3,7", GoFightPage.HeroList2String(new List<int> { 3, 7 }));
        Assert.Equal("", GoFightPage.HeroList2String(null));
        Assert.Equal(new List<int> { 3, 7 }, GoFightPage.HeroString2List("3,7"));
        Assert.Empty(GoFightPage.HeroString2List(""));
        // Sorting 3,2,4,1 gives 1,4,2,3, an order set by the heroes' data rather than their
        // numbers.
        Assert.Equal(new List<int> { 1, 4, 2, 3 }, GoFightPage.sortHeroNos(new List<int> { 3, 2, 4, 1 }));
    }

    [Fact]
    public void CreateArgFillsEachArgumentClassInFieldOrder()
    {
        // Values are read in field order, reaching into nested fields: in HitArg the second to
        // fourth values fill pos, so 1.5 lands in pos.y.
        HitArg hit = (HitArg)Skill.createArg(typeof(HitArg), "atk1,0,1.5,0,fx/a,0.5,2,7,8");
        Assert.Equal(1.5f, hit.pos.y);
        Assert.Equal("fx/a", hit.resource);
        // An int array is read as a count followed by that many values: 2,7,8 gives 7 and 8, 1,9
        // gives 9, and a final 0 gives an empty array.
        Assert.Equal(new[] { 7, 8 }, hit.effs);
        GenZongDanArg g = (GenZongDanArg)Skill.createArg(typeof(GenZongDanArg), "a,1,2,0,1,0,s,0.3,4,5,0,1,0,r,8,0.5,0,0,0,b,0.5,2,3,1,9");
        Assert.Equal(5f, g.tssj);
        Assert.Equal("b", g.bombResource);
        Assert.Equal(3f, g.bombH);
        Assert.Equal(new[] { 9 }, g.effs);
        YouLingChuanArg y = (YouLingChuanArg)Skill.createArg(typeof(YouLingChuanArg), "a,1,1,0,1,0,s,0.3,0,0,0,1,0,r,6,8,1,2,3,4,0,0,0,b,0.5,2,2,0");
        Assert.Equal(8f, y.moveDistance);
        Assert.Equal(4f, y.checkH);
        Assert.Empty(y.effs);
        // A string field keeps its text as written, so hurt is 1.5 as text, and an empty value
        // gives an empty string.
        LoseHpArg l = (LoseHpArg)Skill.createArg(typeof(LoseHpArg), "1,1.5,2,0.2,0,1,1,1,0,0,0,,0,3,0,fx/h");
        Assert.Equal("1.5", l.hurt);
        Assert.Equal(2, l.time);
        Assert.Equal("", l.beforeResource);
        Assert.Equal(3f, l.Pos.y);
        Assert.Equal("fx/h", l.Resource);
    }
}
