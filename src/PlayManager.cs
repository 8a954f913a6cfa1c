/*
 * A process-wide singleton holding the logged-in player's state: item counts, heroes, call and
 * adventure records in Hashtables, plus team exp, tili, rank and equipment JSON. Its methods pull
 * config DAOs from UIManager to turn this raw state into levels, unlock decisions and combat
 * stats. Combat stats are built by summing FightInfoJson layers through addFightInfo. Mutators
 * such as addItem, addTeamExp and addHeroExp change the tables and fields in place. Callers reach
 * it through the static instance field, and several methods read state through instance as well.
 */
using System;
using System.Collections.Generic;
using com.seltavio.json;
using com.seltavio.bus.user;
using com.seltavio.kernel;
using com.seltavio.bus.adventure;
using com.seltavio.bus.item;
using com.seltavio.bus.equip;
using com.seltavio.bus.hero;
using System.Collections;
public class PlayManager
{
    /// <summary>
    /// Item numbers under which the diamond and money counts live in itemTabel, read by getDiamonds
    /// and getMoeny.
    /// </summary>
    public const int DIAMONDS_NO = 0;
    public const int MONEY_NO = 1;
    public string userId;
    public string password;
    /// <summary>
    /// Maps boxed int item numbers to boxed int counts for non-hero items; addItem caps each count
    /// at the item's maxNum.
    /// </summary>
    public Hashtable itemTabel = new Hashtable();
    /// <summary>
    /// heroNo to HeroInfo; addHero uses Add, so a second add with the same heroNo throws
    /// ArgumentException.
    /// </summary>
    public Hashtable heroTabel = new Hashtable();
    public Hashtable callTabel = new Hashtable();
    public Hashtable adventureTabel = new Hashtable();
    public List<ItemInfo> heroItems = new List<ItemInfo>();
    public long closeTime;
    /// <summary>
    /// JSON for an EquipInfoJson whose list holds slot indexes into the current rank's equipment
    /// rows.
    /// </summary>
    public string equipInfo;
    public long lastLoginTime;
    public int moneyBuyCount;
    public string nickName;
    public long regTime;
    public long retentionTicks;
    public int tiliBuyCount;
    public long tiliTime; 
    public long exp;
    public int tili;
    /// <summary>
    /// Starts at rank 1, so a fresh instance resolves to the first TeamRankConfig row.
    /// </summary>
    public int rank = 1;

    public int vip;
    /// <summary>
    /// DateTime.Now.Ticks captured on the client at login; getServerTicks pairs it with
    /// lastLoginTime.
    /// </summary>
    public long clientLoginTime;
    public string heros;
    public int[] waveNums;
    public int[] monsterNos;
    public int[] itemNos;
    public int[] itemCounts;
    public int[] monsterIndxs;
    public int curTaskNo;

    public static PlayManager instance = new PlayManager();


