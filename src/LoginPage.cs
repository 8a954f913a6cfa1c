/*
 * Runs the login screen: it switches among the login, registration, enter-game, server-list and
 * nickname views, sends login and set-name requests, and loads the player's starting data. A
 * request goes into sendIngMsgs and is sent through NetManager with a callback. The callback pairs
 * the first response with sendIngMsgs[0], clears the list and closes the ConnectMask page. A
 * successful login copies the response fields into PlayManager.instance and stores the credentials
 * in PlayerPrefs. It then either opens the nickname view or calls getBaseInfo, which shows
 * MainScrollPage and requests items, adventures and heroes in one batch. If no heroes come back, a
 * follow-up request gets a first hero, which is shown on NewHeroPage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using com.seltavio.kernel;
using com.seltavio.bus.item;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class LoginPage : BasePage
{

    public GameObject loginView;
    public InputField userNameInputf;
    public InputField passwordInputf;

    public GameObject regView;
    public InputField reg_userNameInputf;
    public InputField reg_passwordInputf;
    public InputField reg_repasswordInputf;
    public InputField reg_nickNameInpuf;

    public GameObject enterGameView;
    public Text serverText;
    /// <summary>
    /// Index of the chosen server. selectServerClick writes it, and it starts at 0.
    /// </summary>
    public int nowServerIndx = 0;

    public GameObject setNickNameView;
    public InputField setNickNameInputf;

    public GameObject ServerListView;
    public GameObject serverListScroll;

    /// <summary>
    /// Each view and input is found by a path of child names. The button handlers only toggle views
    /// or forward to the methods below, so building the page sends nothing.
    /// </summary>
    public LoginPage(GameObject page, UIManager uiManager)
    {
        this.page = page;
        this.uiManager = uiManager;
        loginView = findChild("LoginView");
        userNameInputf = findChild("LoginView", "username", "usernameInput").GetComponent<InputField>();
        passwordInputf = findChild("LoginView", "password", "passwordInput").GetComponent<InputField>();


        regView = findChild("RegView");
        reg_userNameInputf = findChild("RegView", "reg_username", "usernameInput").GetComponent<InputField>();
        reg_passwordInputf = findChild("RegView", "reg_password", "passwordInput").GetComponent<InputField>();
        reg_repasswordInputf = findChild("RegView", "reg_repassword", "passwordInput").GetComponent<InputField>();
        reg_nickNameInpuf = findChild("RegView", "reg_nickName", "usernameInput").GetComponent<InputField>();

        enterGameView = findChild("EnterGameView");
        serverText = findChild("EnterGameView", "ServerList", "Text").GetComponent<Text>();

        ServerListView = findChild("ServerListView");
        serverListScroll = findChild("ServerListView", "SeverListScroll", "ContentPanel");
        Button loginBtn = findChild("LoginView", "LoginBtn").GetComponent<Button>();
        // Sends the typed text as it is. The length checks happen in sendLoginMsg.
        loginBtn.onClick.AddListener(delegate
        {
            String userId = userNameInputf.text;
            String password = passwordInputf.text;
            this.sendLoginMsg(userId, password);

        });

        Button btn = findChild("EnterGameView", "startGame").GetComponent<Button>();
        btn.onClick.AddListener(delegate
        {
            startGameBtnClick();
        });

        Button serverListBtn = findChild("EnterGameView", "ServerList").GetComponent<Button>();
        serverListBtn.onClick.AddListener(delegate {
            serverListBtnClick();
        });


        setNickNameView = findChild("SetNickNameView");

        setNickNameInputf = findChild("SetNickNameView", "nickName", "nickNameInput").GetComponent<InputField>();


        Button reg_btn = findChild("LoginView", "RegBtn").GetComponent<Button>();
        reg_btn.onClick.AddListener(delegate
        {
            loginView.SetActive(false);
            regView.SetActive(true);
        });

        Button reg_btnCancel = findChild("RegView", "reg_cancel").GetComponent<Button>();
        reg_btnCancel.onClick.AddListener(delegate
        {
            regView.SetActive(false);
            loginView.SetActive(true);
        });

        Button reg_btnOK = findChild("RegView", "reg_OK").GetComponent<Button>();
        // Sends the registration username and password through the same login request as the login
        // button.
        reg_btnOK.onClick.AddListener(delegate
        {
            string username = reg_userNameInputf.text;
            string password = reg_passwordInputf.text;
            this.sendLoginMsg(username, password);
        });


        Button setNickNameBtn = findChild("SetNickNameView", "ConfirmBtn").GetComponent<Button>();
        setNickNameBtn.onClick.AddListener(delegate
        {
            sendSetNameMsg();
           

        });


    }

    public override void show()
    {
       page.SetActive(true);
       
    }

    public override void close()
    {
        page.SetActive(false);
    }

    /// <summary>
    /// Reuses the credentials saved by an earlier successful login. PlayerPrefs.GetString returns
    /// an empty string for a missing key, so on a first run the empty checks send the player to the
    /// login view.
    /// </summary>
    public void startGameBtnClick()
    {
        String username = PlayerPrefs.GetString("userId");
        String password = PlayerPrefs.GetString("password");
        if (username != null && password != null && username != String.Empty && password != String.Empty)
        {
            sendLoginMsg(username, password);
        }
        else
        {
            enterGameView.SetActive(false);
            loginView.SetActive(true);
        }

    }

    public void sendLoginMsg(String userId, String password)
    {
        // Rejects null or any value shorter than 3 characters before the network is touched. For
        // example, "ab" shows the error and returns without calling NetManager.startWork.
        if (userId == null || password == null || userId.Length < 3 || password.Length < 3)
        {
            showErrMsg("length <3");
            return;
        }
        NetManager.startWork();
        

        List<Message> msgs = new List<Message>();

        Message msg = new Message();
        // Request layout used throughout this page: command, client tick time, user id, then 0, 0L
        // and 0 in slots 3 to 5, with the payload from index 6. The password sits at data[6],
        // where LoginMsgCallBack reads it back.
        msg.data = new object[] { MsgCmd.USER_LOGIN_CMD, DateTime.Now.Ticks, userId, 0, 0L, 0, password };
        msgs.Add(msg);
        NetManager.sendMsg(msgs, LoginMsgCallBack);
        // LoginMsgCallBack treats sendIngMsgs[0] as the request that matches the response, so this
        // entry must be in the list when the response is handled.
        sendIngMsgs.Add(msg);

    }

    public void LoginMsgCallBack(List<Message> msgs)
    {
        // The mask is closed before the error code is checked, so it goes away on both success and
        // failure.
        ConnectMask connectMask = uiManager.findPages<ConnectMask>();
        connectMask.close();
        // Only the first response and the first pending request are used. Clearing the list puts
        // the next request at index 0 again.
        Message resMsg = msgs[0];
        Message requestMsg = sendIngMsgs[0];
        sendIngMsgs.Clear();
        
        if (resMsg.errorCode == 0)
        {

            // The credentials come from the request, not the response. They are saved so that
            // startGameBtnClick can log in again on a later start.
            string userId = requestMsg.userId;
            string password = (string)requestMsg.data[6];
            PlayerPrefs.SetString("userId", userId);
            PlayerPrefs.SetString("password", password);


            PlayManager.instance.userId = userId;
            PlayManager.instance.password = password;

            // Fields are read by fixed positions 6 to 19 with exact casts. Unboxing needs the
            // exact type, so an int where a long is expected throws InvalidCastException at that
            // line.
            PlayManager.instance.closeTime = (long)resMsg.data[6];
            PlayManager.instance.equipInfo = (string)resMsg.data[7];
            PlayManager.instance.lastLoginTime = (long)resMsg.data[8];
            PlayManager.instance.moneyBuyCount = (int)resMsg.data[9];
            PlayManager.instance.nickName = (string)resMsg.data[10];
            PlayManager.instance.regTime = (long)resMsg.data[11];
            PlayManager.instance.retentionTicks = (long)resMsg.data[12];
            PlayManager.instance.tiliBuyCount = (int)resMsg.data[13];
            PlayManager.instance.tiliTime = (long)resMsg.data[14];
            PlayManager.instance.exp = (long)resMsg.data[15];
            PlayManager.instance.rank = (int)resMsg.data[16];
            PlayManager.instance.tili = (int)resMsg.data[17];
            PlayManager.instance.vip = (int)resMsg.data[18];
            PlayManager.instance.heros = (string)resMsg.data[19];

            // Records local client ticks at the moment of login, next to the server-supplied times
            // above.
            PlayManager.instance.clientLoginTime = System.DateTime.Now.Ticks;


            // A null or empty nickname hides every other view and opens the nickname view.
            // sendSetNameMsg moves on to getBaseInfo once the server accepts a name.
            if (PlayManager.instance.nickName == null || PlayManager.instance.nickName == String.Empty)
            {
                enterGameView.SetActive(false);
                loginView.SetActive(false);
                regView.SetActive(false);
                setNickNameView.SetActive(true);
            }
            else
            {
                getBaseInfo();
            }

        }
        else
        {

            // Any non-zero error code deletes every PlayerPrefs key, not only the credentials, so
            // the next start-game click falls back to the login view.
            PlayerPrefs.DeleteAll(); 
            showErrMsg(resMsg.errorCode);
        }
    }

    public void sendSetNameMsg()
    {
        String nickName = setNickNameInputf.text;
        // Uses the same 3-character minimum as login. The nickname goes in data[6], and
        // setNickNameCallBack reads it back only when errorCode is 0.
        if (nickName == null || nickName.Length < 3)
        {
            showErrMsg("length <3");
            return ;
        }
        List<Message> msgs = new List<Message>();
        Message msg = new Message();
        msg.data = new object[] { MsgCmd.SET_NAME_CMD, DateTime.Now.Ticks, PlayManager.instance.userId, 0, 0L, 0, nickName };
        msgs.Add(msg);
        sendIngMsgs.Add(msg);
        NetManager.sendMsg(msgs, setNickNameCallBack);
    }

    public void setNickNameCallBack(List<Message> msgs)
    {
        ConnectMask connectMask = uiManager.findPages<ConnectMask>();
        connectMask.close();
        Message resMsg = msgs[0];
        Message requestMsg = sendIngMsgs[0];
        sendIngMsgs.Clear();

        if (resMsg.errorCode != 0)
        {
            showErrMsg(resMsg.errorCode);

        }
        else
        {
            // The name is taken from the request, because the response payload is not read here.
            PlayManager.instance.nickName = (string)requestMsg.data[6];

            getBaseInfo();

        }

    }

    /// <summary>
    /// Hides the login page and shows MainScrollPage before the data arrives. The list order is
    /// item, adventure, hero, although heroMsg is built before adMsg is added. getBaseInfoCallBack
    /// reads msgs[0], msgs[1] and msgs[2] by position, so reordering the Add calls means changing
    /// the callback too. handlerTiliTimer starts without waiting for the response.
    /// </summary>
    public void getBaseInfo()
    {
        page.SetActive(false);
        MainScrollPage mainScrollPage = uiManager.findPages<MainScrollPage>();
        mainScrollPage.show();
        List<Message> msgs = new List<Message>();
        Message itemMsg = new Message();
        itemMsg.data = new object[] { MsgCmd.GET_ITEM_LIST_CMD, DateTime.Now.Ticks, PlayManager.instance.userId, 0, 0L, 0 };
        Message heroMsg = new Message();
        heroMsg.data = new object[] { MsgCmd.GET_HERO_LIST_CMD, DateTime.Now.Ticks, PlayManager.instance.userId, 0, 0L, 0 };
        Message adMsg = new Message();
        adMsg.data = new object[] { MsgCmd.GET_ADVENTURE_INFOS_CMD, DateTime.Now.Ticks, PlayManager.instance.userId, 0, 0L, 0 };

        msgs.Add(itemMsg);
        msgs.Add(adMsg);
        msgs.Add(heroMsg);
        NetManager.sendMsg(msgs, getBaseInfoCallBack);
        uiManager.handlerTiliTimer();
    }

    public void getBaseInfoCallBack(List<Message> msgs)
    {
        Message itemMsg = msgs[0];
        Message adMsg = msgs[1];
        Message heroMsg = msgs[2];
        int[] itemNos = (int[])itemMsg.data[6];
        int[] itemCounts = (int[])itemMsg.data[7];
        // The parallel arrays are walked by the length of itemNos. Each itemNos[i] is paired with
        // itemCounts[i], so a shorter counts array throws IndexOutOfRangeException.
        for (int i = 0; i < itemNos.Length; i++)
        {
            PlayManager.instance.itemTabel.Add(itemNos[i], itemCounts[i]);
        }

        TopMenu topMenu = uiManager.findPages<TopMenu>();
        // Called only after the item loop has filled itemTabel.
        topMenu.setMoneyAndDimonds();

        int[] taskNos = (int[])adMsg.data[6];
        int[] starNums = (int[])adMsg.data[7];
        int[] dayCounts = (int[])adMsg.data[8];
        int[] resetCounts = (int[])adMsg.data[9];
        long[] initTimes = (long[])adMsg.data[10];

        // Each index i builds one AdventureInfo from the five parallel arrays and hands it to
        // PlayManager.
        for (int i = 0; i < taskNos.Length; i++)
        {
            AdventureInfo adInfo = new AdventureInfo();
            adInfo.dayCount = dayCounts[i];
            adInfo.initTime = initTimes[i];
            adInfo.resetCount = resetCounts[i];
            adInfo.star = starNums[i];
            adInfo.taskNo = taskNos[i];
            PlayManager.instance.setAdventureData(adInfo);
        }

        int[] heroNos = (int[])heroMsg.data[6];
        int[] heroStars = (int[])heroMsg.data[7];
        long[] heroExps = (long[])heroMsg.data[8];
        string[] skillInfos = (string[])heroMsg.data[9];


        // Adds one hero per index, with star, experience and skill string taken from the same
        // position.
        for (int i = 0; i < heroNos.Length; i++)
        {
            PlayManager.instance.addHero(heroNos[i], heroStars[i], heroExps[i], skillInfos[i]);
        }


        // With heroes present, the mask closes here. With none, the mask stays open, a
        // GET_FIRST_CMD request follows, and getFirstCallBack closes the mask.
        if (PlayManager.instance.heroTabel.Count != 0)
        {
            ConnectMask connectMask = uiManager.findPages<ConnectMask>();
            connectMask.close();
        }
        else
        {
            List<Message> newMsgs = new List<Message>();
            Message msg = new Message();
            msg.data = new object[] { MsgCmd.GET_FIRST_CMD, DateTime.Now.Ticks, PlayManager.instance.userId, 0, 0L, 0 };
            newMsgs.Add(msg);
            NetManager.sendMsg(newMsgs, getFirstCallBack);
        }
    }

    public void getFirstCallBack(List<Message> msgs)
    {
        ConnectMask connectMask = uiManager.findPages<ConnectMask>();
        connectMask.close();
        Message msg = msgs[0];
        // The hero number arrives in data[6] and is passed to showNewHero together with 1.
        int heroNo = (int)msg.data[6];

        NewHeroPage newHeroPage = uiManager.findPages<NewHeroPage>();
        newHeroPage.showNewHero(heroNo,1);
        
    }


    /// <summary>
    /// Returns from the server list to the enter-game view and stores the index. For example, index
    /// 7 sets the label to "7_server(des)".
    /// </summary>
    public void selectServerClick(int indx)
    {
        enterGameView.SetActive(true);
        ServerListView.SetActive(false);

        nowServerIndx = indx;
        serverText.text = indx + "_server(des)";
    }

    /// <summary>
    /// Hides every existing row, then creates 100 new rows from the "serverListPre" prefab. Each
    /// row is labelled and wired for its own index.
    /// </summary>
    public void serverListBtnClick()
    {
        enterGameView.SetActive(false);

        for (int i = 0; i < serverListScroll.transform.childCount; i++)
        {
            GameObject go = serverListScroll.transform.GetChild(i).gameObject;
            go.SetActive(false);

        }
        for (int i = 0; i < 100; i++)
        {


            GameObject item = uiManager.InstancePrefab("serverListPre", serverListScroll.transform);
            Button button = item.GetComponent<Button>();
            Text serverText = item.transform.FindChild("Text").GetComponent<Text>();
            serverText.text = i + "_server(des)";
            // A C# for-loop variable is shared by all iterations. Copying it lets each delegate
            // capture its own index instead of the final value, 100.
            int indx = i;
            button.onClick.AddListener(delegate
            {
                selectServerClick(indx);
            });
        }
        ServerListView.SetActive(true);
    }
   
}
