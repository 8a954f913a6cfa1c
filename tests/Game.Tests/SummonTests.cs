/*
 * Exercises stamina and gold purchases, summons and the new-hero page through clicks against the
 * in-process server, checking that client fields and the server account agree. It then checks
 * PlayManager item rules and CallPage free-draw text directly. The first four tests log in a fresh
 * account; the last two only start the scene. Several tests write the same value into both
 * PlayManager.instance and Play.Account to put client and server into a limit or shortage state
 * before clicking.
 */
using System;
using com.seltavio.bus.call;
using com.seltavio.kernel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Buying stamina and money, summons and the new hero page against the server stand-in, and the item and free-draw rules they rest on.</summary>
public class SummonTests
{
    [Fact]
    public void BuyStaminaRaisesTiliAndStopsAtTheLimit()
    {
        Play.Start();
        Play.LoginNew();
        int tili = PlayManager.instance.tili;
        Driver.Click("TopMenu/TiliPanel/Button");
        // A fresh account starts with 2000 diamonds. One purchase costs 10 and gives 60 stamina,
        // so diamonds read 1990 afterwards.
        Assert.Equal("Pay Diamond x10 for stamina? (bought 0 times) You get 60.", Play.Text("ConfirmPage/Panel/Content"));
        Driver.Click("ConfirmPage/Panel/OkBtn");
        Play.Reply();
        Assert.Equal(tili + 60, PlayManager.instance.tili);
        Assert.Equal(1990, PlayManager.instance.getDiamonds());
        Assert.Equal(1, PlayManager.instance.tiliBuyCount);
        Assert.Equal(Play.Account.tili, PlayManager.instance.tili);
        // The label shows current stamina over 55, and a purchase may push the first number above
        // 55.
        Assert.Equal((tili + 60) + "/55", Play.Text("TopMenu/TiliPanel/Text"));
        // Only the client count is raised to 4, so the client refuses at once with an error and
        // shows no confirm page.
        PlayManager.instance.tiliBuyCount = 4;
        Driver.Click("TopMenu/TiliPanel/Button");
        Assert.Equal("No stamina purchases left today.", Play.ErrorText);
        Play.CloseError();
        // Here the client still allows a purchase (3) but the server holds 4. The refusal
        // therefore comes back as a server error after confirming, and Until waits for the error
        // text rather than using Reply.
        PlayManager.instance.tiliBuyCount = 3;
        Play.Account.tiliBuyCount = 4;
        Driver.Click("TopMenu/TiliPanel/Button");
        Driver.Click("ConfirmPage/Panel/OkBtn");
        Play.Until(() => !string.IsNullOrEmpty(Play.ErrorText));
        Assert.Equal("No stamina purchases left today.", Play.ErrorText);
    }

    [Fact]
    public void BuyMoneyAddsGoldAndStopsAtTheLimit()
    {
        Play.Start();
        Play.LoginNew();
        Driver.Click("TopMenu/MoneyPanel/Button");
        Driver.Click("ConfirmPage/Panel/OkBtn");
        Play.Reply();
        // TeamTests shows a fresh account at 50000 gold, so one purchase adds 5000 gold for 10
        // diamonds.
        Assert.Equal("55000", Play.Text("TopMenu/MoneyPanel/Text"));
        Assert.Equal("1990", Play.Text("TopMenu/DiamondsPanel/Text"));
        Assert.Equal(55000, Play.Account.getMoeny());
        // As with stamina, a client count of 4 makes the refusal appear before any request.
        PlayManager.instance.moneyBuyCount = 4;
        Driver.Click("TopMenu/MoneyPanel/Button");
        Assert.Equal("No gold purchases left today.", Play.ErrorText);
    }

