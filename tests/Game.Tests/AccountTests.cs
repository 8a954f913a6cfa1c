using System;
using System.Collections.Generic;
using System.IO;
using com.seltavio.bus.hero;
using com.seltavio.bus.item;
using com.seltavio.bus.user;
using com.seltavio.kernel;
using UnityEngine;
using Xunit;

/// <summary>Start, log in, register, server list, nickname, first hero, stamina and the left menu through scene 0 against the server stand-in, and the tables and network rules they rest on.</summary>
public class AccountTests
{
    [Fact]
    public void StartCopiesDataOnceLoadsEveryTableAndShowsTheLoginPage()
    {
        // The returned folder is the persistent data root; Hero.csv under YDATA/assets/configs is
        // present after the first start, and the debug text records that a copy happened.
        string dir = Play.Start();
        Assert.True(File.Exists(dir + "/YDATA/assets/configs/Hero.csv"));
        Assert.Equal("first load ..\r\n", FirstLoad.gui_debug_txt);
        // 39 tables are registered after start.
        Assert.Equal(39, UIManager.configDaos.Count);
        // Each registered type is constructed afresh through reflection and its getConfigs
        // collection counted; only the Item, Hero, Team, Adventure and string tables must have
        // rows, and the rest may be empty.
        foreach (object loaded in UIManager.configDaos.Values)
        {
            object dao = Activator.CreateInstance(loaded.GetType());
            int rows = ((System.Collections.ICollection)dao.GetType().GetMethod("getConfigs").Invoke(dao, null)).Count;
            string name = dao.GetType().Name;
            if (name.StartsWith("Item") || name.StartsWith("Hero") || name.StartsWith("Team") || name.StartsWith("Adventure") || name == "StringTableConfigDao")
                Assert.True(rows > 0, name);
        }
        // After start only the enter-game view is up; the login view, main pages, top menu, bag
        // and error panel stay hidden.
        Assert.True(Play.Active("LoginPage/EnterGameView/startGame"));
        foreach (string hidden in new[] { "LoginPage/LoginView", "MainScrollPage", "TopMenu", "BagPage", "ErrorMsgPanel" })
            Assert.False(Play.Active(hidden), hidden);
        // Deleting one table and restarting over the same folder makes no copy: the debug text is
        // empty and Hero.csv stays missing.
        File.Delete(dir + "/YDATA/assets/configs/Hero.csv");
        Play.Start(dir);
        Assert.Equal(string.Empty, FirstLoad.gui_debug_txt);
        Assert.False(File.Exists(dir + "/YDATA/assets/configs/Hero.csv"));
        // A new folder holding only Item.csv is copied into again, which brings Hero.csv back, so
        // whether the copy runs depends on which files are already there.
        string cut = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(cut + "/YDATA/assets/configs");
        File.Copy(Play.Src + "/StreamingAssets/configs/Item.csv", cut + "/YDATA/assets/configs/Item.csv");
        Play.Start(cut);
        Assert.Equal("first load ..\r\n", FirstLoad.gui_debug_txt);
        Assert.True(File.Exists(cut + "/YDATA/assets/configs/Hero.csv"));
    }

