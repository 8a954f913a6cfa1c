/*
 * Drives the hero screen, which has two parts: a filtered, sorted list of hero buttons and a
 * detail panel for one hero showing stars, soul progress, stats and skills. The constructor looks
 * up the widgets by path and wires the filter and tab buttons. setHeroPage rebuilds the list, and
 * heroClick either opens showHeroDeail for an owned hero or starts recruiting. Recruit, star-up
 * and skill-up each send a message through NetManager. The matching callback checks the error
 * code, deducts the costs locally through PlayManager, refreshes the top menu and rebuilds the
 * views. curHeroType and curHeroDetailView hold the current filter and tab so these refreshes can
 * reuse them.
 */
using UnityEngine;
using System;
using com.seltavio.kernel;
using com.seltavio.json;
using UnityEngine.UI;
using System.Collections.Generic;
using com.seltavio.bus.hero;
using com.seltavio.bus.item;

public class HeroPage : BasePage {

    /// <summary>
    /// Size of the index block for each filter group: filter n (1 to 3) keeps heroes whose indx is
    /// in ((n-1)*HERO_NUM, n*HERO_NUM].
    /// </summary>
    public const int HERO_NUM = 1000;
    public GameObject heroContent;
    public Button typeAllBtn;
    public Button typeFrontBtn;
    public Button typeMidBtn;
    public Button typeBackBtn;

    public GameObject heroDeailPanel;
    //menu
    public GameObject detailMain;
    public Image heroIcon;
    public Text heroName;
    public GameObject starList;
    public Text lvText;
    public Text fightText;
    public Text expText;
    public Slider soulBar;
    public Text soulNumText;
    public Button getSoulBtn;
    public Button starUpBtn;

    //type sel
    public Button typeSkillBtn;
    public Button typeDetailBtn;
    public Button typeImgBtn;

    //type
    public GameObject skillView;
    public GameObject imgView;
    public GameObject detailView;

    //skill
    public Text skillLeaveText;
    public GameObject skillContent;

    //img
    public Image bigImg;

    //next stage
    public Text heroDesText;

    //des
    public GameObject skillDesView;
    public Text skillDesTitleText;
    public Text skillDesText;


    /// <summary>
    /// Last filter passed to setHeroPage (0 shows all); the recruit and star-up callbacks rebuild
    /// the list with it.
    /// </summary>
    public int curHeroType;
    /// <summary>
    /// Last tab passed to showHeroDeailView (0 skill, 1 detail, 2 image); starUpCallBack uses it to
    /// bring the tab back after showHeroDeail switches to the skill view.
    /// </summary>
    public int curHeroDetailView;


    /// <summary>
    /// These field initializers run before the constructor body, so the config lookups are
    /// available as soon as the page exists.
    /// </summary>
    public HeroConfigDao heroConfigDao = UIManager.findConfigDao<HeroConfigDao>();
    public HeroStarConfigDao heroStarConfigDao = UIManager.findConfigDao<HeroStarConfigDao>();
    public HeroExpConfigDao heroExpConfigDao = UIManager.findConfigDao<HeroExpConfigDao>();
    public HeroSkillConfigDao heroSkillConfigDao = UIManager.findConfigDao<HeroSkillConfigDao>();
    public ItemConfigDao itemConfigDao = UIManager.findConfigDao<ItemConfigDao>();

