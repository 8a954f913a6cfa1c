/*
 * Lets the player pick up to five heroes for a task and start the adventure. setGoFightPage is the
 * single redraw routine: it rebuilds the list of unpicked heroes, filtered by a band of config
 * indx values and ordered by level, the panel of picked heroes ordered by indx, and the team
 * power. The selection travels between calls as a comma-separated string, so the filter buttons
 * and heroChose both feed it back into setGoFightPage. The fight button sends the start request,
 * and startAdvCallBack stores the returned battle arrays on PlayManager and loads scene index 1.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using com.seltavio.kernel;
using UnityEngine.Events;
using System.Collections.Generic;
using com.seltavio.bus.hero;
using com.seltavio.bus.item;

public class GoFightPage : BasePage 
{
    public Button fightBtn;
    public GameObject chosePanel;
    public Button typeAllBtn;
    public Button typefrontBtn;
    public Button typeMidBtn;
    public Button typeBackBtn;
    public GameObject heroContent;
    public Text fightNumText;

    /// <summary>
    /// Task being prepared, current filter (0 for all, 1 to 3 for an indx band) and picked hero
    /// numbers; all three are reset by each setGoFightPage call.
    /// </summary>
    public int curTaskNo;
    public int curType;
    public List<int> choseHeros = new List<int>();

    public HeroExpConfigDao heroExpConfigDao = UIManager.findConfigDao<HeroExpConfigDao>();
    public HeroConfigDao heroConfigDao = UIManager.findConfigDao<HeroConfigDao>();
    public ItemConfigDao itemConfigDao = UIManager.findConfigDao<ItemConfigDao>();

    public GoFightPage(GameObject page, UIManager uiManager)
    {
        this.page = page;
        this.uiManager = uiManager;
        fightBtn = findChild("SelectHeroPanel", "Button").GetComponent<Button>();
        chosePanel = findChild("SelectHeroPanel", "ChosedPanel");
        typeAllBtn = findChild("SelectHeroPanel", "TypeSel", "all").GetComponent<Button>();
        typefrontBtn = findChild("SelectHeroPanel", "TypeSel", "front").GetComponent<Button>();
        typeMidBtn = findChild("SelectHeroPanel", "TypeSel", "mid").GetComponent<Button>();
        typeBackBtn = findChild("SelectHeroPanel", "TypeSel", "back").GetComponent<Button>();
        heroContent = findChild("SelectHeroPanel", "HeroList", "HeroContent");
        fightNumText = findChild("SelectHeroPanel", "NumPanel", "FightNum").GetComponent<Text>();

        // Each filter button passes the current selection back in, so switching tabs keeps the
        // picked heroes.
        typeAllBtn.onClick.AddListener(delegate() { setGoFightPage(curTaskNo, 0, HeroList2String(choseHeros)); });
        typefrontBtn.onClick.AddListener(delegate() { setGoFightPage(curTaskNo, 1, HeroList2String(choseHeros)); });
        typeMidBtn.onClick.AddListener(delegate() { setGoFightPage(curTaskNo, 2, HeroList2String(choseHeros)); });
        typeBackBtn.onClick.AddListener(delegate() { setGoFightPage(curTaskNo, 3, HeroList2String(choseHeros)); });
    }

    /// <summary>
    /// Records the selection string and task number on PlayManager before sending
    /// START_ADVENTURE_CMD, with the task at position 6 and the picked hero numbers as an int array
    /// at position 7.
    /// </summary>
    public void sendGoFightMsg()
    {

        List<Message> msgs = new List<Message>();
        Message msg = new Message();
        PlayManager.instance.heros = HeroList2String(choseHeros);
        PlayManager.instance.curTaskNo = curTaskNo;
		msg.data = new object[]{MsgCmd.START_ADVENTURE_CMD,DateTime.Now.Ticks, PlayManager.instance.userId, 0, 0L, 0, curTaskNo, choseHeros.ToArray()};
        msgs.Add(msg);
        NetManager.sendMsg(msgs, startAdvCallBack);
    }

    /// <summary>
    /// On an error only the mask is closed and the code shown. On success the item, monster, wave
    /// and index arrays at reply positions 8 to 12 are copied onto PlayManager, NetManager's
    /// uiManager reference is cleared and build scene 1 is loaded.
    /// </summary>
    public void startAdvCallBack(List<Message> msgs)
    {
		Message msg = msgs[0];
		if(msg.errorCode != 0)
		{
			ConnectMask mask = uiManager.findPages<ConnectMask>();
			mask.close();
			showErrMsg(msg.errorCode);
		}
		else
		{
	        int taskNo = (int)msgs[0].data[6];
	        bool result = (bool)msgs[0].data[7];
	        int[] itemNos = (int[])msgs[0].data[8];
	        int[] itemCounts = (int[])msgs[0].data[9];
	        int[] monsterNos = (int[])msgs[0].data[10];
	        int[] waveNums = (int[])msgs[0].data[11];
	        int[] monsterIndxs = (int[])msgs[0].data[12];

	        PlayManager.instance.itemNos = itemNos;
	        PlayManager.instance.itemCounts = itemCounts;
	        PlayManager.instance.monsterNos = monsterNos;
	        PlayManager.instance.waveNums = waveNums;
	        PlayManager.instance.monsterIndxs = monsterIndxs;
	        NetManager.uiManager = null;
	        Application.LoadLevel(1);
		}
    }

    /// <summary>
    /// Rebuilds the whole page. heroList is already a string snapshot, so clearing choseHeros first
    /// does not lose the selection; the parsed list then replaces it.
    /// </summary>
    public void setGoFightPage(int taskNo, int sortMethod, string heroList)
    {
        curTaskNo = taskNo;
        curType = sortMethod;
        choseHeros.Clear();
        choseHeros = HeroString2List(heroList);
        fightBtn.onClick.RemoveAllListeners();
        fightBtn.onClick.AddListener(delegate()
        {
            sendGoFightMsg();
        });

        // sortMethod 0 keeps every indx. For a band, if HERO_NUM were 10, sortMethod 2 would give
        // indx 11 to 20 and sortMethod 3 would give 21 to 30.
        int minIndx = 0, maxIndx = int.MaxValue;
        if (sortMethod > 0)
        {
            minIndx = (sortMethod - 1) * HeroPage.HERO_NUM + 1;
            maxIndx = sortMethod * HeroPage.HERO_NUM;
        }

        for (int i = 0; i < heroContent.transform.childCount; i++)
        {
            GameObject child = heroContent.transform.GetChild(i).gameObject;
            GameObject.Destroy(child);
        }
        // Insertion sort by level, highest first: a hero goes before the first listed hero with a
        // strictly lower level, so equal levels keep table order. Levels 5, 8, 5 become 8, 5, 5.
        List<HeroInfo> heros = new List<HeroInfo>();
        foreach (HeroInfo info in PlayManager.instance.heroTabel.Values)
        {
            HeroConfig config = heroConfigDao.findByNo(info.heroNo);
            if (config.indx < minIndx || config.indx > maxIndx)
            {
                continue;
            }
            HeroExpConfig expConfig = heroExpConfigDao.findByExp(info.heroNo, info.heroExp);

            bool find = false;
            for (int i = 0; i < heros.Count; i++)
            {
                HeroInfo oldInfo = heros[i];
                HeroExpConfig oldExpConfig = heroExpConfigDao.findByExp(oldInfo.heroNo, oldInfo.heroExp);
                if (expConfig.level > oldExpConfig.level)
                {
                    heros.Insert(i, info);
                    find = true;
                    break;
                }
            }
            if (!find)
            {
                heros.Add(info);
            }
        }

        for (int i = 0; i < heros.Count; i++)
        {
            HeroInfo info = heros[i];
            HeroConfig config = heroConfigDao.findByNo(info.heroNo);
            if (config.indx < minIndx || config.indx > maxIndx)
            {
                continue;
            }
            // Picked heroes are left out of this list because they are drawn in the picked panel
            // instead.
            if (choseHeros.Contains(info.heroNo))
            {
                continue;
            }

            GameObject heroObj = uiManager.InstancePrefab("OneHeroPref", heroContent.transform);
            // The hero's icon comes from the item config whose real number is this hero, looked up
            // under the hero item type.
            ItemConfig itemConfig = itemConfigDao.findByRealNo(ConstManager.HERO_ITEM_TYPE, info.heroNo);

            GameObject starPanel = heroObj.transform.FindChild("StarList").gameObject;
            Text heroLv = heroObj.transform.FindChild("Lv").GetComponent<Text>();
            HeroExpConfig heroExpConfig = heroExpConfigDao.findByExp(info.heroNo, info.heroExp);
            heroLv.text = heroExpConfig.level.ToString();

            // Any stars already in the prefab are cleared, then one star image is created per
            // point of heroStar.
            for (int j = 0; j < starPanel.transform.childCount;j++ )
            {
                GameObject child = starPanel.transform.GetChild(j).gameObject;
                GameObject.Destroy(child);
            }

            for (int j = 0; j < info.heroStar; j++)
            {
                GameObject starObj = new GameObject("star");
                starObj.AddComponent<Image>();
                starObj.GetComponent<Image>().sprite = Utils.fromPath(ConstManager.STAR_PATH);
                starObj.transform.SetParent(starPanel.transform, false);
            }
            Button heroBtn = heroObj.GetComponent<Button>();
            heroBtn.image.sprite = Utils.fromPath(itemConfig.img);
            heroBtn.onClick.RemoveAllListeners();
            // The delegate captures this iteration's heroExpConfig, so a click picks this row's
            // hero.
            heroBtn.onClick.AddListener(delegate()
                {
                    heroChose(heroExpConfig.heroNo);
                });
        }

        // The picked panel is not band-filtered, so picked heroes stay visible on every tab.
        for (int i = 0; i < chosePanel.transform.childCount; i++)
        {
            GameObject child = chosePanel.transform.GetChild(i).gameObject;
            GameObject.Destroy(child);
        }

        // Picked heroes are reordered by config indx before drawing; because choseHeros is
        // replaced, this is also the order sendGoFightMsg sends.
        choseHeros = sortHeroNos(choseHeros);
        for (int i = 0; i < choseHeros.Count; i++)
        {
            int heroNo = choseHeros[i];
            // The hero table is indexed by hero number and its values are cast to HeroInfo.
            HeroInfo info = PlayManager.instance.heroTabel[heroNo] as HeroInfo;
            GameObject heroObj = uiManager.InstancePrefab("OneHeroPref", chosePanel.transform);
            ItemConfig itemConfig = itemConfigDao.findByRealNo(ConstManager.HERO_ITEM_TYPE, info.heroNo);

            GameObject starPanel = heroObj.transform.FindChild("StarList").gameObject;
            Text heroLv = heroObj.transform.FindChild("Lv").GetComponent<Text>();
            HeroExpConfig heroExpConfig = heroExpConfigDao.findByExp(info.heroNo, info.heroExp);
            heroLv.text = heroExpConfig.level.ToString();

            for (int j = 0; j < starPanel.transform.childCount; j++)
            {
                GameObject child = starPanel.transform.GetChild(j).gameObject;
                GameObject.Destroy(child);
            }

            for (int j = 0; j < info.heroStar; j++)
            {
                GameObject starObj = new GameObject("star");
                starObj.AddComponent<Image>();
                starObj.GetComponent<Image>().sprite = Utils.fromPath(ConstManager.STAR_PATH);
                starObj.transform.SetParent(starPanel.transform, false);
            }
            Button heroBtn = heroObj.GetComponent<Button>();
            heroBtn.image.sprite = Utils.fromPath(itemConfig.img);
            heroBtn.onClick.RemoveAllListeners();
            heroBtn.onClick.AddListener(delegate()
            {
                // Clicking a picked hero calls heroChose, which removes it from the selection.
                heroChose(heroNo);
            });
        }

        // Team power is summed over the picked heroes only; with none picked it shows 0.
        fightNumText.text = getTeamFight(choseHeros).ToString();

    }

    /// <summary>
    /// Toggles a hero: removes it if picked, otherwise adds it only while fewer than five are
    /// picked, so a sixth pick does nothing. The page is then redrawn with the same task and
    /// filter.
    /// </summary>
    public void heroChose(int heroNo)
    {
        if (choseHeros.Contains(heroNo))
        {
            choseHeros.Remove(heroNo);
        }
        else
        {
            if (choseHeros.Count < 5)
            {
                choseHeros.Add(heroNo);
                
            }
        }

        setGoFightPage(curTaskNo, curType, HeroList2String(choseHeros));
    }

    /// <summary>
    /// Joins hero numbers with commas, so [3, 7, 12] gives "3,7,12"; null or an empty list gives an
    /// empty string.
    /// </summary>
    public static string HeroList2String(List<int> heros)
    {
        if (heros == null || heros.Count == 0)
        {
            return string.Empty;
        }
        string val = heros[0].ToString();
        for (int i = 1; i < heros.Count; i++)
        {
            val = val + "," + heros[i];
        }
        return val;
    }

    /// <summary>
    /// Returns a new list ordered by config indx ascending; a hero goes before the first entry with
    /// a strictly greater indx, so equal values keep input order. Heroes with indx 4, 2, 9 come out
    /// as 2, 4, 9.
    /// </summary>
    public static List<int> sortHeroNos(List<int> heroNos)
    {
        List<int> result = new List<int>();
        for (int i = 0; i < heroNos.Count; i++)
        {
            int heroNo = heroNos[i];
            bool find = false;
            HeroConfig heroConfig = UIManager.findConfigDao<HeroConfigDao>().findByNo(heroNo);
            for (int j = 0; j < result.Count; j++)
            {
                int heroNo2 = result[j];
                HeroConfig heroConfig2 = UIManager.findConfigDao<HeroConfigDao>().findByNo(heroNo2);
                if (heroConfig.indx < heroConfig2.indx)
                {
                    result.Insert(j, heroNo);
                    find = true;
                    break;
                }
            }
            if (!find)
            {
                result.Add(heroNo);
            }
        }
        return result;
    }

    /// <summary>
    /// Reverses HeroList2String: null or empty gives an empty list, otherwise each comma-separated
    /// piece goes through int.Parse, which throws on a piece that is not a number.
    /// </summary>
    public static List<int> HeroString2List(string heroList)
    {
        if (heroList == null || heroList == string.Empty)
        {
            return new List<int>();
        }
        List<int> listval = new List<int>();
        string[] val = heroList.Split(',');
        for (int i = 0; i < val.Length; i++)
        {
            int heroNo = int.Parse(val[i]);
            listval.Add(heroNo);
        }
        return listval;
    }

    /// <summary>
    /// Adds up HeroPage.getHeroFight for each hero number in the list.
    /// </summary>
    public int getTeamFight(List<int> choseHeros)
    {
        int result = 0;
        for (int i = 0; i < choseHeros.Count; i++)
        {
            result += HeroPage.getHeroFight(choseHeros[i]);
        }
        return result;
    }
}
