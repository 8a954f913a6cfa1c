/*
 * Drives the bag, fragment and compose pages through clicks as a user would, then checks what the
 * page shows and the counts held by both PlayManager.instance and Play.Account. Each test starts
 * with Play.Start and Play.LoginNew, so each one begins from the same fresh account. An action
 * that goes to the server is followed by Play.Reply before anything is checked. The last test
 * calls PlayManager and ConfirmPage directly to pin down the team-exp and cost-text rules that the
 * page tests depend on.
 */
using com.seltavio.bus.hero;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Bag, selling, using items, fragments and compose against the server stand-in, and the bag and compose rules they rest on.</summary>
public class BagTests
{
    /// <summary>Clicks the grid cells as a user does until the detail shows the wanted item.</summary>
    static void ClickItem(string page, string name)
    {
        // Waits one frame so the grid has rebuilt after the last click before its children are
        // counted.
        Play.Frames(1);
        int n = Driver.Find(page + "/ItemListPanel/ItemList/ItemContent").transform.childCount;
        for (int i = 0; i < n; i++)
        {
            // Cells are clicked in grid order, and each click loads the detail panel, so the first
            // cell whose detail name matches ends the search.
            Driver.Click(page + "/ItemListPanel/ItemList/ItemContent/ItemPref(Clone)[" + i + "]");
            if (Play.Text(page + "/DetailPanel/ItemName") == name) return;
        }
        // Reached only when no cell shows the wanted name, so a missing item fails the test here
        // instead of at a later assertion.
        Assert.Fail(name + " not in the grid");
    }

    /// <summary>
    /// Counts the cells shown for the current type filter, waiting one frame first just as
    /// ClickItem does.
    /// </summary>
    static int Cells(string page)
    {
        Play.Frames(1);
        return Driver.Find(page + "/ItemListPanel/ItemList/ItemContent").transform.childCount;
    }

    [Fact]
    public void BagShowsItemsByTypeAndSellsPriceTimesCount()
    {
        Play.Start();
        Play.LoginNew();
        Driver.Click("LeftMenu/Panel/Bag");
        // The fresh account has 9 item kinds in all, split 2 equip, 3 soul and 4 consume, and 2 +
        // 3 + 4 = 9, so the three filters cover the whole bag.
        Assert.Equal(9, Cells("BagPage"));
        Driver.Click("BagPage/ItemListPanel/TypeSel/equip");
        Assert.Equal(2, Cells("BagPage"));
        Driver.Click("BagPage/ItemListPanel/TypeSel/soul");
        Assert.Equal(3, Cells("BagPage"));
        Driver.Click("BagPage/ItemListPanel/TypeSel/consume");
        Assert.Equal(4, Cells("BagPage"));
        Driver.Click("BagPage/ItemListPanel/TypeSel/all");
        // The filter is set back to all before the search, because Knight Soul is a soul item and
        // the consume filter would hide it.
        ClickItem("BagPage", "Knight Soul");
        Assert.Equal("Owned: 30", Play.Text("BagPage/DetailPanel/HavingText"));
        Assert.Equal("Souls of Knight.", Play.Text("BagPage/DetailPanel/Description/Text"));
        Assert.Equal("10", Play.Text("BagPage/DetailPanel/Sell/sellMoney"));
        Assert.Equal("Detail", Play.Text("BagPage/DetailPanel/Btn1/Text"));
        // Btn2 opens the sell view. The two adds and one subtract leave the amount at 2, which
        // shows that each button moves it by one from its starting value.
        Driver.Click("BagPage/DetailPanel/Btn2");
        Driver.Click("BagPage/SellView/SellPanel/AddBtn");
        Driver.Click("BagPage/SellView/SellPanel/AddBtn");
        Driver.Click("BagPage/SellView/SellPanel/SubBtn");
        Assert.Equal("2 / 30", Play.Text("BagPage/SellView/SellPanel/ComposeNumText"));
        // Sale value is unit price times amount: 10 × 2 = 20.
        Assert.Equal("20", Play.Text("BagPage/SellView/SellPanel/GetMoney/money"));
        Driver.Click("BagPage/SellView/SellPanel/Btn1");
        Play.Reply();
        // Knight Soul is item 201. Selling 2 of the 30 leaves 28, and gold rises from 50000 to
        // 50020. The test checks both PlayManager and Play.Account so the client copy and the
        // account agree.
        Assert.Equal(28, PlayManager.instance.getItemCount(201));
        Assert.Equal(50020, PlayManager.instance.getMoeny());
        Assert.Equal(50020, Play.Account.getMoeny());
        Assert.Equal("Owned: 28", Play.Text("BagPage/DetailPanel/HavingText"));
        Driver.Click("BagPage/DetailPanel/Btn2");
        Driver.Click("BagPage/SellView/SellPanel/MaxBtn");
        // MaxBtn sets the amount to everything owned, so the value becomes 28 × 10 = 280.
        Assert.Equal("280", Play.Text("BagPage/SellView/SellPanel/GetMoney/money"));
    }

