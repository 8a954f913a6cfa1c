/*
 * The main hub page. Its constructor wires the Adventure button to open MapPage and the Call
 * button to fetch call data. show resets the page history to one entry holding a MainPageInfo,
 * then shows LeftMenu, TopMenu and CenterMenu. reShow restores the left menu's open state from the
 * last history entry, which setLeftMenu writes. getCallInfoCallBack stores call data in
 * PlayManager, starts the call timer through uiManager and shows CallPage.
 */
using System;
using System.Collections.Generic;
using com.seltavio.kernel;
using com.seltavio.bus.item;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class MainScrollPage : BasePage
{

    public MainScrollPage(GameObject page, UIManager uiManager)
    {
        this.page = page;
        this.uiManager = uiManager;

        Button mapBtn = findChild("MainScrollContent", "Adventure").GetComponent<Button>();
        mapBtn.onClick.AddListener(delegate
        {
            MapPage mapPage = uiManager.findPages<MapPage>();
            mapPage.setMapPage();
            // setMapPage runs first, so the chapter content is ready before the page appears.
            // SetAsLastSibling draws the map page above its siblings. The page is activated
            // directly, not through MapPage.show, so no history entry is added.
            mapPage.page.transform.SetAsLastSibling();
            mapPage.page.SetActive(true);
        });

        Button callBtn = findChild("MainScrollContent", "Call").GetComponent<Button>();
        callBtn.onClick.AddListener(delegate {

            sendGetCallInfo();
        });

        Button expeditionBtn = findChild("MainScrollContent", "Expedition").GetComponent<Button>();
        Button sportBtn = findChild("MainScrollContent", "Sport").GetComponent<Button>();
        Button trialBtn = findChild("MainScrollContent", "Trial").GetComponent<Button>();
        Button mailBtn = findChild("MainScrollContent", "Mail").GetComponent<Button>();
        Button cryptBtn = findChild("MainScrollContent", "Crypt").GetComponent<Button>();
        Button adventureBtn = findChild("MainScrollContent", "Adventure").GetComponent<Button>();
        Button shopBtn = findChild("MainScrollContent", "Shop").GetComponent<Button>();

    }

    public void sendGetCallInfo()
    {
        List<Message> msgs = new List<Message>();
        Message msg = new Message();
        // Same header layout as the other requests, with no payload after index 5.
        msg.data = new object[] { MsgCmd.GET_CALL_INFO_CMD, DateTime.Now.Ticks, PlayManager.instance.userId, 0, 0L, 0 };
        msgs.Add(msg);
        NetManager.sendMsg(msgs, getCallInfoCallBack);

    }

    public void getCallInfoCallBack(List<Message> msgs)
    {
        ConnectMask connectMask = uiManager.findPages<ConnectMask>();
        connectMask.close();
        Message resMsg = msgs[0];
        int[] singleCallNos = (int[])resMsg.data[6];
        int[] singleCallCounts = (int[])resMsg.data[7];
        long[] singleCallLastTimes = (long[])resMsg.data[8];
        long[] muitiCallLastTimes = (long[])resMsg.data[9];


        // The four arrays are walked by the length of singleCallNos. Each index passes one number,
        // its count and both last times to setCalldData.
        for (int i = 0; i < singleCallNos.Length; i++)
        {
            PlayManager.instance.setCalldData(singleCallNos[i], singleCallCounts[i],
                singleCallLastTimes[i], muitiCallLastTimes[i]);
        }

        // The timer starts only after every call record is stored, and the CallPage is shown after
        // that.
        uiManager.handlerCallTimer();

        CallPage callPage = uiManager.findPages<CallPage>();
        callPage.show();

    }


    public override void show()
    {
        page.SetActive(true);

        // Clearing pageHistory and adding a single entry makes this page the root, so earlier
        // navigation is dropped. The new MainPageInfo starts with leftMenu = true.
        nowPageName = this.GetType().FullName;
        pageHistory.Clear();
        HistoryInfo historyInfo = new HistoryInfo();
        historyInfo.pageName = this.GetType().FullName;
        historyInfo.info = new MainPageInfo();
        pageHistory.Add(historyInfo);

        LeftMenu leftMenu = uiManager.findPages<LeftMenu>();
        leftMenu.show();

        TopMenu topMenu = uiManager.findPages<TopMenu>();
        topMenu.show();

        CenterMenu centerMenu = uiManager.findPages<CenterMenu>();
        centerMenu.show();
    }

    public override void reShow()
    {
        page.SetActive(true);

        nowPageName = this.GetType().FullName;

        // Assumes the last history entry holds a MainPageInfo. The cast throws
        // InvalidCastException if another page's info is on top.
        HistoryInfo historyInfo = pageHistory[pageHistory.Count - 1];
        MainPageInfo mainPageInfo = (MainPageInfo)historyInfo.info;

        bool leftMenuShow = mainPageInfo.leftMenu;

        LeftMenu leftMenu = uiManager.findPages<LeftMenu>();
        leftMenu.show(leftMenuShow);

        TopMenu topMenu = uiManager.findPages<TopMenu>();
        topMenu.show();

        CenterMenu centerMenu = uiManager.findPages<CenterMenu>();
        centerMenu.show();
    }

    /// <summary>
    /// Only records the flag in the current history entry. The menu changes the next time reShow
    /// applies it.
    /// </summary>
    public override void setLeftMenu(bool show)
    {
        HistoryInfo historyInfo = pageHistory[pageHistory.Count - 1];
        MainPageInfo mainPageInfo = (MainPageInfo)historyInfo.info;
        mainPageInfo.leftMenu = show;

    }

}

public class MainPageInfo
{
    /// <summary>
    /// Defaults to true, so a reShow with nothing recorded opens the left menu panel.
    /// </summary>
    public Boolean leftMenu = true;
}
