/*
 * Shows one chapter map at a time from the Map1…MapN children, with previous and next buttons and
 * task buttons for each chapter. curMap is 1-based, and -1 means no chapter has been chosen yet,
 * in which case setMapPage takes PlayManager.instance.getLastMap(). setMapPage activates only that
 * map and hides the next or previous button at either end. It greys out tasks that checkCanAdv
 * rejects and wires the rest to uiManager.mapClick. show, reShow and showMap also keep the map id
 * in a MapPageInfo on the last page-history entry.
 */
using System;
using System.Collections.Generic;
using com.seltavio.kernel;
using com.seltavio.bus.item;
using com.seltavio.bus.adventure;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class MapPage : BasePage
{

    public GameObject chapterView;
    public GameObject maps;
    public GameObject[] allMap;
    public Button comTaskBtn;
    public Button preBtn;
    public Button nextBtn;
    public Button backBtn;
    public Button eliteTaskBtn;


    /// <summary>
    /// Map id that show starts from. The shown code only reads it.
    /// </summary>
    public int lastMapId = 1;
    /// <summary>
    /// 1-based chapter index, with -1 meaning not yet chosen. After the first setMapPage it keeps
    /// the current chapter across later opens.
    /// </summary>
    public int curMap = -1;

    public MapPage(GameObject page, UIManager uiManager)
    {
        this.page = page;
        this.uiManager = uiManager;
        chapterView = findChild("ChapterPanel");
        maps = findChild("ChapterPanel", "Maps");

        // The array size is the number of children under Maps, and each slot is looked up by name.
        // For example, 3 children are looked up as Map1, Map2 and Map3.
        allMap = new GameObject[maps.transform.childCount];
        for (int i = 0; i < allMap.Length; i++)
        {
            allMap[i] = findChild("ChapterPanel", "Maps", "Map" + (i + 1));

        }
        comTaskBtn = findChild("ChapterPanel", "ComTask").GetComponent<Button>();
        preBtn = findChild("ChapterPanel", "PreChapter").GetComponent<Button>();
        nextBtn = findChild("ChapterPanel", "NextChapter").GetComponent<Button>();
        backBtn = findChild("ChapterPanel", "Back").GetComponent<Button>();
        eliteTaskBtn = findChild("ChapterPanel", "EliteTask").GetComponent<Button>();

        // Removing listeners before adding one leaves exactly one handler on each button.
        preBtn.onClick.RemoveAllListeners();
        preBtn.onClick.AddListener(delegate
        {
            preChapter();
        });

        nextBtn.onClick.RemoveAllListeners();
        nextBtn.onClick.AddListener(delegate
        {
            nextChapter();
        });

    }


    public void preChapter()
    {
        // The lower bound is chapter 1. From 2 it moves to 1, and at 1 nothing happens.
        if (curMap > 1)
        {
            curMap--;
            setMapPage();
        }

    }

    public void nextChapter()
    {
        // The upper bound is allMap.Length, and chapter curMap + 1 must be unlocked before moving.
        // For example, with 3 maps and curMap 2, chapter 3 is checked.
        if (curMap < allMap.Length)
        {
            if (PlayManager.instance.isChapterUnLock(curMap + 1))
            {
                curMap++;
                setMapPage();
            }
            else
            {
                showErrMsg("unlock!");
            }

        }
    }

    public void setMapPage()
    {
        if (curMap == -1)
        {
            curMap = PlayManager.instance.getLastMap();
        }

        for (int i = 0; i < allMap.Length; i++)
        {
            allMap[i].SetActive(false);
        }
        // curMap - 1 turns the 1-based chapter into an array index, so curMap 1 activates
        // allMap[0].
        allMap[curMap - 1].SetActive(true);

        // Hides the arrow at each end. With a single map, both arrows are hidden.
        if (curMap == allMap.Length)
        {
            nextBtn.gameObject.SetActive(false);
        }
        else
        {
            nextBtn.gameObject.SetActive(true);
        }

        if (curMap == 1)
        {
            preBtn.gameObject.SetActive(false);
        }
        else
        {
            preBtn.gameObject.SetActive(true);
        }
        // Each config's taskNo maps to a child named "Task" + taskNo under the active map's Panel.
        List<AdventureConfig> taskConfigs = UIManager.findConfigDao<AdventureConfigDao>().findByChapterNo(curMap);

        for (int i = 0; i < taskConfigs.Count; i++)
        {
            int taskNo = taskConfigs[i].taskNo;
            String taskName = "Task" + taskNo;

            Button taskBtn = allMap[curMap - 1].transform.FindChild("Panel").FindChild(taskName).GetComponent<Button>();
            // Listeners are cleared on every call, so revisiting a chapter does not stack
            // handlers, and a locked task ends up with none.
            taskBtn.onClick.RemoveAllListeners();
            if (!PlayManager.instance.checkCanAdv(taskNo))
            {
                TestCreate.setImageGray(taskBtn.image);
                
            }
            else
            {
                TestCreate.setImageAct(taskBtn.image);
                
                // taskNo is declared inside the loop body, so each delegate captures its own task
                // number.
                taskBtn.onClick.AddListener(delegate
                {
                    uiManager.mapClick(taskNo);
                });
            }
        }

    }

    /// <summary>
    /// indx is the 1-based name suffix. Every map is hidden, Map + indx is activated, and the id is
    /// stored in the last history entry, which must hold a MapPageInfo. curMap is not changed here.
    /// </summary>
    public void showMap(int indx)
    {


        for (int i = 0; i < maps.transform.childCount; i++)
        {
            GameObject go = maps.transform.GetChild(i).gameObject;
            go.SetActive(false);

        }

        findChild("ChapterPanel", "Maps", "Map" + indx).SetActive(true);

        HistoryInfo historyInfo = pageHistory[pageHistory.Count - 1];
        MapPageInfo mapPageInfo = (MapPageInfo)historyInfo.info;
        mapPageInfo.mapId = indx;
    }


    /// <summary>
    /// Appends a history entry without clearing the earlier ones. The info is attached before
    /// showMap because showMap reads the last entry.
    /// </summary>
    public override void show()
    {


        nowPageName = this.GetType().FullName;

        HistoryInfo historyInfo = new HistoryInfo();
        historyInfo.pageName = this.GetType().FullName;
        pageHistory.Add(historyInfo);

        MapPageInfo mapPageInfo = new MapPageInfo();
        mapPageInfo.mapId = lastMapId;
        historyInfo.info = mapPageInfo;
        page.SetActive(true);
        showMap(lastMapId);
    }

    public override void reShow()
    {
        page.SetActive(true);

        nowPageName = this.GetType().FullName;

        // Restores the map recorded in the current history entry.
        HistoryInfo historyInfo = pageHistory[pageHistory.Count - 1];
        MapPageInfo mapPageInfo = (MapPageInfo)historyInfo.info;
        showMap(mapPageInfo.mapId);
    }

    public override void setLeftMenu(bool show)
    {
        // Only records the flag in the current entry's MapPageInfo.
        HistoryInfo historyInfo = pageHistory[pageHistory.Count - 1];
        MapPageInfo mapPageInfo = (MapPageInfo)historyInfo.info;
        mapPageInfo.leftMenu = show;
    }


    public override void close()
    {
        page.SetActive(false);
    }

}

/// <summary>
/// Per-history-entry state for the map page: the shown map id and a left menu flag.
/// </summary>
public class MapPageInfo
{
    public int mapId;
    public Boolean leftMenu;

}