    /// <summary>
    /// Every widget is found by its child path under the page, so renaming a node in the prefab
    /// breaks the matching lookup here. Listeners are added once, so they must not be added again
    /// elsewhere.
    /// </summary>
    public HeroPage(GameObject page, UIManager uiManager):base() {
        this.page = page;
        this.uiManager = uiManager;
        heroContent = this.findChild("HeroListPanel", "HeroList", "HeroContent");
        typeAllBtn = this.findChild("HeroListPanel", "TypeSel", "all").GetComponent<Button>();
        typeFrontBtn = this.findChild("HeroListPanel", "TypeSel", "front").GetComponent<Button>();
        typeMidBtn = this.findChild("HeroListPanel", "TypeSel", "mid").GetComponent<Button>();
        typeBackBtn = this.findChild("HeroListPanel", "TypeSel", "back").GetComponent<Button>();
        
        // The detail panel, its tab views and the skill description panel are looked up here;
        // showHeroDeail and showHeroDeailView only toggle them and never recreate them.
        heroDeailPanel = findChild("HeroDetailPanel");
        //menu
        detailMain = findChild("HeroDetailPanel", "MainPanel");
        heroIcon = findChild("HeroDetailPanel", "MainPanel", "HeroIcon").GetComponent<Image>();
        heroName = findChild("HeroDetailPanel", "MainPanel", "HeroName").GetComponent<Text>();
        starList = findChild("HeroDetailPanel", "MainPanel", "StarList");
        lvText = findChild("HeroDetailPanel", "MainPanel", "InfoPanel", "lv").GetComponent<Text>();
        fightText = findChild("HeroDetailPanel", "MainPanel", "InfoPanel", "fight").GetComponent<Text>();
        expText = findChild("HeroDetailPanel", "MainPanel", "InfoPanel", "exp").GetComponent<Text>();
        soulBar = findChild("HeroDetailPanel", "MainPanel", "SoulBar").GetComponent<Slider>();
        soulNumText = findChild("HeroDetailPanel", "MainPanel", "soulNum").GetComponent<Text>();
        getSoulBtn = findChild("HeroDetailPanel", "MainPanel", "GetSoulBtn").GetComponent<Button>();
        starUpBtn = findChild("HeroDetailPanel", "MainPanel", "StarUpBtn").GetComponent<Button>();

        //type sel
        typeSkillBtn = findChild("HeroDetailPanel", "MainPanel", "TypeSel", "skill").GetComponent<Button>();
        typeDetailBtn = findChild("HeroDetailPanel", "MainPanel", "TypeSel", "detail").GetComponent<Button>();
        typeImgBtn = findChild("HeroDetailPanel", "MainPanel", "TypeSel", "img").GetComponent<Button>();

        //type
        skillView = findChild("HeroDetailPanel", "Skill");
        imgView = findChild("HeroDetailPanel", "HeroImg");
        detailView = findChild("HeroDetailPanel", "Detial");

        //skill
        skillLeaveText = findChild("HeroDetailPanel", "Skill", "leave").GetComponent<Text>();
        skillContent = findChild("HeroDetailPanel", "Skill", "SkillList", "SkillContent");

        //img
        bigImg = findChild("HeroDetailPanel", "HeroImg").GetComponent<Image>();

        //next stage
        heroDesText = findChild("HeroDetailPanel", "Detial", "PropText").GetComponent<Text>();

        

        //des
        skillDesView = findChild("Panel");
        skillDesTitleText = findChild("Panel", "Panel", "Title").GetComponent<Text>();
        skillDesText = findChild("Panel", "Panel", "Text").GetComponent<Text>();

        // Filter buttons map to 0 (all), then 1, 2 and 3, which setHeroPage turns into index
        // ranges.
        typeAllBtn.onClick.AddListener(() => {
            setHeroPage(0);
        });
        typeFrontBtn.onClick.AddListener(() => {
            setHeroPage(1);
        });
        typeMidBtn.onClick.AddListener(() => {
            setHeroPage(2);
        });
        typeBackBtn.onClick.AddListener(() => {
            setHeroPage(3);
        });

        // Tab buttons map to 0 skill, 1 detail and 2 image, matching showHeroDeailView.
        typeSkillBtn.onClick.AddListener(() => {
            showHeroDeailView(0);
        });
        typeDetailBtn.onClick.AddListener(() => {
            showHeroDeailView(1);
        });
        typeImgBtn.onClick.AddListener(() => {
            showHeroDeailView(2);
        });
    }

    /// <summary>
    /// Hides all three views first, then enables the one matching type, so exactly one shows for 0
    /// to 2. Any other value leaves all three hidden while still being stored as the current tab.
    /// </summary>
    public void showHeroDeailView(int type) {
        curHeroDetailView = type;
        detailView.SetActive(false);
        skillView.SetActive(false);
        imgView.SetActive(false);
        if (type == 0) {
            skillView.SetActive(true);
        }
        if (type == 1) {
            detailView.SetActive(true);
        }
        if (type == 2) {
            imgView.SetActive(true);
        }
    }