    [Fact]
    public void UsingConsumablesAppliesEachEffect()
    {
        Play.Start();
        Play.LoginNew();
        PlayManager pm = PlayManager.instance;
        // Stamina is read after login so that later checks can be relative to it.
        int tili = pm.tili;
        Driver.Click("LeftMenu/Panel/Bag");
        ClickItem("BagPage", "Exp Scroll");
        Assert.Equal("Use", Play.Text("BagPage/DetailPanel/Btn1/Text"));
        Driver.Click("BagPage/DetailPanel/Btn1");
        Play.Reply();
        // The Exp Scroll adds 100 team exp. That crosses one level, and crossing a level adds that
        // level's stamina cap, which is 60 at level 1, so stamina rises by 60.
        Assert.Equal(100, pm.exp);
        Assert.Equal(tili + 60, pm.tili);
        Assert.Equal(Play.Account.tili, pm.tili);
        // Using an item closes the detail panel, so each following item has to be clicked again.
        Assert.False(Play.Active("BagPage/DetailPanel"));
        ClickItem("BagPage", "Stamina Potion");
        Driver.Click("BagPage/DetailPanel/Btn1");
        Play.Reply();
        // The Stamina Potion adds 20 on top of the earlier 60.
        Assert.Equal(tili + 80, pm.tili);
        // The top bar shows stamina over the cap of 60 even when the current value is above it.
        Assert.Equal((tili + 80) + "/60", Play.Text("TopMenu/TiliPanel/Text"));
        ClickItem("BagPage", "Gift Bag");
        Driver.Click("BagPage/DetailPanel/Btn1");
        Play.Reply();
        // Opening the Gift Bag lists what it gave in the confirm text: Gold 500, which takes money
        // from 50000 to 50500, and Diamond 10.
        Assert.Equal("Used Gift Bag x1, got: Gold 500  Diamond 10 ", Play.Text("ConfirmPage/Panel/Content"));
        Assert.Equal(50500, pm.getMoeny());
        Assert.Equal(Play.Account.getDiamonds(), pm.getDiamonds());
        Driver.Click("ConfirmPage/Panel/OkBtn");
        Assert.False(Play.Active("ConfirmPage"));
        ClickItem("BagPage", "Hero Exp Book");
        Driver.Click("BagPage/DetailPanel/Btn1");
        // The Hero Exp Book needs a hero chosen, so it opens a hero picker instead of being used
        // right away.
        Assert.True(Play.Active("BagPage/UseForHeroView"));
        string hero = "BagPage/UseForHeroView/UseForHeroList/HeroList/HeroContent/useForHeroItem(Clone)";
        Play.Frames(1);
        Assert.Equal("Knight", Play.Text(hero + "/HeroName"));
        Driver.Click(hero);
        Play.Reply();
        Play.Frames(1);
        // One book gives 50 hero exp to hero 1. The exp bar then shows 50 out of the level-1 limit
        // of 99, checked to 4 decimal places.
        Assert.Equal(50, ((HeroInfo)pm.heroTabel[1]).heroExp);
        Assert.Equal(50, ((HeroInfo)Play.Account.heroTabel[1]).heroExp);
        Assert.Equal(50f / 99, Driver.Find(hero + "/ExpBar").GetComponent<Slider>().value, 4);
        Driver.Click(hero);
        // The account had one book, so the second use is refused with an error.
        Assert.Equal("Not enough Hero Exp Book.", Play.ErrorText);
    }

    [Fact]
    public void FragmentsShowDetailSellAndOpenCompose()
    {
        Play.Start();
        Play.LoginNew();
        Driver.Click("LeftMenu/Panel/Frag");
        // The fragment page lists only fragments. The fresh account has 2, and both pass the equip
        // filter.
        Assert.Equal(2, Cells("FragPage"));
        Driver.Click("FragPage/ItemListPanel/TypeSel/equip");
        Assert.Equal(2, Cells("FragPage"));
        ClickItem("FragPage", "Sword Fragment");
        Assert.Equal("Owned: 12", Play.Text("FragPage/DetailPanel/HavingText"));
        // For a fragment, Btn1 reads Compose where the bag showed Use or Detail.
        Assert.Equal("Compose", Play.Text("FragPage/DetailPanel/Btn1/Text"));
        Driver.Click("FragPage/DetailPanel/Btn2");
        // Confirming the sell view right away sells its starting amount of 1. Sword Fragment (501)
        // goes from 12 to 11 and gold rises by its price of 5.
        Driver.Click("FragPage/SellView/SellPanel/Btn1");
        Play.Reply();
        Assert.Equal(11, PlayManager.instance.getItemCount(501));
        Assert.Equal(50005, Play.Account.getMoeny());
        Assert.Equal(50005, PlayManager.instance.getMoeny());
        Driver.Click("FragPage/DetailPanel/Btn1");
        Assert.True(Play.Active("ComposePage"));
        Assert.Equal("Compose Sword", Play.Text("ComposePage/Panel/Title"));
        // The compose page shows fragments owned over fragments needed per craft: 11 over 5.
        Assert.Equal("11/5", Play.Text("ComposePage/Panel/FragText"));
    }