    [Fact]
    public void TableFindersKeepTheirBandsAndUniqueness()
    {
        Play.Start();
        TeamExpConfigDao team = UIManager.findConfigDao<TeamExpConfigDao>();
        // Each finder is checked at the edges of its bands: team exp 0 and 99 give level 1, 100
        // gives level 2, and a negative exp matches no band and gives null.
        Assert.Equal(1, team.findByExp(0).level);
        Assert.Equal(1, team.findByExp(99).level);
        Assert.Equal(2, team.findByExp(100).level);
        Assert.Null(team.findByExp(-1));
        BuyCountConfigDao buy = UIManager.findConfigDao<BuyCountConfigDao>();
        Assert.Equal(10, buy.findByCount(2, 0).needNum);
        Assert.Equal(20, buy.findByCount(3, 0).needNum);
        Assert.Equal(5000, buy.findByCount(0, 1).buyNum);
        // The hero exp finder also takes a first argument; 99 there matches no row and gives null.
        HeroExpConfigDao heroExp = UIManager.findConfigDao<HeroExpConfigDao>();
        Assert.Equal(1, heroExp.findByExp(2, 99).level);
        Assert.Equal(2, heroExp.findByExp(2, 100).level);
        Assert.Null(heroExp.findByExp(99, 0));
        HeroSkillConfigDao skills = UIManager.findConfigDao<HeroSkillConfigDao>();
        // findUnLock returns more rows as its second argument grows, 2 rows at 2 and 3 at 3.
        Assert.Equal(2, skills.findUnLock(1, 2).Count);
        Assert.Equal(3, skills.findUnLock(1, 3).Count);
        ItemConfigDao items = UIManager.findConfigDao<ItemConfigDao>();
        Assert.Equal(201, items.findByRealNo(1, 1).itemNo);
        // A private Item.csv in a temp folder: after the header line, rows 7 and 8 share the
        // values 1 and 3 in their fifth and sixth fields, and row 9 has 1 and 4.
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir + "/YDATA/assets/configs");
        File.WriteAllText(dir + "/YDATA/assets/configs/Item.csv", "h\n7,a,9,d,1,3,,x,0\n8,b,9,d,1,3,,x,0\n9,c,9,d,1,4,,x,0\n");
        // The data path is swapped only around the constructor, so the DAO reads this file while
        // later code sees the original path again.
        string old = Application.persistentDataPath;
        Application.persistentDataPath = dir;
        ItemConfigDao dup = new ItemConfigDao();
        Application.persistentDataPath = old;
        // Two rows match 1,3, so the lookup gives null rather than picking one; the single match
        // for 1,4 gives item 9.
        Assert.Null(dup.findByRealNo(1, 3));
        Assert.Equal(9, dup.findByRealNo(1, 4).itemNo);
    }

    [Fact]
    public void LogInShowsTheMainScreenOrTheErrors()
    {
        Play.Start();
        Driver.Click("LoginPage/EnterGameView/startGame");
        // Logging in with both inputs empty fails the length check at once, with no wait, so that
        // check runs on the client.
        Driver.Click("LoginPage/LoginView/LoginBtn");
        Assert.Equal("length <3", Play.ErrorText);
        Play.CloseError();
        Assert.Null(Play.ErrorText);
        // LoginNew logs in a new user and returns its name; the main screen then shows the
        // starting money 50000, diamonds 2000 and the stamina over 55.
        string user = Play.LoginNew();
        Assert.True(Play.Active("MainScrollPage/MainScrollContent/Call"));
        Assert.False(Play.Active("LoginPage"));
        Assert.Equal("50000", Play.Text("TopMenu/MoneyPanel/Text"));
        Assert.Equal("2000", Play.Text("TopMenu/DiamondsPanel/Text"));
        Assert.Equal(Play.Account.tili + "/55", Play.Text("TopMenu/TiliPanel/Text"));

        // After a restart the known user with a wrong password gets the server's error, which
        // needs Play.Until, and no user id is saved in PlayerPrefs.
        Play.Start();
        Driver.Click("LoginPage/EnterGameView/startGame");
        Driver.Type("LoginPage/LoginView/username/usernameInput", user);
        Driver.Type("LoginPage/LoginView/password/passwordInput", "wrong!");
        Driver.Click("LoginPage/LoginView/LoginBtn");
        Play.Until(() => !string.IsNullOrEmpty(Play.ErrorText));
        Assert.Equal("Wrong password.", Play.ErrorText);
        Assert.Equal("", PlayerPrefs.GetString("userId"));
    }

    [Fact]
    public void RegisterMakesTheAccountAndCancelGoesBack()
    {
        Play.Start();
        Driver.Click("LoginPage/EnterGameView/startGame");
        // RegBtn swaps LoginView for RegView, and reg_cancel swaps them back.
        Driver.Click("LoginPage/LoginView/RegBtn");
        Assert.False(Play.Active("LoginPage/LoginView"));
        Driver.Click("LoginPage/RegView/reg_cancel");
        Assert.True(Play.Active("LoginPage/LoginView"));
        Assert.False(Play.Active("LoginPage/RegView"));
        Driver.Click("LoginPage/LoginView/RegBtn");
        string user = Play.NewUser();
        Driver.Type("LoginPage/RegView/reg_username/usernameInput", user);
        Driver.Type("LoginPage/RegView/reg_password/passwordInput", "pw123");
        Driver.Click("LoginPage/RegView/reg_OK");
        Play.Until(() => Play.Active("LoginPage/SetNickNameView") && !Play.Active("LoginPage/RegView"));
        Assert.Equal("pw123", Play.Server.accounts[user].password);
    }

    [Fact]
    public void StartGameUsesTheSavedLoginAlsoAfterARestart()
    {
        string dir = Play.Start();
        // With no saved login, the start button leads to LoginView.
        Driver.Click("LoginPage/EnterGameView/startGame");
        Assert.False(Play.Active("LoginPage/EnterGameView"));
        Assert.True(Play.Active("LoginPage/LoginView"));
        string user = Play.LoginNew();
        // Restarting over the same folder keeps the saved login, so the start button now logs
        // straight in; the wait also covers the hero table, which is filled from a server reply.
        Play.Start(dir);
        Driver.Click("LoginPage/EnterGameView/startGame");
        Play.Until(() => Play.Active("MainScrollPage") && PlayManager.instance.heroTabel.Count == 1);
        Assert.Equal(user, PlayManager.instance.userId);
        Assert.Equal("Nick" + user, PlayManager.instance.nickName);
    }

    [Fact]
    public void ServerListOffersAHundredAndLabelsTheChosenOne()
    {
        Play.Start();
        Driver.Click("LoginPage/EnterGameView/ServerList");
        Assert.False(Play.Active("LoginPage/EnterGameView"));
        // The server list is built as 100 children under ContentPanel.
        Assert.Equal(100, Driver.Find("LoginPage/ServerListView/SeverListScroll/ContentPanel").transform.childCount);
        // [7] is a zero-based index among clones of the same name: Driver skips seven matches and
        // clicks the eighth, which is labelled 7_server(des).
        Driver.Click("LoginPage/ServerListView/SeverListScroll/ContentPanel/serverListPre(Clone)[7]");
        Assert.Equal("7_server(des)", Play.Text("LoginPage/EnterGameView/ServerList/Text"));
        Assert.False(Play.Active("LoginPage/ServerListView"));
    }

    [Fact]
    public void NicknameIsSetOrRefusedWhenShort()
    {
        Play.Start();
        string user = Play.LoginToNickname();
        Driver.Type("LoginPage/SetNickNameView/nickName/nickNameInput", "ab");
        Driver.Click("LoginPage/SetNickNameView/ConfirmBtn");
        Assert.Equal("length <3", Play.ErrorText);
        Driver.Type("LoginPage/SetNickNameView/nickName/nickNameInput", "Abe");
        Driver.Click("LoginPage/SetNickNameView/ConfirmBtn");
        Play.Until(() => Play.Active("MainScrollPage") && !Play.Active("LoginPage"));
        Assert.Equal("Abe", Play.Server.accounts[user].nickName);
    }

    [Fact]
    public void FirstHeroIsShownAndOwned()
    {
        Play.Start();
        string user = Play.LoginToNickname();
        Driver.Type("LoginPage/SetNickNameView/nickName/nickNameInput", "Newbie");
        Driver.Click("LoginPage/SetNickNameView/ConfirmBtn");
        // The wait needs both the page and the hero table, which is filled from a server reply.
        Play.Until(() => Play.Active("NewHeroPage") && PlayManager.instance.heroTabel.Count == 1);
        Assert.Equal("Knight", Play.Text("NewHeroPage/HeroImg/HeroName"));
        Assert.Equal(1, Driver.Find("NewHeroPage/HeroImg/StarList").transform.childCount);
        // The client's hero 1 must carry the same skillInfo as the server's copy.
        HeroInfo mine = (HeroInfo)PlayManager.instance.heroTabel[1];
        Assert.Equal(((HeroInfo)Play.Server.accounts[user].heroTabel[1]).skillInfo, mine.skillInfo);
        Driver.Click("NewHeroPage/Button");
        Assert.False(Play.Active("NewHeroPage"));
        Driver.Click("LeftMenu/Panel/Hero");
        Transform list = Driver.Find("HeroPage/HeroListPanel/HeroList/HeroContent").transform;
        List<string> owned = new List<string>();
        // Owned heroes are told apart in the list by a Lv label of lv.1; after the first hero,
        // only Knight has it.
        foreach (Transform t in list)
            if (t.FindChild("Lv").GetComponent<UnityEngine.UI.Text>().text == "lv.1") owned.Add(t.FindChild("HeroName").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(new[] { "Knight" }, owned);
    }

    [Fact]
    public void StaminaTextFollowsTheServer()
    {
        Play.Start();
        Play.LoginNew();
        // The wait ensures that nothing sent is still awaiting a reply when the socket is dropped.
        Play.Until(() => NetManager.beConfrimMsg.Count == 0);
        // Half of an encoded stamina refresh is left in the receive buffer, then the socket is
        // shut down; the wait passes only once a different, connected socket replaces it.
        byte[] frame = Message.msg2Bytes(Message.newMsg(new object[] { MsgCmd.REFRESH_TILI_CMD, 1L, "u", 0, 0L, 0, 1, 1L }));
        NetManager.recvBuffer.addData(frame, 0, frame.Length / 2);
        System.Net.Sockets.Socket dropped = NetManager.socket;
        dropped.Shutdown(System.Net.Sockets.SocketShutdown.Both);
        Play.Until(() => NetManager.socket != null && NetManager.socket != dropped && NetManager.socket.Connected);
        PlayManager.instance.tili = 0;
        Play.Ui.findPages<TopMenu>().setTili();
        Play.Ui.handlerTiliTimer();
        Play.Until(() => Play.Text("TopMenu/TiliPanel/Text") != "0/55");
        Assert.Equal(Play.Account.tili + "/55", Play.Text("TopMenu/TiliPanel/Text"));
        Assert.Equal(Play.Account.tiliTime, PlayManager.instance.tiliTime);
    }

    [Fact]
    public void LeftMenuClosesAndOpensAndThePageRemembers()
    {
        Play.Start();
        Play.LoginNew();
        // setLeftMenu is sent to Canvas as a message: false hides the panel, shows openBtn and
        // saves leftMenu in the first page-history entry, and true reverses all three.
        Driver.Call("Canvas", "setLeftMenu", false);
        Assert.False(Play.Active("LeftMenu/Panel"));
        Assert.True(Play.Active("LeftMenu/openBtn"));
        Assert.False(((MainPageInfo)BasePage.pageHistory[0].info).leftMenu);
        Driver.Call("Canvas", "setLeftMenu", true);
        Assert.True(Play.Active("LeftMenu/Panel/Hero"));
        Assert.False(Play.Active("LeftMenu/openBtn"));
        Assert.True(((MainPageInfo)BasePage.pageHistory[0].info).leftMenu);
    }

    [Fact]
    public void NetManagerCallsBackOnceTheWholeBatchHasComeAndHands10004ToTheTiliHandler()
    {
        // No scene is started here: NetManager is set up with init(null), and its static lists are
        // filled by hand.
        NetManager.init(null);
        // The second entry of a sent message is the serial that replies refer to, here 11 and 12.
        Message a = Message.newMsg(new object[] { MsgCmd.GET_ITEM_LIST_CMD, 11L, "u", 0, 0L, 0 });
        Message b = Message.newMsg(new object[] { MsgCmd.GET_ADVENTURE_INFOS_CMD, 12L, "u", 0, 0L, 0 });
        List<Message> got = null;
        NetManager.waitForMsgs.Clear();
        NetManager.waitForMsgs.AddRange(new[] { a, b });
        NetManager.msgCallBack = msgs => got = msgs;
        // inRecvMsg is changed only under a lock on itself.
        lock (NetManager.inRecvMsg)
        {
            NetManager.inRecvMsg.Clear();
            // A reply names the command and serial it answers in its fourth and fifth entries; the
            // item reply for serial 99 answers nothing that is waited for, so no callback has run
            // after this pass.
            NetManager.inRecvMsg.Add(Message.newMsg(new object[] { MsgCmd.GET_ADVENTURE_INFOS_CMD, 1L, "u", MsgCmd.GET_ADVENTURE_INFOS_CMD, 12L, 0 }));
            NetManager.inRecvMsg.Add(Message.newMsg(new object[] { MsgCmd.GET_ITEM_LIST_CMD, 1L, "u", MsgCmd.GET_ITEM_LIST_CMD, 99L, 0 }));
        }
        NetManager.dealMsgs();
        Assert.Null(got);
        // The reply for serial 11 completes the batch. The callback gets both replies in their
        // arrival order, adventure first, even though a was waited for first, and the waiting list
        // is emptied.
        lock (NetManager.inRecvMsg) NetManager.inRecvMsg.Add(Message.newMsg(new object[] { MsgCmd.GET_ITEM_LIST_CMD, 1L, "u", MsgCmd.GET_ITEM_LIST_CMD, 11L, 0 }));
        NetManager.dealMsgs();
        Assert.Equal(2, got.Count);
        Assert.Equal(MsgCmd.GET_ADVENTURE_INFOS_CMD, got[0].MsgId);
        Assert.Empty(NetManager.waitForMsgs);
        lock (NetManager.inRecvMsg)
        {
            NetManager.inRecvMsg.Clear();
            // A stamina refresh needs no waiting entry: its last two entries, 42 and 77, go
            // straight to PlayManager's tili and tiliTime, and the inbound list is left empty.
            NetManager.inRecvMsg.Add(Message.newMsg(new object[] { MsgCmd.REFRESH_TILI_CMD, 1L, "u", 0, 0L, 0, 42, 77L }));
        }
        NetManager.dealMsgs();
        Assert.Equal(42, PlayManager.instance.tili);
        Assert.Equal(77L, PlayManager.instance.tiliTime);
        Assert.Empty(NetManager.inRecvMsg);
    }
}