    /// <summary>
    /// Rebuilds the hero list for a filter. For sortMethod 2 the range is start 1001, end 2000; for
    /// 0 it is 0 to int.MaxValue, so every config passes. Matching configs are inserted in order by
    /// sortAddHero, the old buttons are destroyed and one prefab button is built per hero.
    /// </summary>
    public void setHeroPage(int sortMethod) {
        curHeroType = sortMethod;
        List<HeroConfig> configs = heroConfigDao.getConfigs();
        List<HeroConfig> showHeros = new List<HeroConfig>();
        int start = 0;
        int end = int.MaxValue;
        if (sortMethod > 0) {
            start = (sortMethod-1) * HERO_NUM + 1;
            end = (sortMethod) * HERO_NUM;
        }
        for (int i = 0; i < configs.Count;i++) {
            if (configs[i].indx >= start && configs[i].indx <= end) {
                sortAddHero(showHeros, configs[i]);
            }
        }
        // Unity's Destroy takes effect at the end of the frame, so childCount does not shrink
        // inside this loop and indexing by i visits every old button.
        for (int i = 0; i < heroContent.transform.childCount;i++) {
            GameObject child = heroContent.transform.GetChild(i).gameObject;
            GameObject.Destroy(child);
        }

        
        
        for (int i = 0; i < showHeros.Count;i++) {
            HeroConfig showConfig = showHeros[i];
            // Base-star data and the hero and soul item configs fill the defaults used when the
            // player does not own the hero.
            HeroStarConfig starConfig = heroStarConfigDao.findByNoAndStar(showConfig.heroNo, showConfig.star);
            ItemConfig item = itemConfigDao.findByRealNo((int)ItemType.Hero, showConfig.heroNo);
            ItemConfig itemSoul = itemConfigDao.findByRealNo((int)ItemType.HeroSoul, showConfig.heroNo);



            GameObject heroItemBtn = uiManager.InstancePrefab("HeroBtnItemPref", heroContent.transform);
            Button itemButton = heroItemBtn.GetComponent<Button>();
            Image itemIcon = heroItemBtn.transform.FindChild("HeroIcon").GetComponent<Image>();
            GameObject starPanel = itemIcon.transform.FindChild("StarList").gameObject;
            // Clears any star images that come with the prefab; owned heroes get one star per
            // heroStar further down.
            for (int j = 0; j < starPanel.transform.childCount; j++) {
                GameObject child = starPanel.transform.GetChild(j).gameObject;
                GameObject.Destroy(child);
            }
            Text itemName = heroItemBtn.transform.FindChild("HeroName").GetComponent<Text>();
            Text itemLv = heroItemBtn.transform.FindChild("Lv").GetComponent<Text>();
            Text nextText = heroItemBtn.transform.Find("Info").GetComponent<Text>();

            itemIcon.sprite = Utils.fromPath(item.img);
            itemName.text = showConfig.heroName;
            // Defaults for an unowned hero: level 0 and current souls over the soul count of the
            // hero's base star, the amount needed to recruit it.
            itemLv.text = "lv.0";
            nextText.text = PlayManager.instance.getItemCount(itemSoul.itemNo).ToString()+"/"+ starConfig.soulNum;

            // Unowned heroes are drawn at 0.38 alpha. Owned ones are set back to white inside the
            // branch below.
            itemButton.image.color = new Color(1, 1, 1, 0.38f);
            if (PlayManager.instance.heroTabel.Contains(showConfig.heroNo)) {
                itemButton.image.color = Color.white;
                itemIcon.color = Color.white;
                HeroInfo heroInfo = (HeroInfo)PlayManager.instance.heroTabel[showConfig.heroNo];
                // findByExp maps total experience to the level row, so the label shows the level
                // reached and not the raw experience.
                HeroExpConfig nextExpConfig = heroExpConfigDao.findByExp(heroInfo.heroNo, heroInfo.heroExp);
                HeroStarConfig nextStarConfig = heroStarConfigDao.findByNoAndStar(showConfig.heroNo, heroInfo.heroStar+1);
                int nextSoul = 0;
                // With no row for the next star the hero is at max star, and the text reads
                // "count/0".
                if (nextStarConfig != null) {
                    nextSoul = nextStarConfig.soulNum;
                }

                itemLv.text = "lv." + nextExpConfig.level;
                nextText.text = PlayManager.instance.getItemCount(itemSoul.itemNo).ToString() + "/" + nextSoul;

                for (int j = 0; j < heroInfo.heroStar; j++) {
                    GameObject star = new GameObject("star");
                    star.AddComponent<Image>();
                    star.GetComponent<Image>().sprite = Utils.fromPath(ConstManager.STAR_PATH);
                    star.transform.SetParent(starPanel.transform, false);
                }
            }

            // showConfig is declared inside the loop, so each lambda captures its own hero and not
            // the last one in the list.
            itemButton.onClick.RemoveAllListeners();
            itemButton.onClick.AddListener(() => {
                heroClick(showConfig.heroNo);
            });
            
        }
    }

