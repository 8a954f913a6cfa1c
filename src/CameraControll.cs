/*
 * Runs the battle camera's screen: on Awake it finds its child objects by fixed names, stores the
 * instance and two children in static fields, and hides the skill buttons, mask camera and result
 * panel. Each Update handles queued network messages. showWin and showFail both go through
 * showPanel, which brings the panel to the front and hides both of its halves before one is shown
 * and filled from the config tables. setSlider maps a hero's energy onto its skill button.
 */
using UnityEngine;
using UnityEngine.UI;
using com.seltavio.kernel;
using com.seltavio.bus.item;
using com.seltavio.bus.hero;
using com.seltavio.bus.adventure;

/// <summary>
/// The battle scene's controller on the battle camera: load bar, chest and money counters, the
/// skill buttons with their energy bars, and the result panel.
/// </summary>
public class CameraControll : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened controller.
    /// </summary>
    public static CameraControll instance;
    public static GameObject s_plane;
    public static GameObject s_maskCamera;

    public Slider loadBar;
    public Text loadText;
    public Text boxNumText;
    public Text moneyNumText;
    public int boxNum;
    public int moneyNum;
    /// <summary>
    /// Slot i holds the child Skill&lt;i&gt;, and setSlider indexes it by a hero's list_id.
    /// </summary>
    public Image[] skill_btns = new Image[5];
    public GameObject target;
    public GameObject resultPanel;

    void Awake()
    {
        instance = this;
        s_plane = transform.FindChild("Plane").gameObject;
        s_maskCamera = transform.FindChild("MaskCamera").gameObject;
        s_maskCamera.SetActive(false);
        target = transform.FindChild("Target").gameObject;

        Transform canvas = transform.FindChild("Canvas");
        loadBar = canvas.FindChild("loadBar").GetComponent<Slider>();
        loadText = canvas.FindChild("loadText").GetComponent<Text>();
        boxNumText = canvas.FindChild("boxNum").GetComponent<Text>();
        moneyNumText = canvas.FindChild("moneyNum").GetComponent<Text>();
        for (int i = 0; i < skill_btns.Length; i++)
        {
            skill_btns[i] = canvas.FindChild("SkillBtns").FindChild("Skill" + i).GetComponent<Image>();
            skill_btns[i].gameObject.SetActive(false);
        }
        resultPanel = canvas.FindChild("ResultPanel").gameObject;
        resultPanel.SetActive(false);
        Button backBtn = resultPanel.transform.FindChild("BackBtn").GetComponent<Button>();
        backBtn.onClick.AddListener(delegate
        {
            // The back button returns to scene 0.
            Application.LoadLevel(0);
        });
    }

    void Update()
    {
        NetManager.dealMsgs();
    }

    public void showPanel()
    {
        // Under the Unity UI, the last sibling is drawn on top.
        resultPanel.transform.SetAsLastSibling();
        resultPanel.SetActive(true);
        resultPanel.transform.FindChild("Win").gameObject.SetActive(false);
        resultPanel.transform.FindChild("Fail").gameObject.SetActive(false);
    }

    public void showFail()
    {
        showPanel();
        Transform fail = resultPanel.transform.FindChild("Fail");
        fail.gameObject.SetActive(true);
        // The title uses PlayManager's current task, whereas showWin is given its task number.
        fail.FindChild("Title").GetComponent<Text>().text = UIManager.findConfigDao<AdventureConfigDao>().findByTaskNo(PlayManager.instance.curTaskNo).taskName;
    }

    public void showWin(int taskNo, int[] itemNos, int[] itemNums, int[] heroNos, int star)
    {
        showPanel();
        Transform win = resultPanel.transform.FindChild("Win");
        win.gameObject.SetActive(true);
        win.FindChild("Title").GetComponent<Text>().text = UIManager.findConfigDao<AdventureConfigDao>().findByTaskNo(taskNo).taskName;
        Transform starList = win.FindChild("StarList");
        // In Unity, Destroy takes effect at the end of the frame, so childCount stays the same
        // while the loop runs and every old star is removed.
        for (int i = 0; i < starList.childCount; i++)
        {
            GameObject.Destroy(starList.GetChild(i).gameObject);
        }
        // One star image per star earned; for example, star 3 adds three images.
        for (int i = 0; i < star; i++)
        {
            GameObject go = new GameObject("star");
            go.AddComponent<Image>().sprite = Utils.fromPath(ConstManager.STAR_PATH);
            // Passing false keeps the star's local layout instead of its world position.
            go.transform.SetParent(starList, false);
        }
        ItemConfigDao itemDao = UIManager.findConfigDao<ItemConfigDao>();
        string rewards = string.Empty;
        // itemNos and itemNums are read in parallel, one line per reward, as "name xN".
        for (int i = 0; i < itemNos.Length; i++)
        {
            rewards += itemDao.findByNo(itemNos[i]).itemName + " x" + itemNums[i] + "\n";
        }
        win.FindChild("Rewards").GetComponent<Text>().text = rewards;
        HeroConfigDao heroDao = UIManager.findConfigDao<HeroConfigDao>();
        string team = string.Empty;
        for (int i = 0; i < heroNos.Length; i++)
        {
            team += heroDao.findByNo(heroNos[i]).heroName + " ";
        }
        win.FindChild("Team").GetComponent<Text>().text = team;
    }

    public void setSlider(Hero h)
    {
        // Only camp 0 heroes with list_id 0 to 4 have a button. Energy 45 sets the slider to 0.45.
        if (h.camp == 0 && h.list_id < 5)
        {
            skill_btns[h.list_id].transform.FindChild("Slider").GetComponent<Slider>().value = h.nowEnegry / 100f;
        }
    }
}