    [Fact]
    public void SummonShowsFreeTextsRewardsAgainAndRefusals()
    {
        Play.Start();
        Play.LoginNew();
        Driver.Click("MainScrollPage/MainScrollContent/Call");
        Play.Reply();
        // A fresh account has used 0 of 5 daily free draws, so the single draw is free and the
        // ten-draw shows its price of 9000.
        Assert.Equal("0/5", Play.Text("CallPage/CallPanel/BuyOneFree"));
        Assert.Equal("Free", Play.Text("CallPage/CallPanel/BuyOneCostNum"));
        Assert.Equal("9000", Play.Text("CallPage/CallPanel/BuyTenCostNum"));
        Assert.False(Play.Active("CallPage/ShowReward"));
        Driver.Click("CallPage/CallPanel/BuyOne");
        Play.Reply();
        Assert.Equal("Bonus: Gold x100", Play.Text("CallPage/ShowReward/ShowText"));
        Assert.Equal(1, Driver.Find("CallPage/ShowReward/RewardItems").transform.childCount);
        // After a free draw, the free text becomes a countdown of 300 s, shown as 00:05:00.
        Assert.Equal("Free in 00:05:00", Play.Text("CallPage/CallPanel/BuyOneFree"));
        Assert.Equal(Play.Account.getMoeny(), PlayManager.instance.getMoeny());
        Assert.Equal(Play.Account.getMoeny().ToString(), Play.Text("TopMenu/MoneyPanel/Text"));
        Driver.Click("CallPage/ShowReward/AgainBtn");
        Play.Reply();
        Assert.Equal(Play.Account.getMoeny(), PlayManager.instance.getMoeny());
        Driver.Click("CallPage/CallPanel2/BuyTen");
        Play.Reply();
        Assert.Equal(10, Driver.Find("CallPage/ShowReward/RewardItems").transform.childCount);
        // The ten-draw costs 900 diamonds and the rewards add 10, so 2000 - 900 + 10 = 1110.
        Assert.Equal(2000 - 900 + 10, PlayManager.instance.getDiamonds());
        // Index 0 of itemTabel is the diamond count, since getDiamonds reads 5 below. Setting 5 on
        // both sides leaves too little for another ten-draw, so the server refuses and nothing is
        // spent.
        Play.Account.itemTabel[0] = 5;
        PlayManager.instance.itemTabel[0] = 5;
        Driver.Click("CallPage/ShowReward/AgainBtn");
        Play.Until(() => !string.IsNullOrEmpty(Play.ErrorText));
        Assert.Equal("Not enough items.", Play.ErrorText);
        Assert.Equal(5, Play.Account.getDiamonds());
    }

    [Fact]
    public void NewHeroPageShowsDuplicatesAsSoulsAndNextCloses()
    {
        Play.Start();
        Play.LoginNew();
        Driver.Click("MainScrollPage/MainScrollContent/Call");
        Play.Reply();
        Driver.Click("CallPage/CallPanel2/BuyTen");
        Play.Reply();
        NewHeroPage page = Play.Page<NewHeroPage>();
        // Repeats ten-draws up to 20 times, topping diamonds to 2000 on both sides each round,
        // until the page holds an entry for hero 1. LoginNew already took that hero, so the entry
        // is a duplicate.
        for (int i = 0; i < 20 && !page.newInfos.Exists(n => n.heroNo == 1); i++)
        {
            Play.Account.itemTabel[0] = 2000;
            PlayManager.instance.itemTabel[0] = 2000;
            Driver.Click("CallPage/ShowReward/AgainBtn");
            Play.Reply();
        }
        NewInfo knight = page.newInfos.Find(n => n.heroNo == 1);
        // A false add marks the duplicate. The item-201 counts and the hero counts must agree
        // between client and server.
        Assert.False(knight.add);
        Assert.Equal(Play.Account.getItemCount(201), PlayManager.instance.getItemCount(201));
        Assert.Equal(Play.Account.heroTabel.Count, PlayManager.instance.heroTabel.Count);
        // The page shows the last entry of newInfos, and each button click removes it. The loop
        // ends when the list is empty, and the page is then closed.
        while (page.newInfos.Count > 0)
        {
            NewInfo top = page.newInfos[page.newInfos.Count - 1];
            Assert.True(Play.Active("NewHeroPage"));
            if (top.heroNo == 1)
            {
                Assert.Equal("Knight", Play.Text("NewHeroPage/HeroImg/HeroName"));
                Assert.Equal("Knight already owned: 1 copies at 1 stars became 5 souls.", Play.Text("NewHeroPage/havivng"));
            }
            Driver.Click("NewHeroPage/Button");
        }
        Assert.False(Play.Active("NewHeroPage"));
    }