    /// <summary>
    /// Fills the detail panel for an owned hero; the hero must be in heroTabel, because its
    /// HeroInfo is read without a check. It also runs again after every star-up and skill-up reply.
    /// Because of that, the reused buttons are cleared before new listeners are added, and the
    /// generated star and skill items are destroyed and rebuilt each time.
    /// </summary>
    public void showHeroDeail(int heroNo) {
        HeroInfo heroInfo = (HeroInfo)PlayManager.instance.heroTabel[heroNo];
        HeroConfig heroConfig = heroConfigDao.findByNo(heroNo);
        HeroExpConfig curExpConfig = heroExpConfigDao.findByExp(heroNo, heroInfo.heroExp);
        HeroStarConfig nextStarConfig = heroStarConfigDao.findByNoAndStar(heroNo, heroInfo.heroStar + 1);
        ItemConfig item = itemConfigDao.findByRealNo((int)ItemType.Hero, heroNo);
        ItemConfig soulItemConfig = itemConfigDao.findByRealNo((int)ItemType.HeroSoul, heroNo);
        
        //info
        lvText.text = curExpConfig.level.ToString();
        heroName.text = heroConfig.heroName;
        int heroFight = getHeroFight(heroNo);
        fightText.text = heroFight.ToString();
        // Experience is shown within the current level. With heroExp 250, expL 200 and expH 400 it
        // reads "50/200".
        expText.text = (heroInfo.heroExp - curExpConfig.expL).ToString() + "/" + (curExpConfig.expH - curExpConfig.expL).ToString();
        heroIcon.sprite = Utils.fromPath(item.img);
        //star
        for (int i = 0; i < starList.transform.childCount; i++) {
            GameObject child = starList.transform.GetChild(i).gameObject;
            GameObject.Destroy(child);
        }
        for (int i = 0; i < heroInfo.heroStar; i++) {
            GameObject star = new GameObject("star");
            star.AddComponent<Image>();
            star.GetComponent<Image>().sprite = Utils.fromPath(ConstManager.STAR_PATH);
            star.transform.SetParent(starList.transform, false);
        }
        // At max star the bar is shown full and the text is "0". Otherwise the ratio is souls held
        // over souls needed: 30 of 50 gives 0.6, and 80 of 50 is capped at 1.
        if (nextStarConfig == null) {
            soulBar.value = 1;
            soulNumText.text = "0";
        } else {
            float barScale = (float)PlayManager.instance.getItemCount(soulItemConfig.itemNo) / nextStarConfig.soulNum;
            if (barScale > 1) {
                barScale = 1;
            }
            soulNumText.text = PlayManager.instance.getItemCount(soulItemConfig.itemNo) + "/" + nextStarConfig.soulNum;
            soulBar.value = barScale;
        }

        // Without RemoveAllListeners these reused buttons would keep the listeners from earlier
        // heroes, so a click would act on all of them.
        getSoulBtn.onClick.RemoveAllListeners();
        getSoulBtn.onClick.AddListener(() => {
            DropPage dropPage = uiManager.findPages<DropPage>();
            dropPage.setDropPage(soulItemConfig.itemNo);
            dropPage.show();
        });

        starUpBtn.onClick.RemoveAllListeners();
        // nextStarConfig is captured when the panel is built. The star-up reply calls
        // showHeroDeail again, so the captured row moves on to the next star.
        starUpBtn.onClick.AddListener(() => {
            if (nextStarConfig != null) {
                ConfirmPage confirmPage = uiManager.findPages<ConfirmPage>();
                // The confirm text is the localized "star_up_confirm" format filled with the item
                // cost text, the hero name and the target star.
                string needText = confirmPage.getItemCost(nextStarConfig.needExtra);
                string text = string.Format(PlayManager.instance.getStringValue("star_up_confirm"), needText, heroConfig.heroName,nextStarConfig.star);
                confirmPage.showConfirm(text, () => {
                    sendStarUp(heroNo);
                });
            } else {
                showErrMsg("star max");
            }
            
        });

        //next state
        heroDesText.text = textLine(item.description) + "\r\n" + getHeroFighString(heroNo);

        //img
        bigImg.sprite = Utils.fromPath(heroConfig.bigImg);

        //skill
        skillLeaveText.text = "MAX";
        for (int i = 0; i < skillContent.transform.childCount; i++) {
            GameObject child = skillContent.transform.GetChild(i).gameObject;
            GameObject.Destroy(child);
        }
        // Gathers the hero's skill numbers into skillNos in ascending order by inserting each
        // before the first larger entry, so skillObjs[i] and skillNos[i] refer to the same row
        // later.
        List<HeroSkillConfig> skillConfigs = heroSkillConfigDao.findByHeroNo(heroNo);
        List<int> skillNos = new List<int>();
        for (int i = 0; i < skillConfigs.Count;i++) {
            int skillNo = skillConfigs[i].skillNo;
            bool haveAdd = false;
            for(int j = 0;j<skillNos.Count;j++) {
                int curSkillNo = skillNos[j];
                if (skillNo < curSkillNo) {
                    skillNos.Insert(j, skillNo);
                    haveAdd = true;
                    break;
                }
            }
            if (!haveAdd) {
                skillNos.Add(skillNo);
            }
        }

        // Every skill first gets a level-1 row that shows "lv.0", a dimmed upgrade button with no
        // listener and "-" as its cost. The loop below overwrites the rows the hero has learned.
        GameObject[] skillObjs = new GameObject[skillNos.Count];
        for (int i = 0; i < skillNos.Count; i++) {
            GameObject skillItem = uiManager.InstancePrefab("SkillOnePref",skillContent.transform);
            skillObjs[i] = skillItem;
            
            HeroSkillConfig curSkillConfig = heroSkillConfigDao.findBySkillNoAndLevel(skillNos[i], 1);
            Button icon = skillItem.transform.Find("SkillIcon").GetComponent<Button>();
            Text skillNameLv = skillItem.transform.Find("SkillNameLv").GetComponent<Text>();
            Button upLevel = skillItem.transform.Find("SkillUp").GetComponent<Button>();
            Text noteText = skillItem.transform.Find("Text").GetComponent<Text>();


            icon.image.sprite = Utils.fromPath(curSkillConfig.icon);
            skillNameLv.text = curSkillConfig.name + "\n" + "lv.0";
            noteText.text = "-";

            //upLevel
            upLevel.image.color = new Color(1, 1, 1, 0.38f);

            // curSkillConfig is declared inside the loop, so each icon shows its own skill's
            // level-1 description.
            icon.onClick.RemoveAllListeners();
            icon.onClick.AddListener(() => {
                skillDesView.SetActive(true);
                skillDesTitleText.text = curSkillConfig.name + " lv." + 1;
                skillDesText.text = BasePage.textLine(curSkillConfig.description);
            });
        }
        //skill+
        HeroSkillListJson heroSkillList = Utils.json2object<HeroSkillListJson>(heroInfo.skillInfo);
        if (heroSkillList != null) {
            for (int m = 0; m < heroSkillList.list.Count; m++) {
                HeroSkillJson curSkillJson = heroSkillList.list[m];
                // Each learned skill is looked up at its current level, and its row is found by
                // matching SkillNo against skillNos. Skills that have no row are skipped.
                HeroSkillConfig curSkillConfig = heroSkillConfigDao.findBySkillNoAndLevel(curSkillJson.SkillNo, curSkillJson.Level);

                GameObject skillItem = null;
                for (int l = 0; l < skillNos.Count; l++) {
                    if (skillNos[l] == curSkillJson.SkillNo) {
                        skillItem = skillObjs[l];
                        break;
                    }
                }
                if (skillItem == null) {
                    continue;
                }
                Button icon = skillItem.transform.Find("SkillIcon").GetComponent<Button>();
                Text skillNameLv = skillItem.transform.Find("SkillNameLv").GetComponent<Text>();
                Button upLevel = skillItem.transform.Find("SkillUp").GetComponent<Button>();
                Text levelNote = skillItem.transform.Find("Text").GetComponent<Text>();

                //upLevel
                upLevel.image.color = Color.white;

                icon.image.sprite = Utils.fromPath(curSkillConfig.icon);
                skillNameLv.text = curSkillConfig.name + "\n" + "lv." + curSkillJson.Level;
                // The note shows the money value of the current level's row; skillUpCallBack
                // charges this same amount.
                levelNote.text = curSkillConfig.money.ToString();

                upLevel.onClick.RemoveAllListeners();
                // The button sends the current level; sendSkillUp looks up level + 1 to see
                // whether an upgrade exists.
                upLevel.onClick.AddListener(() => {
                    sendSkillUp(heroNo, curSkillJson.SkillNo, curSkillJson.Level);
                });

                icon.onClick.RemoveAllListeners();
                icon.onClick.AddListener(() => {
                    skillDesView.SetActive(true);
                    skillDesTitleText.text = curSkillConfig.name + " lv." + curSkillJson.Level;
                    skillDesText.text = BasePage.textLine(curSkillConfig.description);
                });
            }
        }
        // Opening the panel always starts on the skill view; starUpCallBack switches back to the
        // saved tab afterwards.
        detailMain.SetActive(true);
        //typc
        detailView.SetActive(false);
        imgView.SetActive(false);
        skillView.SetActive(true);

        heroDeailPanel.SetActive(true);
    }

