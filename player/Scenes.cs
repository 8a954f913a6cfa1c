// The example host: builds the two scenes the game expects (the scenes themselves are not
// written; pages and their children come from the engine stand-in's find-or-create rule, and
// the host sets the starting state and the one binding the scene would hold).
using System.IO;
using System.Linq;
using UnityEngine;
using com.seltavio.kernel;

public static class Scenes
{
    /// <summary>Sets the paths and the server, registers scene 0 (UI) and scene 1 (battle).</summary>
    public static void Setup(string srcDir, string persistentDir, string serverIp, int serverPort)
    {
        Application.dataPath = srcDir;
        Application.persistentDataPath = persistentDir;
        NetManager.serverIp = serverIp;
        NetManager.serverPort = serverPort;
        Engine.RegisterScene(0, BuildUi);
        Engine.RegisterScene(1, BuildBattle);
    }

    static void BuildUi()
    {
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<UIManager>();
        // MapPage counts its Maps children instead of finding them by name.
        string csv = File.ReadAllText(Application.streamingAssetsPath + "/configs/Adventure.csv");
        int chapters = csv.Split('\n').Skip(1).Where(l => l.Trim().Length > 0).Select(l => l.Split(',')[1]).Distinct().Count();
        Transform maps = canvas.transform.FindChild("MapPage").FindChild("ChapterPanel").FindChild("Maps");
        for (int i = 1; i <= chapters; i++) maps.FindChild("Map" + i);
        // Only LoginPage's EnterGameView is on screen; each page and the sub-views below are shown by the code.
        foreach (System.Type cls in typeof(UIManager).Assembly.GetTypes().Where(t => t.BaseType == typeof(BasePage)))
            canvas.transform.FindChild(cls.Name).gameObject.SetActive(cls == typeof(LoginPage));
        foreach (string path in new[] { "LoginPage/LoginView", "LoginPage/RegView", "LoginPage/SetNickNameView",
            "LoginPage/ServerListView", "BagPage/SellView", "BagPage/UseForHeroView", "FragPage/SellView",
            "HeroPage/HeroDetailPanel", "HeroPage/Panel" })
            Child(canvas.transform, path).SetActive(false);
        // The error box's button hides the panel (bound in the scene, not in the code).
        Child(canvas.transform, "ErrorMsgPanel/ErrMsgBox/Button").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(
            () => Child(canvas.transform, "ErrorMsgPanel").SetActive(false));
    }

    static GameObject Child(Transform t, string path)
    {
        foreach (string name in path.Split('/')) t = t.FindChild(name);
        return t.gameObject;
    }

    static void BuildBattle()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraControll>();
        camera.AddComponent<TestCreate>();
    }
}