    /// <summary>
    /// Looks the DAO up by the type's FullName and casts it to T, so the registry key must match
    /// that full name.
    /// </summary>
    public T getConfigDao<T>()
    {
        T dao = (T)UIManager.configDaos[typeof(T).FullName];
        return dao;
    }
    /// <summary>
    /// Resolves the team level row containing the current total exp.
    /// </summary>
    public TeamExpConfig getTeamExpConfig()
    {
        
        TeamExpConfigDao dao = getConfigDao<TeamExpConfigDao>();
        TeamExpConfig conf = dao.findByExp(exp);
        return conf;
    }
    public VipConfig getVipConfig()
    {

        VipConfigDao dao = getConfigDao<VipConfigDao>();
        VipConfig conf = dao.findByVip(vip);
        return conf;
    }
    public TeamRankConfig getTeamRankConfig()
    {

        TeamRankConfigDao dao = getConfigDao<TeamRankConfigDao>();
        TeamRankConfig conf = dao.findByRank(instance.rank); 
        return conf;
    }
    public TeamRankConfig getNextTeamRankConfig()
    {

        TeamRankConfigDao dao = getConfigDao<TeamRankConfigDao>();
        TeamRankConfig conf = dao.findByRank(instance.rank + 1); 
        return conf;
    }
    public TeamRankEquipConfig getTeamRankEquipConfig(int indx)
    {

        TeamRankEquipConfigDao dao = getConfigDao<TeamRankEquipConfigDao>();
        TeamRankEquipConfig conf = dao.findByRankAndIndex(instance.rank, indx);
        return conf;
    }
    /// <summary>
    /// Sums rank bonuses and each equipped item's stats from zeroed values. Unlike
    /// getHeroFightInfo, atkspd is not seeded to 1. For each slot index, the rank equipment row
    /// gives equipNo. That equipNo finds the equip-type ItemConfig, whose realNo selects the
    /// EquipConfig whose fightInfo is added.
    /// </summary>
    public FightInfoJson getTeamFightAdd()
    {
        FightInfoJson info = new FightInfoJson();
        TeamRankConfig conf = getTeamRankConfig();
        FightInfoJson fi = Utils.json2object<FightInfoJson>(conf.fightInfo);
        addFightInfo(info, fi);
        // A null or empty equipInfo skips equipment and leaves only the rank bonus.
        if (equipInfo != null && equipInfo !=string.Empty)
        {
            EquipInfoJson eInfo = Utils.json2object<EquipInfoJson>(equipInfo);
            for (int i = 0; i < eInfo.list.Count; i++)
            {
                TeamRankEquipConfig equipInfoConf = instance.getTeamRankEquipConfig(eInfo.list[i]);
                ItemConfig c = UIManager.findConfigDao<ItemConfigDao>().findByRealNo(ConstManager.EQUIP_ITEM_TYPE, equipInfoConf.equipNo);
                EquipConfig equip = UIManager.findConfigDao<EquipConfigDao>().findByNo(c.realNo);

                FightInfoJson equipFightInfo = Utils.json2object<FightInfoJson>(equip.fightInfo);
                addFightInfo(info, equipFightInfo);
            }
        }
        return info;
    }

    public void addHero(int heroNo, int heroStar, long heroExp, String heroSkillInfo)
    {
        HeroInfo hi = new HeroInfo();
        hi.heroNo = heroNo;
        hi.heroStar = heroStar;
        hi.heroExp = heroExp;
        hi.skillInfo = heroSkillInfo;
        heroTabel.Add(heroNo, hi);
    }

    /// <summary>
    /// Indexer assignment replaces any earlier record for the same callNo instead of throwing.
    /// </summary>
    public void setCalldData(int callNo, int dayCount, long initTime,long lastFreeTime)
    {
        CallInfo ci = new CallInfo();
        ci.callNo = callNo;
        ci.dayCount = dayCount;
        ci.initTime = initTime;
        ci.lastFreeTime = lastFreeTime;
        callTabel[callNo] = ci;
    }

    public void setAdventureData(AdventureInfo adventureInfo)
    {
        adventureTabel[adventureInfo.taskNo] = adventureInfo;
    }
    /// <summary>
    /// Finds the highest taskNo with star above zero and returns the chapter of the task after it.
    /// If no config row exists for that next task, it falls back to the last passed one. Example:
    /// tasks 1 to 3 starred gives lookup of task 4, and that task's chapter is returned. If task 4
    /// is not configured, task 3's chapter is returned. With nothing starred it looks up task 1.
    /// </summary>
    public int getLastMap()
    {

        int lastTaskNo = 0;
        foreach (AdventureInfo adventureInfo in adventureTabel.Values)
        {
            if (adventureInfo != null && adventureInfo.taskNo > lastTaskNo && adventureInfo.star > 0)
            {
                lastTaskNo = adventureInfo.taskNo;
            }
        }
        lastTaskNo++;
        AdventureConfigDao adDao = UIManager.findConfigDao<AdventureConfigDao>();
        AdventureConfig conf = adDao.findByTaskNo(lastTaskNo);
        if (conf == null)
        {
            conf = adDao.findByTaskNo(lastTaskNo - 1);
        }
        return conf.chapterNo;
    }