    /// <summary>
    /// Applies the same stat formula as getHeroFight and returns attack, HP and attack speed as
    /// three text lines. Attack and HP grow by their percent bonus; attack speed is multiplied by
    /// (1 - atkspdPer).
    /// </summary>
    public string getHeroFighString(int heroNo) {
        FightInfoJson fightInfo = PlayManager.instance.getHeroFightInfo(heroNo);

        int atk = (int)(fightInfo.atk * (1 + fightInfo.atkPer));
        int hp = (int)(fightInfo.hp * (1 + fightInfo.hpPer));
        float atkSpd = (float)(fightInfo.atkspd * (1 - fightInfo.atkspdPer));
        return "攻击:" + atk + " \r\n" + "HP:"+hp+" \r\n"+"攻速:"+ atkSpd;
    }

    /// <summary>
    /// Stops with "skill max!" when there is no row for level + 1. Otherwise it sends SKILL_UP_CMD
    /// with the standard six header fields followed by heroNo at index 6 and skillNo at index 7.
    /// </summary>
    public void sendSkillUp (int heroNo,int skillNo,int level) {
        HeroSkillConfig nextSkillConfig = heroSkillConfigDao.findBySkillNoAndLevel(skillNo, level + 1);
        if (nextSkillConfig == null) {
            showErrMsg("skill max!");
            return;
        }
        
        //send
        List<Message> msgs = new List<Message>();
        Message msg = new Message();
        //type,time,uid,errorCode,err,serverime,heroNo,skillNo
        msg.data = new object[] {
              MsgCmd.SKILL_UP_CMD,DateTime.Now.Ticks,PlayManager.instance.userId,0,0L,0,
              heroNo,skillNo
        };
        msgs.Add(msg);
        NetManager.sendMsg(msgs, new MsgCallBack(skillUpCallBack));
    }

