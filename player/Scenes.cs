// The example host: builds the two scenes the game expects (the scenes themselves are not
// written; pages and their children come from the engine stand-in's find-or-create rule).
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