    [Fact]
    public void AddItemCapsAtMaxNumQueuesHeroesWithoutAPageAndCostItemHasNoFloor()
    {
        Play.Start();
        PlayManager pm = PlayManager.instance;
        // 990 + 20 caps at 999, and 5000 of item 501 also stops at 999.
        pm.addItem(203, 990);
        pm.addItem(203, 20);
        Assert.Equal(999, pm.getItemCount(203));
        pm.addItem(501, 5000);
        Assert.Equal(999, pm.getItemCount(501));
        // Item 102 goes into heroItems with its count, not into heroTabel, because no hero page is
        // open to show it.
        pm.addItem(102, 2);
        Assert.Empty(pm.heroTabel);
        Assert.Equal(102, pm.heroItems[0].itemNo);
        Assert.Equal(2, pm.heroItems[0].count);
        // costItem subtracts with no floor: 999 - 1000 = -1.
        pm.costItem(203, 1000);
        Assert.Equal(-1, pm.getItemCount(203));
        // Costing zero of an unknown item adds no entry for it.
        pm.costItem(777, 0);
        Assert.False(pm.itemTabel.Contains(777));
    }

    [Fact]
    public void FreeDrawTextFollowsResetTypeZeroAndOne()
    {
        Play.Start();
        // Pins the client and last login times to now before reading server ticks, so the offsets
        // below are measured from a known point.
        PlayManager.instance.clientLoginTime = DateTime.Now.Ticks;
        PlayManager.instance.lastLoginTime = PlayManager.instance.clientLoginTime;
        long now = PlayManager.instance.getServerTicks();
        CallPage page = Play.Page<CallPage>();
        CallConfigDao calls = UIManager.findConfigDao<CallConfigDao>();
        CallVipConfig vip0 = UIManager.findConfigDao<CallVipConfigDao>().findByVipAndType(0, 0);
        Text text = new GameObject("t").AddComponent<Text>(), cost = new GameObject("c").AddComponent<Text>();
        CallConfig daily = calls.findByType(0), timed = calls.findByType(1);

        // Ticks are 10^7 per second. The last free draw was 301 s ago, past the 300 s interval,
        // and 2 of 5 are used, so the count shows and the cost reads Free.
        page.setFreeTextByArg(daily, text, cost, vip0, new CallInfo { dayCount = 2, lastFreeTime = now - 301 * 10000000L });
        Assert.Equal("2/5", text.text);
        Assert.Equal("Free", cost.text);
        // 100 s ago leaves 200 s, shown as 00:03:20, and the cost shows the paid price of 1000.
        page.setFreeTextByArg(daily, text, cost, vip0, new CallInfo { dayCount = 2, lastFreeTime = now - 100 * 10000000L });
        Assert.Equal("Free in 00:03:20", text.text);
        Assert.Equal("1000", cost.text);
        // With 5 of 5 used, no free draw is left whatever the time.
        page.setFreeTextByArg(daily, text, cost, vip0, new CallInfo { dayCount = 5, lastFreeTime = 0 });
        Assert.Equal("No free summons left today", text.text);

        // Type 1 counts a 48 h window from initTime: 1 h has passed, leaving 47:00:00, even though
        // lastFreeTime is now.
        page.setFreeTextByArg(timed, text, cost, vip0, new CallInfo { dayCount = 1, initTime = now - 3600 * 10000000L, lastFreeTime = now });
        Assert.Equal("Free in 47:00:00", text.text);
        // 172801 s is 48 h plus 1 s, so the window is over and the count 1/1 shows.
        page.setFreeTextByArg(timed, text, cost, vip0, new CallInfo { dayCount = 1, initTime = now - 172801 * 10000000L });
        Assert.Equal("1/1", text.text);
        // A null CallInfo shows the draw as free, and an entry for type 1 is expected in
        // callTabel.
        page.setFreeTextByArg(timed, text, cost, vip0, null);
        Assert.Equal("Free", cost.text);
        Assert.NotNull(PlayManager.instance.callTabel[1]);
        // getSecondsTimeString formats hh:mm:ss; for example, 3725 s is 1 h, 2 min and 5 s.
        Assert.Equal("00:00:59", Utils.getSecondsTimeString(59));
        Assert.Equal("01:02:05", Utils.getSecondsTimeString(3725));
    }
}