    /// <summary>
    /// The ConnectMask page is closed before the error check, so it also closes when the reply
    /// carries an error. On success the reply keeps heroNo and skillNo at indexes 6 and 7 and adds
    /// the new skillInfo JSON at index 8.
    /// </summary>
    public void skillUpCallBack(List<Message> msgs) {
        ConnectMask connectMask = uiManager.findPages<ConnectMask>();
        connectMask.close();
        Message msg = msgs[0];
        if (msg.errorCode != 0) {
            showErrMsg(msg.errorCode);
            return;
        }
        int heroNo = (int)msg.data[6];
        int skillNo = (int)msg.data[7];
        string skillInfo = (string)msg.data[8];
        //cost: the money the skill row showed, at the level before the reply's
        HeroSkillJson upSkill = Utils.json2object<HeroSkillListJson>(skillInfo).list.Find(s => s.SkillNo == skillNo);
        // The reply's level is the new one, so the charge uses the row one level below it. A skill
        // raised to 3 costs the money of its level-2 row, the figure the row showed before the
        // click.
        PlayManager.instance.costItem(ConstManager.MONEY_NO, heroSkillConfigDao.findBySkillNoAndLevel(skillNo, upSkill.Level - 1).money);
        //add skill
        HeroInfo heroInfo = (HeroInfo)PlayManager.instance.heroTabel[heroNo];
        // The new skill JSON replaces the stored one before showHeroDeail runs, so the rebuilt
        // panel and getHeroFight both see the new level.
        heroInfo.skillInfo = skillInfo;
        TopMenu topMenu = uiManager.findPages<TopMenu>();
        topMenu.setMoneyAndDimonds();
        //update
        showHeroDeail(heroNo);
    }

    /// <summary>
    /// Checks the max star again before sending. It sends STAR_UP_CMD with heroNo at index 6, then
    /// closes the confirm dialog that called it.
    /// </summary>
    public void sendStarUp(int heroNo) {
        HeroInfo heroInfo = (HeroInfo)PlayManager.instance.heroTabel[heroNo];
        HeroStarConfig nextStarConfig = heroStarConfigDao.findByNoAndStar(heroNo, heroInfo.heroStar + 1);
        if (nextStarConfig == null) {
            showErrMsg("star max");
            return;
        }
        //send
        List<Message> msgs = new List<Message>();
        Message msg = new Message();
        //type,time,uid,errorCode,err,serverime,heroNo
        msg.data = new object[] {
            MsgCmd.STAR_UP_CMD,DateTime.Now.Ticks,PlayManager.instance.userId,0,0L,0,
            heroNo
        };
        msgs.Add(msg);
        NetManager.sendMsg(msgs,new MsgCallBack(starUpCallBack));
        ConfirmPage confirmPage = uiManager.findPages<ConfirmPage>();
        confirmPage.close();
    }

