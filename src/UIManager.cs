/*
 * Owns the page registry and the config DAO table and drives startup. Start adds FirstLoad, which
 * calls UIManagerStart once the assets are in place. UIManagerStart loads the DAOs, builds one
 * instance of each page class found by reflection, sets up networking, restores the last page from
 * history and refreshes the top menu. Pages and DAOs are looked up by full type name. Update
 * handles received network messages each frame, and quitting stops the network threads and the
 * socket.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
using com.seltavio.kernel;
using com.seltavio.bus.hero;
using com.seltavio.bus.adventure;
using com.seltavio.bus.item;

public class UIManager : MonoBehaviour {

    public static Font s_font;

    public Font font;

    /// <summary>
    /// Maps the full name of each page class to its single instance.
    /// </summary>
    public  Hashtable pages = new Hashtable();

    public List<BasePage> pageStack = new List<BasePage>();

    

    static bool isLoadConfigs = false;
    public static Hashtable configDaos = new Hashtable();

    public BasePage findPages(string key) {
        return (BasePage)pages[key];
    }

    public T findPages<T>()
    {
        // Returns null when no page of that type was registered.
        T page = (T)pages[typeof(T).FullName];
        return page;
    }

    public static T findConfigDao<T>() {
        T configDao = (T)configDaos[typeof(T).FullName];
        return configDao;
    }

    public void mapClick(int taskId) {
        AdventurePage page = findPages<AdventurePage>();
        page.setAdventurePage(taskId);
        page.show();
    }

    public void goBack() {
        BasePage page = findPages(BasePage.nowPageName);
        page.back();
    }

    public void setLeftMenu(bool show)
    {
        BasePage page = findPages(BasePage.nowPageName);
        page.setLeftMenu(show);

        LeftMenu lMenu = findPages<LeftMenu>();
        lMenu.show(show);
    }

    public GameObject InstancePrefab(string prefabName, Transform parent) {
        GameObject newObj = (GameObject)GameObject.Instantiate(Resources.Load(prefabName));
        newObj.transform.SetParent(parent,false);
        return newObj;
    }

    public void handlerTiliTimer() {
        List<Message> msgs = new List<Message>(); 
        Message msg = new Message();
        // The slot order must match Message: command, send time in ticks, user id, reply id, reply
        // time, error code. The reply time is 0L because Message unboxes it as a long, and a boxed
        // int would fail that cast.
        msg.data = new object[]{
            MsgCmd.REFRESH_TILI_CMD,
            DateTime.Now.Ticks,
            PlayManager.instance.userId,
            0,
            0L,
            0
        };
        msgs.Add(msg);
        NetManager.sendMsgBackGroud(msgs);
    }

    public void handlerCallTimer() {
        CallPage callPage = findPages<CallPage>();
        callPage.setFreeText();

        // Schedules itself again every 0.6 seconds; OnDestroy cancels the chain.
        Invoke("handlerCallTimer", 0.6f);
    }

    public static void LoadConfigs() {
        // The static flag makes the reflection scan run once per process, even if more than one
        // manager starts.
        if (!isLoadConfigs) {
            isLoadConfigs = true;
            Assembly asm = Assembly.GetExecutingAssembly();
            Type[] types = asm.GetTypes();
            foreach (Type cls in types) {
                if (cls.FullName.EndsWith("Dao")) {
                    // Only types in these namespaces whose names end in Dao are created, each
                    // through its parameterless constructor, with one instance per name.
                    if (cls.FullName.StartsWith("com.seltavio.bus") || cls.FullName.StartsWith("com.seltavio._public")) {
                        if (!configDaos.Contains(cls.FullName)) {
                            configDaos.Add(cls.FullName, asm.CreateInstance(cls.FullName));
                        }
                    }
                }
            }
        }
    }

    /*
     * 加载页面
     */
    void LoadPages() {

        Assembly asm = Assembly.GetExecutingAssembly();
        Type[] types = asm.GetTypes();

        foreach (Type cls in types) {

            // Only direct subclasses of BasePage are registered. Each one needs a child of this
            // object named with the class's simple name, or FindChild returns null and .gameObject
            // throws.
            if (cls.BaseType == typeof(BasePage)) {
                GameObject page = transform.FindChild(cls.Name).gameObject;
                // Calls the page's (GameObject, UIManager) constructor.
                object o = asm.CreateInstance(
                    cls.FullName,
                    false,
                    BindingFlags.CreateInstance,
                    null,
                    new object[] { page , this},
                    null, null);

                pages.Add(
                    cls.FullName,
                    o
                );

            }
        }
    }

    

    void Start () {
        s_font = font;
        gameObject.AddComponent<FirstLoad>();


    }

    public void UIManagerStart() {
        LoadConfigs();

        LoadPages();

        NetManager.init(this);

        // History is static and survives a reload, so a non-empty history means the UI was rebuilt
        // mid-session. In that case the login page is hidden and the last page is shown again.
        if (BasePage.pageHistory.Count != 0) {
            
            LoginPage loginPage = findPages<LoginPage>();
            loginPage.page.SetActive(false);
            
            HistoryInfo currInfo = BasePage.pageHistory[BasePage.pageHistory.Count - 1];
            BasePage currPage = findPages(currInfo.pageName);
            currPage.reShow();
            BasePage.nowPageName = currInfo.pageName;

        }

        // Hero items queued before the pages existed are added now, with MainScrollPage passed
        // along, and then the queue is emptied.
        if (PlayManager.instance.heroItems.Count != 0) {
            for (int i = 0; i < PlayManager.instance.heroItems.Count; i++) {
                ItemInfo itemInfo = PlayManager.instance.heroItems[i];
                PlayManager.instance.addItem(
                    itemInfo.itemNo,
                    itemInfo.count,
                    findPages<MainScrollPage>()
                );
            }
            PlayManager.instance.heroItems.Clear();
        }

        TopMenu tMenu = findPages<TopMenu>();
        tMenu.setTili();
        tMenu.setMoneyAndDimonds();
    }

    

	// Update is called once per frame
    void Update() {
        // Network messages are handled here, on the main thread.
        NetManager.dealMsgs();
    }

    void OnDestroy() {
        CancelInvoke();
    }

    void OnApplicationQuit()
    {
        Debug.Log("OnApplicationQuit");
        try {
            // Each shutdown step is tried on its own, so that one failure does not skip the rest.
            NetManager.recvThread.Abort();
        } catch { }
        try {
            NetManager.sendThread.Abort();
        } catch { }
        try {
            NetManager.socket.Close();
        } catch { }
    }
}