    /// <summary>
    /// Chapter 1 is always open. Any other chapter opens only when the highest-numbered task of the
    /// previous chapter has star above zero. Example: chapter 3 checks the last task of chapter 2.
    /// </summary>
    public bool isChapterUnLock(int chapter)
    {
        if (chapter == 1)
        {
            return true;
        }
        AdventureConfigDao adDao = UIManager.findConfigDao<AdventureConfigDao>();
        List<AdventureConfig> adConfs = adDao.findByChapterNo(chapter - 1);
        int lastTaskNo = 0;
        for (int i = 0; i < adConfs.Count; i++)
        {
            if (lastTaskNo < adConfs[i].taskNo)
            {
                lastTaskNo = adConfs[i].taskNo;
            }
        }
        // The Hashtable indexer yields null for a missing key, so an unplayed final task returns
        // false.
        AdventureInfo adventureInfo = (AdventureInfo)adventureTabel[lastTaskNo];
        if (adventureInfo == null || adventureInfo.star == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// A task already starred is always playable. Otherwise the team level must reach the task's
    /// level, and then the task needs either no prerequisite (preTaskNo 0) or a starred
    /// prerequisite.
    /// </summary>
    public Boolean checkCanAdv(int taskNo)
    {
        if (adventureTabel.Contains(taskNo))
        {
            AdventureInfo adventureInfo = (AdventureInfo)adventureTabel[taskNo];
            if (adventureInfo != null && adventureInfo.star > 0)
            {
                return true;
            }
        }
        AdventureConfigDao adDao = UIManager.findConfigDao<AdventureConfigDao>();
        AdventureConfig conf = adDao.findByTaskNo(taskNo);
        TeamExpConfig teanConf = getTeamExpConfig();
        // The level gate applies before the prerequisite check, so a passed prerequisite does not
        // help an under-levelled team.
        if (teanConf.level < conf.level)
        {
            return false;
        }
        if (conf.preTaskNo == 0)
        {
            return true;
        }
        if (adventureTabel.Contains(conf.preTaskNo))
        {
            AdventureInfo adventureInfo = (AdventureInfo)adventureTabel[conf.preTaskNo];
            if (adventureInfo != null && adventureInfo.star > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns null when no string table row has this name.
    /// </summary>
    public string getStringValue(string name)
    {
        StringTableConfigDao dao = UIManager.findConfigDao<StringTableConfigDao>();
        StringTableConfig stc = dao.findByName(name);
        if (stc == null)
        {
            return null;
        }
        return stc.value;
    }

    public int getMoeny()
    {

        return getItemCount(MONEY_NO);
    }

    public int getDiamonds()
    {
      
        return getItemCount(DIAMONDS_NO);
    }
    /// <summary>
    /// The Contains check keeps a missing key from unboxing null, and absent items count as 0.
    /// </summary>
    public int getItemCount(int itemNo)
    {
        if (itemTabel.Contains(itemNo))
        {
            return (int)itemTabel[itemNo];
        }
        return 0;
    }

    /// <summary>
    /// Expects itemNo already in itemTabel. It subtracts with no lower bound, so checking that
    /// enough is held is left to the caller.
    /// </summary>
    public void costItem(int itemNo, int num)
    {
        if (num != 0)
        {
            int count = (int)itemTabel[itemNo];
            count -= num;
            itemTabel[itemNo] = count;
        }
    }

    /// <summary>
    /// The parameter shadows the field, hence this.exp. For every level crossed, it adds that
    /// level's tiliMax to tili. Example: going from level 3 to 5 adds the tiliMax of levels 4 and
    /// 5.
    /// </summary>
    public void addTeamExp(long exp)
    {
        TeamExpConfigDao teanExpDao = this.getConfigDao<TeamExpConfigDao>();
        TeamExpConfig curConf = teanExpDao.findByExp(this.exp);
        this.exp += exp;
        TeamExpConfig nextConf = teanExpDao.findByExp(this.exp);
        if (curConf.level != nextConf.level)
        {
            for (int i = curConf.level + 1; i <= nextConf.level; i++)
            {
                TeamExpConfig conf = teanExpDao.findByLevel(i);
                tili += conf.tiliMax;
            }
        }
    }

    /// <summary>
    /// Adds exp, then caps the hero's level at the team level and grants any skills unlocked by the
    /// gained levels. The hero must already be in heroTabel.
    /// </summary>
    public void addHeroExp(int exp, int heroNo)
    {

        TeamExpConfigDao teamExpDao = getConfigDao<TeamExpConfigDao>();
        HeroExpConfigDao heroExpConfigDao = UIManager.findConfigDao<HeroExpConfigDao>();
        HeroSkillConfigDao heroSkillConfigDao = UIManager.findConfigDao<HeroSkillConfigDao>();
        TeamExpConfig teamExpConf = teamExpDao.findByExp(this.exp);
        HeroInfo hi = (HeroInfo)instance.heroTabel[heroNo];

        HeroExpConfig curConf = heroExpConfigDao.findByExp(heroNo, hi.heroExp);

        hi.heroExp += exp;
        HeroExpConfig nextConf = heroExpConfigDao.findByExp(heroNo, hi.heroExp);
        // Over the team level, the hero is pinned to the team level's row and heroExp is set to
        // that row's expH. Example: team level 10 with exp reaching hero level 12 ends at level
        // 10.
        if (nextConf.level > teamExpConf.level)
        {
            nextConf = heroExpConfigDao.findByLevel(heroNo, teamExpConf.level);
            hi.heroExp = nextConf.expH;
        }

        if (curConf.level != nextConf.level)
        {
            HeroSkillListJson skillList = Utils.json2object<HeroSkillListJson>(hi.skillInfo);
            // Each newly reached level adds its configured skills at the config's level. Skill
            // numbers already in the list are skipped, so no duplicates appear.
            for (int i = curConf.level + 1; i <= nextConf.level; i++)
            {
                List<HeroSkillConfig> skillConfigs = heroSkillConfigDao.findByHeroNoAndLevel(heroNo, i);
                for (int j = 0; j < skillConfigs.Count; j++)
                {
                    HeroSkillConfig conf = skillConfigs[j];
                    bool isExist = false;
                    for (int n = 0; n < skillList.list.Count; n++)
                    {
                        HeroSkillJson skill = skillList.list[n];
                        if (conf.skillNo == skill.SkillNo)
                        {
                            isExist = true;
                            break;
                        }
                    }
                    if (!isExist)
                    {
                        HeroSkillJson skill = new HeroSkillJson();
                        skill.SkillNo = conf.skillNo;
                        skill.Level = conf.level;
                        skillList.list.Add(skill);
                    }
                }
            }
            // skillInfo is rewritten only when the level changed.
            hi.skillInfo = Utils.object2json(skillList);
        }
    }
    
    /// <summary>
    /// Hero-type items never enter itemTabel. With a page they are shown at once through
    /// NewHeroPage, and otherwise they are queued in heroItems. Other items are added and clamped
    /// to maxNum. Example: 95 held, maxNum 99, adding 10 leaves 99.
    /// </summary>
    public void addItem(int itemNo, int count,BasePage page = null)
    {
        ItemConfigDao itemDao = this.getConfigDao<ItemConfigDao>();        
        ItemConfig itemConf = itemDao.findByNo(itemNo);
        if (itemConf.type == ConstManager.HERO_ITEM_TYPE)
        {
            if (page != null)
            {
                NewHeroPage nhp = page.uiManager.findPages<NewHeroPage>();
                nhp.showNewHero(itemConf.realNo, count);
            }
            else
            {
                ItemInfo ii = new ItemInfo();
                ii.count =  count;
                ii.itemNo = itemNo;
                this.heroItems.Add(ii);
            }


        }
        else
        {
            if (itemTabel.Contains(itemNo))
            {

                int c = (int)itemTabel[itemNo];
                c += count;
                if (c > itemConf.maxNum)
                {
                    c = itemConf.maxNum;
                }
                itemTabel[itemNo] = c;

            }
            else
            {
                // A first-time entry is clamped the same way as an existing one.
                itemTabel[itemNo] = count;
                if (count > itemConf.maxNum)
                {
                    itemTabel[itemNo] = itemConf.maxNum;
                }
            }
        }

    }

    /// <summary>
    /// Starts with atkspd 1, then adds rank, equipment, the hero's exp-level row and its star row.
    /// The equipment chain matches getTeamFightAdd.
    /// </summary>
    public FightInfoJson getHeroFightInfo(int heroNo)
    {
        FightInfoJson info = new FightInfoJson();
        info.atkspd = 1;
        HeroInfo hi = (HeroInfo)heroTabel[heroNo];

        //rank
        TeamRankConfig rankConfig = getTeamRankConfig();
        FightInfoJson rankFi = Utils.json2object<FightInfoJson>(rankConfig.fightInfo);
        addFightInfo(info, rankFi);
        if (equipInfo != null && equipInfo != string.Empty)
        {
            EquipInfoJson eInfo = Utils.json2object<EquipInfoJson>(equipInfo);
            for (int i = 0; i < eInfo.list.Count; i++)
            {
                TeamRankEquipConfig equipInfoConf = instance.getTeamRankEquipConfig(eInfo.list[i]);
                ItemConfig c = UIManager.findConfigDao<ItemConfigDao>().findByRealNo(ConstManager.EQUIP_ITEM_TYPE, equipInfoConf.equipNo);
                EquipConfig equip = UIManager.findConfigDao<EquipConfigDao>().findByNo(c.realNo);

                FightInfoJson equipFightInfo = Utils.json2object<FightInfoJson>(equip.fightInfo);
                addFightInfo(info, equipFightInfo);
            }
        }

        HeroExpConfig expConfig = UIManager.findConfigDao<HeroExpConfigDao>().findByExp(heroNo, hi.heroExp);
        FightInfoJson expFi = Utils.json2object<FightInfoJson>(expConfig.fightInfo);
        addFightInfo(info, expFi);

        HeroStarConfig hc = UIManager.findConfigDao<HeroStarConfigDao>().findByNoAndStar(heroNo ,hi.heroStar);
        FightInfoJson starFi = Utils.json2object<FightInfoJson>(hc.fightInfo);
        addFightInfo(info, starFi);

        return info;
    }

    /// <summary>
    /// Builds monster stats from the hero level and star rows named by the monster config. It adds
    /// extraFightInfo when that string is non-empty.
    /// </summary>
    public FightInfoJson getMonsterFightInfo(int monsterNo)
    {
        FightInfoJson info = new FightInfoJson();
        info.atkspd = 1;
        MonsterConfig monster = UIManager.findConfigDao<MonsterConfigDao>().findByNo(monsterNo);

        HeroExpConfig expConfig = UIManager.findConfigDao<HeroExpConfigDao>().findByLevel(monster.heroNo, monster.level);
        FightInfoJson expFi = Utils.json2object<FightInfoJson>(expConfig.fightInfo);
        addFightInfo(info, expFi);

        HeroStarConfig hc = UIManager.findConfigDao<HeroStarConfigDao>().findByNoAndStar(monster.heroNo, monster.star);
        FightInfoJson starFi = Utils.json2object<FightInfoJson>(hc.fightInfo);
        addFightInfo(info, starFi);
        if (monster.extraFightInfo != null && monster.extraFightInfo !=string.Empty)
        {
            FightInfoJson ef = Utils.json2object<FightInfoJson>(monster.extraFightInfo);
            addFightInfo(info, ef);
        }
        return info;

    }
    /// <summary>
    /// Adds each of the six stats of f2 into f1 in place, and f2 is left unchanged.
    /// </summary>
    public void addFightInfo(FightInfoJson f1, FightInfoJson f2)
    {

        f1.atk += f2.atk;
        f1.hp += f2.hp;
        f1.atkspd += f2.atkspd;

        f1.hpPer +=  f2.hpPer;
        f1.atkPer +=  f2.atkPer;
        f1.atkspdPer +=  f2.atkspdPer;

    }

    /// <summary>
    /// True only for a present item with a count above zero. Absent, zero or negative counts give
    /// false.
    /// </summary>
    public Boolean haveItem(int itemNo)
    {

        if (itemTabel.Contains(itemNo))
        {

            int count = (int)itemTabel[itemNo];
            if (count > 0)
            {

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Whenever parsing yields null, an empty list is returned so callers can always iterate.
    /// </summary>
    public EquipInfoJson getEquipInfoJson()
    {

        EquipInfoJson info = Utils.json2object<EquipInfoJson>(instance.equipInfo);
        if (info == null)
        {
            info = new EquipInfoJson();
            info.list = new List<int>();
        }
        return info;
    }

    /// <summary>
    /// Estimates server time as the server's login time plus client ticks elapsed since login.
    /// Example: 10,000,000 ticks after clientLoginTime returns lastLoginTime plus one second.
    /// </summary>
    public long getServerTicks()
    {
        long clientRefrashTicks = System.DateTime.Now.Ticks - clientLoginTime;
        return instance.lastLoginTime + clientRefrashTicks;
    }
}