    /// <summary>
    /// Costs are deducted locally after a successful reply: the needExtra items and the soul count
    /// for the next star. nextStarConfig is read while heroStar is still the old value, which makes
    /// it the star just reached. heroStar is raised only after that, so moving the increment
    /// earlier would charge the following star.
    /// </summary>
    public void starUpCallBack(List<Message> msgs) {
        ConnectMask connectMask = uiManager.findPages<ConnectMask>();
        connectMask.close();
        Message msg = msgs[0];
        if (msg.errorCode != 0) {
            showErrMsg(msg.errorCode);
            return;
        }
        //msg handle
        int heroNo = (int)msg.data[6];
        HeroConfig heroConfig = heroConfigDao.findByNo(heroNo);
        HeroInfo heroInfo = (HeroInfo)PlayManager.instance.heroTabel[heroNo];
        HeroStarConfig nextStarConfig = heroStarConfigDao.findByNoAndStar(heroNo, heroInfo.heroStar + 1);
        ItemConfig soulItemConfig = itemConfigDao.findByRealNo((int)ItemType.HeroSoul, heroNo);

        NeedExtraListJson needExtraList = Utils.json2object<NeedExtraListJson>(nextStarConfig.needExtra);
        for (int i = 0; i < needExtraList.list.Count; i++) {
            NeedExtraItemJson item = needExtraList.list[i];
            PlayManager.instance.costItem(item.ItemNo, item.ItemCount);
        }
        TopMenu topMenu = uiManager.findPages<TopMenu>();
        topMenu.setMoneyAndDimonds();
        PlayManager.instance.costItem(soulItemConfig.itemNo, nextStarConfig.soulNum);
        heroInfo.heroStar += 1;
        // The tab is saved before the list and panel are rebuilt, so it can be reapplied once
        // showHeroDeail has switched to the skill view.
        int detailViewType = curHeroDetailView;
        setHeroPage(curHeroType);
        showHeroDeail(heroNo);
        showHeroDeailView(detailViewType);
    }

    /// <summary>
    /// Power is (attack / attack speed) * HP / 100 plus the skill bonuses. With atk 100 and atkPer
    /// 0.2 attack is 120; with hp 1000 and hpPer 0.5 HP is 1500; with atkspd 1 and atkspdPer 0.2
    /// attack speed is 0.8. That gives (120 / 0.8) * 1500 / 100 = 2250 before skills. Because atk /
    /// atkSpd divides by a float, the fraction is kept until the final cast.
    /// </summary>
    public static int getHeroFight (int heroNo) {
        FightInfoJson fightInfo = PlayManager.instance.getHeroFightInfo(heroNo);

        int atk = (int)(fightInfo.atk * (1 + fightInfo.atkPer));
        int hp = (int)(fightInfo.hp * (1 + fightInfo.hpPer));
        float atkSpd = (float)(fightInfo.atkspd * (1 - fightInfo.atkspdPer));
        int heroFight =  (int)((atk / atkSpd) * hp / 100f);

        //skill
        HeroInfo heroInfo = (HeroInfo)PlayManager.instance.heroTabel[heroNo];
        HeroSkillListJson heroSkillList = Utils.json2object<HeroSkillListJson>(heroInfo.skillInfo);
        for (int i = 0; i < heroSkillList.list.Count; i++) {
            HeroSkillJson item = heroSkillList.list[i];
            heroFight += HeroPage.getSkillFight(item);
        }
        return heroFight;
    }

    /// <summary>
    /// The bonus is 2 + 4 + ... + 2*Level, which equals Level*(Level+1); level 3 gives 12. A null
    /// skill or level 0 adds nothing.
    /// </summary>
    public static int getSkillFight (HeroSkillJson skillJson) {
        if (skillJson == null || skillJson.Level == 0) {
            return 0;
        }
        int skillNum = 0;
        for (int i = 1; i <= skillJson.Level; i++) {
            skillNum += i*2;
        }
        return skillNum;
    }


    /// <summary>
    /// For an owned hero this opens the detail panel. For one not owned it offers recruiting when
    /// the souls held cover the base star's soulNum, and otherwise opens the DropPage for the soul
    /// item.
    /// </summary>
    public void heroClick(int heroNo) {
        HeroConfig heroConfig = heroConfigDao.findByNo(heroNo);
        if (PlayManager.instance.heroTabel.Contains(heroNo)) {
            showHeroDeail(heroNo);
        } else {
            HeroStarConfig starConfig = heroStarConfigDao.findByNoAndStar(heroNo, heroConfig.star);
            ItemConfig itemConfig = itemConfigDao.findByRealNo((int)ItemType.HeroSoul, heroNo);
            if (PlayManager.instance.getItemCount(itemConfig.itemNo) >= starConfig.soulNum) {
                //confirm and add,
                ConfirmPage confirmPage = uiManager.findPages<ConfirmPage>();
                // The confirm text is the localized "add_hero_confirm" format filled with the
                // hero's needExtra cost text and its name.
                string needText = confirmPage.getItemCost(heroConfig.needExtra);
                string text = string.Format(PlayManager.instance.getStringValue("add_hero_confirm"), needText, heroConfig.heroName);
                confirmPage.showConfirm(text, ()=> {
                    sendAddHero(heroNo);
                });

            } else {
                //drop
                DropPage dropPage = uiManager.findPages<DropPage>();
                dropPage.setDropPage(itemConfig.itemNo);
                dropPage.show();
            }
        }
    }

