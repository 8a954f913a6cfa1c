/*
 * Fills the adventure detail panel for one task number from its config and the player's saved
 * progress, and sends its go button to the fight-preparation page. The constructor resolves each
 * widget once by path under TaskDesPanel. Each call to setAdventurePage clears and rebuilds the
 * star row, the enemy icons and the drop icons, and shows the sweep panel only at three or more
 * stars. The config DAOs are read in field initializers, so UIManager.LoadConfigs must have filled
 * the DAO table before any instance is created.
 */
using UnityEngine;
using UnityEngine.UI;
using com.seltavio.bus.adventure;
using com.seltavio.bus.hero;
using com.seltavio.bus.item;
using com.seltavio.json;
using com.seltavio.kernel;

public class AdventurePage : BasePage {
    public GameObject starList;
    public GameObject buffIcons;
    public Text desText;
    public Text titleText;
    public AdventureConfigDao adventureConfigDao = UIManager.findConfigDao<AdventureConfigDao>();
    public ItemConfigDao itemConfigDao = UIManager.findConfigDao<ItemConfigDao>();
    public MonsterConfigDao monsterConfigDao = UIManager.findConfigDao<MonsterConfigDao>();
    public HeroConfigDao heroConfigDao = UIManager.findConfigDao<HeroConfigDao>();

    public GameObject enemyPanel;
    public GameObject dropPanel;
    public Text tiliText;
    public Button goBtn;
    public GameObject sweepPanel;
    public Button sweepBtn;
    public Text sweepNeedItemName;
    public Image sweepNeedItemIcon;
    public Text sweepNeedNumText;
    public Text leaveText;

    /// <summary>
    /// Every path must exist under the page object. findChild returns null for a missing segment,
    /// and the GetComponent call after it would then throw. Names such as EnmeyPanel and BuffIcos
    /// must match the scene objects exactly as written.
    /// </summary>
    public AdventurePage(GameObject page, UIManager uiManager) {
        this.page = page;
        this.uiManager = uiManager;
        starList = findChild(
            "TaskDesPanel",
            "StarList"
        );
        buffIcons = findChild(
            "TaskDesPanel",
            "BuffIcos"
        );
        desText = findChild(
            "TaskDesPanel",
            "Des"
        ).GetComponent<Text>();
        titleText = findChild(
            "TaskDesPanel",
            "Title"
        ).GetComponent<Text>();
        enemyPanel = findChild(
            "TaskDesPanel",
            "EnmeyPanel"
        );
        dropPanel = findChild(
            "TaskDesPanel",
            "DropPanel"
        );
        tiliText = findChild(
            "TaskDesPanel",
            "tili"
        ).GetComponent<Text>();
        goBtn = findChild(
            "TaskDesPanel",
            "GoBtn"
        ).GetComponent<Button>();
        sweepPanel = findChild(
            "TaskDesPanel",
            "Panel"
        );
        sweepBtn = findChild(
            "TaskDesPanel",
            "Panel",
            "SweepBtn"
        ).GetComponent<Button>();
        sweepNeedItemName = findChild(
            "TaskDesPanel",
            "Panel",
            "itemName"
        ).GetComponent<Text>();
        sweepNeedItemIcon = findChild(
            "TaskDesPanel",
            "Panel",
            "Image"
        ).GetComponent<Image>();
        sweepNeedNumText = findChild(
            "TaskDesPanel",
            "Panel",
            "SweepNum"
        ).GetComponent<Text>();
        leaveText = findChild(
            "TaskDesPanel",
            "leaveText"
        ).GetComponent<Text>();
    }

