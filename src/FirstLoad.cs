/*
 * On first launch, copies the bundled streaming assets into a YDATA folder under the persistent
 * data path and then starts the UI; later launches find the marker file and start the UI directly.
 * UIManager.Start adds this component, and its Start runs the check. On Android the assets are
 * extracted from the package archive, elsewhere the streaming assets folder is copied recursively,
 * and both end under YDATA/assets. The marker is written only after the copy finishes.
 */
using UnityEngine;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

public class FirstLoad : MonoBehaviour {

    public const string DIR_NAME = "YDATA";

    public static string gui_debug_txt = string.Empty;

    public static string getPersistentDataPathByName(string name) {
        return Application.persistentDataPath + "/" + name;
    }

    /// <summary>
    /// Creates any missing ancestors first through recursion, then the directory itself; does
    /// nothing when the directory already exists.
    /// </summary>
    public static void createDirAndParent(string dirName) {
        DirectoryInfo dirInfo = new DirectoryInfo(dirName);
        if (!dirInfo.Exists) {
            DirectoryInfo parent = dirInfo.Parent;
            createDirAndParent(parent.FullName);
            dirInfo.Create();
        }
    }

    public void checkNeedLoad() {
        if (File.Exists(getPersistentDataPathByName(DIR_NAME + "/loaded"))) {
            CancelInvoke();
            UIManager uiManager = GetComponent<UIManager>();
            uiManager.UIManagerStart();
        } else {
            firstLoadStreamingAssets();
        }
    }

    public void firstLoadStreamingAssets()
    {
        Directory.CreateDirectory(getPersistentDataPathByName(DIR_NAME));
        FirstLoad.gui_debug_txt += "first load ..\r\n";
        if (Application.platform == RuntimePlatform.Android) {
            firstLoadStreamingAssetsAndroid();
        } else {
            firstLoadStreamingAssetsOthers();
        }
    }

    public void firstLoadStreamingAssetsAndroid() {
        FastZip fz = new FastZip();
        // On Android, dataPath is the package file, which is a zip archive. The filter extracts
        // the entries whose names match assets and keeps their assets/ prefix under YDATA.
        fz.ExtractZip(Application.dataPath, FirstLoad.getPersistentDataPathByName(FirstLoad.DIR_NAME), "assets");
        firstLoadOver();
    }

    public void CopyDir(string sourDir , string desDir)
    {
        DirectoryInfo sourDirInfo = new DirectoryInfo(sourDir);
        foreach (FileInfo fi in sourDirInfo.GetFiles())
        {
            
            // Existing files are overwritten, so a copy that was cut short earlier is simply done
            // again.
            File.Copy(fi.FullName, desDir + "/" + fi.Name, true);
        }

        foreach (DirectoryInfo di in sourDirInfo.GetDirectories())
        { 
            createDirAndParent(desDir + "/" + di.Name);
            CopyDir(di.FullName, desDir + "/" + di.Name);
        }

    }

    public void firstLoadStreamingAssetsOthers() {
        string desDir = getPersistentDataPathByName(DIR_NAME + "/assets");
        createDirAndParent(desDir);
        string sourDir = Application.streamingAssetsPath;

        CopyDir(sourDir, desDir);

        firstLoadOver();
    }

    public void firstLoadOver() {
        //拷贝完成的标记, 中途退出的下次重新拷贝
        File.WriteAllText(getPersistentDataPathByName(DIR_NAME + "/loaded"), string.Empty);
        UIManager uiManager = GetComponent<UIManager>();
        uiManager.UIManagerStart();
    }

    void Start() {

        checkNeedLoad();
    }

    void OnGUI()
    {

        GUI.color = Color.yellow;

        
        // Draws the collected debug text in yellow at the top left of the screen.
        GUI.Label(new Rect(10, 10, 400, 960), gui_debug_txt);
    }
}
