/*
 * Drives the game client from tests the way a player would. One in-process GameServer.Server is
 * started on the first Start and shared by every test. Start resets the client's static
 * singletons, page history and message queues, points Scenes at the source folder and a fresh
 * persistent folder, loads scene 0, and runs frames until the login page exists. Tests then find
 * objects by path through Driver, type and click, and call Until or Reply to run frames until the
 * server's answer has been handled. Test parallelization is turned off for the assembly because
 * all of this state is static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using com.seltavio.kernel;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Joins the game as the player does: the in-process server stand-in, scene 0, frames, clicks.</summary>
public static class Play
{
    /// <summary>
    /// Created on the first Start and reused by every later test in the process; nothing here stops
    /// it.
    /// </summary>
    static GameServer.Server server;
    /// <summary>
    /// Counter for NewUser, incremented atomically so each name in one run differs.
    /// </summary>
    static int accounts;

    public static GameServer.Server Server { get { return server; } }

    public static string Src
    {
        get
        {
            // Walks up one directory at a time from the test output folder until it reaches a
            // folder holding src/Game.csproj.
            string d = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(d, "src", "Game.csproj"))) d = Path.GetDirectoryName(d);
            return Path.Combine(d, "src");
        }
    }

    /// <summary>Fresh game state and a fresh persistent folder, scene 0 loaded and started.</summary>
    public static string Start(string persistent = null)
    {
        if (server == null) server = GameServer.Server.Start(0);
        UnityEngine.Debug.quiet = true;
        // With no argument, each start gets its own temp folder under game-tests, so saved data
        // does not carry over between tests. Passing an existing folder lets a test start again on
        // earlier data.
        persistent = persistent ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        // These resets make each test start from scratch: otherwise the page history, the current
        // page name, the debug text and both message queues would leak from the previous test.
        PlayManager.instance = new PlayManager();
        BasePage.pageHistory.Clear();
        BasePage.nowPageName = string.Empty;
        FirstLoad.gui_debug_txt = string.Empty;
        lock (NetManager.inRecvMsg) NetManager.inRecvMsg.Clear();
        NetManager.waitForMsgs.Clear();
        Scenes.Setup(Src, persistent, "127.0.0.1", server.Port);
        Engine.LoadScene(0);
        // Loading spreads over frames, so Start returns only once LoginPage is found, and callers
        // can click straight away.
        Until(() => Page<LoginPage>() != null);
        return persistent;
    }

    public static UIManager Ui { get { return Driver.Find("Canvas").GetComponent<UIManager>(); } }

    public static T Page<T>() where T : BasePage
    {
        GameObject canvas = Driver.Find("Canvas");
        // Returns null while there is no Canvas or no UIManager, so Until can poll it before the
        // scene is up without throwing.
        UIManager ui = canvas == null ? null : canvas.GetComponent<UIManager>();
        return ui == null ? null : ui.findPages<T>();
    }

    /// <summary>Runs frames (and lets replies arrive) until the condition holds.</summary>
    public static void Until(Func<bool> done, int frames = 2000)
    {
        // At 2000 frames of 1/30 s each, the limit is about 67 game seconds. The 2 ms sleep gives
        // the in-process server time to answer between frames.
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(1f / 30);
            if (done()) return;
            Thread.Sleep(2);
        }
        // On timeout, the failure message carries Driver.Show()'s output after the first line.
        Assert.Fail("condition not reached\n" + Driver.Show());
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame(1f / 30);
    }

    public static bool Active(string path) { return Driver.Find(path) != null; }

    public static string Text(string path) { return Driver.TextAt(path); }

    /// <summary>Waits for the mask to close (the reply handled).</summary>
    public static void Reply() { Until(() => !Active("ConnectMask") && NetManager.waitForMsgs.Count == 0); }

    /// <summary>
    /// Example: user3_41234. The counter keeps names unique within a run, and the last up-to-five
    /// tick digits vary them between runs.
    /// </summary>
    public static string NewUser() { return "user" + Interlocked.Increment(ref accounts) + "_" + DateTime.Now.Ticks % 100000; }

    /// <summary>A new account through the login view, its nickname set and its first hero taken.</summary>
    public static string LoginNew()
    {
        string user = LoginToNickname();
        Driver.Type("LoginPage/SetNickNameView/nickName/nickNameInput", "Nick" + user);
        Driver.Click("LoginPage/SetNickNameView/ConfirmBtn");
        // Clicking NewHeroPage's button waits until the hero table is filled and the page is
        // shown; the click would find nothing earlier.
        Until(() => PlayManager.instance.heroTabel.Count > 0 && Active("NewHeroPage"));
        Driver.Click("NewHeroPage/Button");
        Reply();
        return user;
    }

    /// <summary>A new account logged in through the login view, up to the nickname view.</summary>
    public static string LoginToNickname()
    {
        string user = NewUser();
        // The login view may be behind the enter-game view, so startGame is clicked first when
        // that view is active.
        if (Active("LoginPage/EnterGameView")) Driver.Click("LoginPage/EnterGameView/startGame");
        Driver.Type("LoginPage/LoginView/username/usernameInput", user);
        Driver.Type("LoginPage/LoginView/password/passwordInput", "secret");
        Driver.Click("LoginPage/LoginView/LoginBtn");
        // Login counts as done only when the nickname view shows and the login view has gone.
        Until(() => Active("LoginPage/SetNickNameView") && !Active("LoginPage/LoginView"));
        return user;
    }

    /// <summary>
    /// Looks up the server-side account by the client's current userId, so it needs a logged-in
    /// account.
    /// </summary>
    public static GameServer.Account Account { get { return server.accounts[PlayManager.instance.userId]; } }

    public static string ErrorText { get { return Active("ErrorMsgPanel") ? Text("ErrorMsgPanel/ErrMsgBox/MsgText") : null; } }

    public static void CloseError() { Driver.Click("ErrorMsgPanel/ErrMsgBox/Button"); }
}