    /// <summary>
    /// Sends ADD_HERO_CMD with heroNo at index 6, then closes the confirm dialog.
    /// </summary>
    public void sendAddHero(int heroNo) {
        List<Message> msgs = new List<Message>();
        Message msg = new Message();
        //type,time,uid,errorCode,err,serverime,heroNo
        msg.data = new object[] {
            MsgCmd.ADD_HERO_CMD,DateTime.Now.Ticks,PlayManager.instance.userId,0,0L,0,
            heroNo
        };
        msgs.Add(msg);
        NetManager.sendMsg(msgs,new MsgCallBack(addHeroCallBack));
        
        ConfirmPage confirmPage = uiManager.findPages<ConfirmPage>();
        confirmPage.close();
    }

    /// <summary>
    /// On success this deducts the hero's needExtra items and its base-star soul count locally and
    /// refreshes the top menu. It then shows the hero through NewHeroPage with 1 as its second
    /// argument and rebuilds the list with the current filter.
    /// </summary>
    public void addHeroCallBack(List<Message> msgs) {
        ConnectMask connectMask = uiManager.findPages<ConnectMask>();
        connectMask.close();
        Message msg = msgs[0];
        if (msg.errorCode != 0) {
            showErrMsg(msg.errorCode);
            return;
        }
        //msg handle
        int heroNo = (int)msg.data[6];
        HeroConfig heroConfig = heroConfigDao.findByNo(heroNo);
        NeedExtraListJson needExtraList = Utils.json2object<NeedExtraListJson>(heroConfig.needExtra);
        for (int i = 0; i < needExtraList.list.Count; i++) {
            NeedExtraItemJson item = needExtraList.list[i];
            PlayManager.instance.costItem(item.ItemNo, item.ItemCount);
        }

        TopMenu topMenu = uiManager.findPages<TopMenu>();
        topMenu.setMoneyAndDimonds();
        
        HeroStarConfig starConfig = heroStarConfigDao.findByNoAndStar(heroNo, heroConfig.star);
        ItemConfig itemConfig = itemConfigDao.findByRealNo((int)ItemType.HeroSoul, heroNo);
        PlayManager.instance.costItem(itemConfig.itemNo, starConfig.soulNum);

        NewHeroPage newHeroPage = uiManager.findPages<NewHeroPage>();
        newHeroPage.showNewHero(heroNo,1);
        setHeroPage(curHeroType);
    }

    /// <summary>
    /// Keeps showHeros in descending hero rank by inserting before the first entry with a strictly
    /// lower rank. Heroes of equal rank stay in config order: ranks [5, 3, 0] plus a new 3 give [5,
    /// 3, 3, 0].
    /// </summary>
    public void sortAddHero(List<HeroConfig> showHeros, HeroConfig addHeroConfig) {
        int addHeroPR = getHeroPR(addHeroConfig);
        for (int j = 0; j < showHeros.Count; j++) {
            HeroConfig heroConfig = showHeros[j];
            int curHeroPR = getHeroPR(heroConfig);
            if (curHeroPR < addHeroPR) {
                showHeros.Insert(j, addHeroConfig);
                return;
            }
        }
        showHeros.Add(addHeroConfig);

    }

    /// <summary>
    /// Rank is the level for an owned hero. An unowned hero whose soul count reaches the base
    /// star's soulNum gets int.MaxValue, which puts recruitable heroes at the top. Any other
    /// unowned hero gets 0.
    /// </summary>
    public int getHeroPR(HeroConfig heroConfig) {
        if (PlayManager.instance.heroTabel.Contains(heroConfig.heroNo)) {
            HeroInfo heroInfo = (HeroInfo)PlayManager.instance.heroTabel[heroConfig.heroNo];
            HeroExpConfig expConfig = heroExpConfigDao.findByExp(heroConfig.heroNo, heroInfo.heroExp);
            return expConfig.level;
        } else {
            HeroStarConfig starConfig = heroStarConfigDao.findByNoAndStar(heroConfig.heroNo, heroConfig.star);
            ItemConfig itemConfig = itemConfigDao.findByRealNo((int)ItemType.HeroSoul, heroConfig.heroNo);
            int itemCount = PlayManager.instance.getItemCount(itemConfig.itemNo);
            if (itemCount >= starConfig.soulNum) {
                return int.MaxValue;
            }
            return 0;
        }
    }

    /// <summary>
    /// SetAsLastSibling moves the page to the end of its parent's children, so Unity UI draws it on
    /// top of the pages beside it.
    /// </summary>
    public override void show() {
        page.transform.SetAsLastSibling();
        page.SetActive(true);
    }
}