    /// <summary>
    /// Can be called again for another task, because each section removes what an earlier call
    /// built before adding new children.
    /// </summary>
    public void setAdventurePage(int taskNo) {
        AdventureInfo advInfo = (AdventureInfo)PlayManager.instance.adventureTabel[taskNo];
        AdventureConfig advConfig = adventureConfigDao.findByTaskNo(taskNo);
        // A task with no progress entry gets a fresh record with zero attempts and zero stars, so
        // the counter reads like 0 / 5 and no stars are drawn.
        if (advInfo == null) {
            advInfo = new AdventureInfo();
            advInfo.dayCount = 0;
            advInfo.star = 0;
        }
        leaveText.text = advInfo.dayCount + " / " + advConfig.dayCount;

        //star
        for (int i = 0; i < starList.transform.childCount; i++) {
            // GameObject.Destroy only takes effect at the end of the frame, so childCount does not
            // shrink during this loop and each old child is visited once.
            GameObject child = starList.transform.GetChild(i).gameObject;
            GameObject.Destroy(child);
        }
        // Adds one plain Image per earned star. Passing false to SetParent keeps the new object's
        // local layout instead of its world position.
        for (int i = 0; i < advInfo.star; i++) {
            GameObject star = new GameObject("star");
            star.AddComponent<Image>();
            star.GetComponent<Image>().sprite = Utils.fromPath(ConstManager.STAR_PATH);
            star.transform.SetParent(starList.transform, false);
        }

        titleText.text = advConfig.taskName;
        // textLine turns the literal backslash-n sequences in config text into real line breaks.
        desText.text = textLine(advConfig.taskDes);
        tiliText.text = advConfig.tili + "";

        sweepPanel.SetActive(false);
        // The sweep option appears only for a task cleared with three or more stars; below that
        // the panel stays hidden by the line above.
        if (advInfo.star >= 3) {
            sweepPanel.SetActive(true);
            // sweepNeedExtra is JSON listing item number and count pairs. Only the entry at index
            // 0 is displayed, and an empty list throws here.
            NeedExtraListJson nelj = Utils.json2object<NeedExtraListJson>(advConfig.sweepNeedExtra);
            for (int i = 0; i < 1; i++) {
                NeedExtraItemJson neij = nelj.list[i];
                ItemConfig item = itemConfigDao.findByNo(neij.ItemNo);
                sweepNeedItemIcon.sprite = Utils.fromPath(item.img);
                sweepNeedItemName.text = item.itemName;
                sweepNeedNumText.text = neij.ItemCount + "";
            }
            sweepBtn.onClick.RemoveAllListeners();
        }
        
        //enemy icons
        for (int i = 0; i < enemyPanel.transform.childCount; i++) {
            GameObject child = enemyPanel.transform.GetChild(i).gameObject;
            GameObject.Destroy(child);
        }
        // monsterList is a comma-separated list of monster numbers, so "3,7,12" gives three icons.
        // int.Parse throws on an empty or non-numeric entry.
        string[] monsterList = advConfig.monsterList.Split(new char[] { ',' });
        for (int i = 0; i < monsterList.Length; i++) {
            int monseter = int.Parse(monsterList[i]);
            MonsterConfig moc = monsterConfigDao.findByNo(monseter);
            // The icon comes from the item that represents the monster's hero, found by the hero
            // item type and the hero number.
            ItemConfig heroItem = itemConfigDao.findByRealNo(ConstManager.HERO_ITEM_TYPE, moc.heroNo);
            GameObject item = uiManager.InstancePrefab("HeroIconPref", enemyPanel.transform);
            Image heroIcon = item.GetComponent<Image>();
            // This local hides the page's starList field and refers to the star row inside the new
            // prefab instance.
            GameObject starList = item.transform.FindChild("StarList").gameObject;
            Text levelText = item.transform.FindChild("Text").GetComponent<Text>();
            heroIcon.sprite = Utils.fromPath(heroItem.img);
            levelText.text = "lv." + moc.level;

            // Clears any stars the prefab carries by default before drawing the monster's own star
            // count.
            for (int j = 0; j < starList.transform.childCount; j++) {
                GameObject child = starList.transform.GetChild(j).gameObject;
                GameObject.Destroy(child);
            }
            for (int j = 0; j < moc.star; j++) {
                GameObject star = new GameObject("star");
                star.AddComponent<Image>();
                star.GetComponent<Image>().sprite = Utils.fromPath(ConstManager.STAR_PATH);
                star.transform.SetParent(starList.transform, false);
            }
        }


        //drop icons
        for (int i = 0; i < dropPanel.transform.childCount; i++) {
            GameObject child = dropPanel.transform.GetChild(i).gameObject;
            GameObject.Destroy(child);
        }
        // dropList uses the same comma-separated format, with item numbers instead of monster
        // numbers.
        string[] dropItems = advConfig.dropList.Split(new char[] { ',' });
        for (int i = 0; i < dropItems.Length; i++) {
            int itemNo = int.Parse(dropItems[i]);
            ItemConfig item = itemConfigDao.findByNo(itemNo);
            GameObject newObj = new GameObject("item");
            newObj.transform.SetParent(dropPanel.transform, false);
            newObj.AddComponent<Image>();
            newObj.GetComponent<Image>().sprite = Utils.fromPath(item.img);
        }

        //btns
        goBtn.onClick.RemoveAllListeners();
        // Listeners are cleared first so that repeated calls do not stack handlers. The delegate
        // captures this call's taskNo.
        goBtn.onClick.AddListener(delegate {
            jumpToGo(taskNo);
        });
    }

    public void jumpToGo(int taskNo) {
        GoFightPage gfPage = uiManager.findPages<GoFightPage>();
        // Opens the fight setup for the task with the player's current heroes, passing 0 as the
        // middle argument.
        gfPage.setGoFightPage(taskNo, 0, PlayManager.instance.heros);
        gfPage.page.transform.SetAsLastSibling();
        gfPage.page.SetActive(true);
    }

    public override void show() {
        // Moving the page to the last sibling makes Unity UI draw it above the other pages under
        // the same parent.
        page.transform.SetAsLastSibling();
        page.SetActive(true);
    }
}