    [Fact]
    public void ComposeMakesTheItemOrRefusesWithTooFew()
    {
        Play.Start();
        Play.LoginNew();
        Driver.Click("LeftMenu/Panel/Frag");
        ClickItem("FragPage", "Sword Fragment");
        Driver.Click("FragPage/DetailPanel/Btn1");
        // With 12 fragments at 5 each, at most 12 / 5 = 2 swords can be made, so the second add
        // reaches the limit of 2.
        Driver.Click("ComposePage/Panel/AddBtn");
        Driver.Click("ComposePage/Panel/AddBtn");
        Assert.Equal("2 / 2", Play.Text("ComposePage/Panel/ComposeNumText"));
        // Cost grows with the amount: 2 crafts cost 200, so 100 gold each.
        Assert.Equal("200", Play.Text("ComposePage/Panel/CostNumText"));
        Driver.Click("ComposePage/Panel/SubBtn");
        Driver.Click("ComposePage/Panel/SubBtn");
        // Two subtracts from 2 stop at 1, so the amount never goes below 1 while a craft is
        // possible.
        Assert.Equal("1 / 2", Play.Text("ComposePage/Panel/ComposeNumText"));
        Driver.Click("ComposePage/Panel/MaxBtn");
        Driver.Click("ComposePage/Panel/Btn");
        Play.Reply();
        // Max then crafts 2 swords. Sword (301) goes from 1 to 3, fragments go from 12 to 12 − 10
        // = 2, and gold goes from 50000 to 49800.
        Assert.Equal(3, PlayManager.instance.getItemCount(301));
        Assert.Equal(2, PlayManager.instance.getItemCount(501));
        Assert.Equal(49800, PlayManager.instance.getMoeny());
        Assert.Equal(49800, Play.Account.getMoeny());
        Assert.Equal("49800", Play.Text("TopMenu/MoneyPanel/Text"));
        Assert.Equal(3, Play.Account.getItemCount(301));
        Driver.Click("LeftMenu/Panel/Team");
        Driver.Click("TeamPage/DetailPanel/EquipPanel/Equip3");
        // Equip slot 3 on the team page opens the compose page for its item, the Helm.
        Assert.Equal("Compose Helm", Play.Text("ComposePage/Panel/Title"));
        Assert.Equal("Not enough to compose.", Play.Text("ComposePage/Panel/Btn/Text"));
        // Without enough fragments the limit is 0, so the amount shows 0 / 0 and the button text
        // turns into the refusal.
        Assert.Equal("0 / 0", Play.Text("ComposePage/Panel/ComposeNumText"));
        Driver.Click("ComposePage/Panel/MaxBtn");
        // With nothing to craft, even MaxBtn leaves the cost as "-".
        Assert.Equal("-", Play.Text("ComposePage/Panel/CostNumText"));
        Driver.Click("ComposePage/Panel/Btn");
        // No reply is awaited. Three frames pass, and the Helm (303) count still being 0 in both
        // places shows the click sent nothing.
        Play.Frames(3);
        Assert.Equal(0, PlayManager.instance.getItemCount(303));
        Assert.Equal(0, Play.Account.getItemCount(303));
    }

    [Fact]
    public void TeamExpAddsTheTiliMaxOfEachLevelCrossedAndCostTextListsItems()
    {
        Play.Start();
        PlayManager pm = PlayManager.instance;
        // These calls skip login, so team exp starts from zero. 50 exp crosses no level and adds
        // no stamina.
        pm.addTeamExp(50);
        Assert.Equal(0, pm.tili);
        pm.addTeamExp(260);
        // Another 260 makes 310 in all, which crosses three levels and adds the stamina caps of
        // levels 1, 2 and 3: 60 + 65 + 70 = 195, ending at level 4.
        Assert.Equal(60 + 65 + 70, pm.tili);
        Assert.Equal(4, pm.getTeamExpConfig().level);
        ConfirmPage confirm = Play.Page<ConfirmPage>();
        // Each entry becomes a space, its name, two spaces and its count, with item 1 named Gold.
        // That gives " Gold 5  Sword 2 ".
        Assert.Equal(" Gold 5  Sword 2 ", confirm.getItemCost("{\"list\":[{\"ItemNo\":1,\"ItemCount\":5},{\"ItemNo\":301,\"ItemCount\":2}]}"));
        // Both an empty list and text that is not JSON give an empty string instead of an error.
        Assert.Equal("", confirm.getItemCost("{\"list\":[]}"));
        Assert.Equal("", confirm.getItemCost("not json"));
    }
}
