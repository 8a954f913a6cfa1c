/*
 * Runs one battle scene. On Start it fills in a default one-hero party if none is set, loads the
 * adventure and wave configs, and gathers into `assets` every asset bundle path the party, their
 * skills and effects, and all wave monsters need. It then loads two bar textures and each bundle
 * in turn through WWW coroutines, and calls startGame to place heroes and first-wave monsters on a
 * grid. The `assets` table is shared: AddAsb adds the keys, AsynAbs fills in the values, and
 * loadByPath reads them, so these must run in that order. Kills feed dropMonsterBox, dropBox and
 * handerDrop, which animate chest icons into UI counters; End scores the fight and sends a server
 * message whose reply applies the rewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.seltavio.bus.hero;
using com.seltavio.bus.item;
using UnityEngine;
using UnityEngine.UI;
using com.seltavio.kernel;
using Object = UnityEngine.Object;
using Logger = com.seltavio.kernel.Logger;
using com.seltavio.bus.adventure;
using com.seltavio.json;

/// <summary>
/// Start stores the component in the static `instance` and drives the whole setup chain; the pause,
/// drop and end logic all read the `heros`, `skills` and `effects` lists filled during play.
/// </summary>
public class TestCreate : MonoBehaviour
{

    /// <summary>
    /// Per-icon state for the drop animation: state 0 is a closed chest, 1 an opened chest, and 2
    /// the item's own icon flying toward the box counter.
    /// </summary>
    public class DropInfo
    {
        public GameObject dropItem;
        /// <summary>
        /// Seconds counted since the last state change; handerDrop adds Time.deltaTime on each pass
        /// and resets this to 0 on each transition.
        /// </summary>
        public float ticks;
        public int state;
        public int itemNo;
        /// <summary>
        /// Credited on arrival only for money; any other item adds exactly 1 to the box counter
        /// whatever this holds.
        /// </summary>
        public int addCount;
    }

    /// <summary>
    /// Flat grid of mapW*mapH cells indexed as y*mapW + x, the layout toVector3 decodes;
    /// initMapInfo sets every cell to 0 and only setMapInfo changes them.
    /// </summary>
    public int[] mapInfo;
    public int mapW, mapH;
    /// <summary>
    /// World size of one grid cell along x (minW) and z (minH); startGame sets both to 1.
    /// </summary>
    public float minW;
    public float minH;
    /// <summary>
    /// World position of cell (0,0); startGame sets it to (3,0,12) and every grid-to-world
    /// conversion adds it.
    /// </summary>
    public Vector3 mapPostion;

    /// <summary>
    /// One slot per map cell, sized by initMapInfo.
    /// </summary>
    public GameObject[] labels;
    public static Hashtable abPools = new Hashtable();
    public static Hashtable configPools = new Hashtable();
    public static List<string> unloads = new List<string>();
    public static TestCreate instance = null;

    /// <summary>
    /// Maps each paused AnimationState to its speed before the pause. An entry exists only while
    /// that state is paused, which keeps a second pause from saving a speed of 0.
    /// </summary>
    public static Hashtable stateStopValues = new Hashtable();

    /// <summary>
    /// Error text that grows through +=, which works even while this is null; Start resets it to
    /// empty and OnGUI draws it.
    /// </summary>
    public static string err = null;
    public static bool showerr = true;
    /// <summary>
    /// Grid cells (x, y) for heroes in sorted party order; startGame reads entry i for the i-th
    /// hero, so these five cells bound the party it can place. With cell size 1, entry (6,5) lands
    /// at world (9,0,17).
    /// </summary>
    public static int[][] playerPoints = new int[][]{
			new int[] { 6, 5 },
			new int[] { 2, 5 },
			new int[] { 3, 4 },
			new int[] { 3, 2 },
			new int[] { 4, 0 },
		};

    /// <summary>
    /// Grid cells for first-wave monsters, matched by position in the wave's monster list; their y
    /// values of 14 to 18 put them across the grid from the heroes.
    /// </summary>
    public static int[][] monsterPoints = new int[][]{
			new int[] { 4, 14 },
			new int[] { 2, 15 },
			new int[] { 6, 16 },
			new int[] { 3, 16 },
			new int[] { 3, 18 },
		};

    public AdventureConfig config;
    public AdventureWaveConfig[] waveConfigs;
    public int curWave = 1;

    /// <summary>
    /// These initializers run when the component is created; checkData looks them up again after
    /// UIManager.LoadConfigs, so afterwards the fields hold the lookups made after that load.
    /// </summary>
    public HeroConfigDao heroConfigDao = UIManager.findConfigDao<HeroConfigDao>();
    public HeroSkillConfigDao heroSkillConfigDao = UIManager.findConfigDao<HeroSkillConfigDao>();
    public EffectConfigDao effctConfigDao = UIManager.findConfigDao<EffectConfigDao>();
    public MonsterConfigDao monsterConfigDao = UIManager.findConfigDao<MonsterConfigDao>();

    /// <summary>
    /// Runs only when no party string exists. It loads configs, registers hero number 8 as the only
    /// party member, stores the party string and sets task 1, so LoadConfigs and LoadAsb have a
    /// task and a party to read.
    /// </summary>
    private void checkData()
    {
        if (PlayManager.instance.heros == null || PlayManager.instance.heros == string.Empty)
        {
            UIManager.LoadConfigs();
            heroConfigDao = UIManager.findConfigDao<HeroConfigDao>();
            heroSkillConfigDao = UIManager.findConfigDao<HeroSkillConfigDao>();
            effctConfigDao = UIManager.findConfigDao<EffectConfigDao>();
            monsterConfigDao = UIManager.findConfigDao<MonsterConfigDao>();

            int[] heroNos = { 8};
            List<int> heros = new List<int>();
            for (int i = 0; i < heroNos.Length; i++)
            {
                int heroNo = heroNos[i];
                heros.Add(heroNo);
                NewHeroPage.addNewHero(heroNo);
            }

            // The party is kept as a string; LoadAsb, startGame and End turn it back into a list
            // with HeroString2List.
            PlayManager.instance.heros = GoFightPage.HeroList2String(heros);
            PlayManager.instance.curTaskNo = 1;
        }
    }


    /// <summary>
    /// Needs curTaskNo to be set. Waves are copied in the order the DAO returns them, and startGame
    /// spawns only waveConfigs[0].
    /// </summary>
    public void LoadConfigs()
    {
        config = UIManager.findConfigDao<AdventureConfigDao>().findByTaskNo(PlayManager.instance.curTaskNo);
        var waves = UIManager.findConfigDao<AdventureWaveConfigDao>().findByNo(config.taskNo);
        waveConfigs = new AdventureWaveConfig[waves.Count];
        for (int i = 0; i < waveConfigs.Length; i++)
        {
            waveConfigs[i] = waves[i];
        }
    }

    /// <summary>
    /// Key is a bundle path, and the value is null until AsynAbs stores the loaded AssetBundle;
    /// loadByPath reads it.
    /// </summary>
    public Hashtable assets = new Hashtable();

    /// <summary>
    /// Only collects paths, loading nothing. It covers the stage bundle, each party hero's
    /// resource, skill bundles and effect bundles, and the same for the monsters of every wave, not
    /// only the first. AddAsb drops duplicates, so shared resources load once.
    /// </summary>
    public void LoadAsb()
    {
        AddAsb(config.asb);
        List<int> heros = GoFightPage.HeroString2List(PlayManager.instance.heros);
        int[] heroNos = GoFightPage.sortHeroNos(heros).ToArray();
        for (int i = 0; i < heroNos.Length; i++)
        {
            int heroNo = heroNos[i];
            HeroConfig heroConfig = heroConfigDao.findByNo(heroNo);
            // heroTabel is keyed by hero number; its skillInfo JSON lists the SkillNo/Level pairs
            // used to find each skill config.
            HeroInfo heroInfo = (HeroInfo)PlayManager.instance.heroTabel[heroNo];
            AddAsb(heroConfig.resource);

            {
                HeroSkillListJson skillJson = Utils.json2object<HeroSkillListJson>(heroInfo.skillInfo);
                for (int j = 0; j < skillJson.list.Count; j++)
                {
                    HeroSkillJson json = skillJson.list[j];
                    HeroSkillConfig skillConfig = heroSkillConfigDao.findBySkillNoAndLevel(json.SkillNo, json.Level);
                    AddAsb(skillConfig.asbs);
                    if (skillConfig.effs != null && skillConfig.effs != string.Empty)
                    {
                        string[] infos = skillConfig.effs.Split(',');
                        for (int k = 0; k < infos.Length; k++)
                        {
                            // effs must be a comma list of integers: an empty entry such as the
                            // tail of "3," makes int.Parse throw a FormatException, while "3,7"
                            // adds the bundles of effects 3 and 7.
                            int effNo = int.Parse(infos[k]);
                            EffectConfig effect = effctConfigDao.findByNo(effNo);
                            AddAsb(effect.asbs);
                        }
                    }
                }

            }

        }
        for (int i = 0; i < waveConfigs.Length; i++)
        {
            var waveConfig = waveConfigs[i];
            // Each entry is a monster number; the same monster listed twice resolves to the same
            // paths, which AddAsb keeps only once.
            string[] monsterIds = waveConfig.monsterList.Split(',');
            for (int j = 0; j < monsterIds.Length; j++)
            {
                int monsterId = int.Parse(monsterIds[j]);
                MonsterConfig monsterConfig = monsterConfigDao.findByNo(monsterId);
                HeroConfig heroConfig = heroConfigDao.findByNo(monsterConfig.heroNo);
                AddAsb(heroConfig.resource);
                {
                    // Monster skills come from MonsterConfig.skillInfo, not from a HeroInfo the
                    // way the party's skills do.
                    HeroSkillListJson skillJson = Utils.json2object<HeroSkillListJson>(monsterConfig.skillInfo);
                    for (int k = 0; k < skillJson.list.Count; k++)
                    {
                        HeroSkillJson json = skillJson.list[k];
                        HeroSkillConfig skillConfig = heroSkillConfigDao.findBySkillNoAndLevel(json.SkillNo, json.Level);
                        AddAsb(skillConfig.asbs);
                        if (skillConfig.effs != null && skillConfig.effs != string.Empty)
                        {
                            string[] infos = skillConfig.effs.Split(',');
                            for (int k2 = 0; k2 < infos.Length; k2++)
                            {
                                int effNo = int.Parse(infos[k2]);
                                EffectConfig effect = effctConfigDao.findByNo(effNo);
                                AddAsb(effect.asbs);
                            }
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Splits a comma list, skips empty entries and keys already present, and maps each new key to
    /// null. For example "a,b,,a" adds a and b once each. The Contains check also keeps an already
    /// loaded bundle from being reset to null.
    /// </summary>
    public void AddAsb(string paths)
    {
        if (paths != null && paths != string.Empty)
        {
            string[] infos = paths.Split(',');
            for (int i = 0; i < infos.Length; i++)
            {
                if (infos[i] != null && infos[i] != string.Empty
                    && !assets.Contains(infos[i]))
                {
                    assets[infos[i]] = null;
                }
            }
        }
    }

    /// <summary>
    /// Instantiates the bundle's main asset and moves all its descendants, but not the root, to the
    /// Default layer. It returns null and logs the path when the key is missing or not yet loaded.
    /// Only UnityException is caught here; a main asset that is not a GameObject throws an
    /// InvalidCastException out to the caller.
    /// </summary>
    public GameObject loadByPath(string path)
    {
        try
        {
            AssetBundle bundle = (AssetBundle)assets[path];
            if (bundle == null)
            {
                Debug.Log(path);
                return null;
            }
            GameObject obj = (GameObject)Instantiate(bundle.mainAsset);
            setGameObjectLayer(obj, "Default");
            return obj;
        }
        catch (UnityException ex)
        {
            Debug.Log(ex.Message);
        }
        return null;
    }

    /// <summary>
    /// Copies the keys first because writing assets[path] while enumerating Keys would break that
    /// enumeration. Bundles load one at a time; after the third of four, the bar shows 0.75 and the
    /// text reads "load.. 3/4". When all are done it hides the bar and starts the game.
    /// </summary>
    public IEnumerator AsynAbs()
    {
        List<String> paths = new List<string>();
        foreach (var path in assets.Keys)
        {
            paths.Add((string)path);
        }
        for (int i = 0; i < paths.Count; i++)
        {
            String wwwPath = getAsbPath(paths[i]);
            WWW www = new WWW(wwwPath);
            yield return www;
            if (www.error != null || string.Empty.Equals(www.error))
            {
                err += "asynabs err" + (www.error) + "\r\n";
                Logger.Log("asynabs err:" + (www.error));
            }
            // Stored whether or not an error was logged; the WWW is disposed after the bundle
            // reference is kept.
            assets[paths[i]] = www.assetBundle;
            www.Dispose();
            float loadPer = (float)(i + 1) / paths.Count;
            CameraControll.instance.loadBar.value = loadPer;
            CameraControll.instance.loadText.text = "load.. " + (i + 1).ToString() + "/" + paths.Count.ToString();
        }
        CameraControll.instance.loadBar.gameObject.SetActive(false);
        CameraControll.instance.loadText.gameObject.SetActive(false);
        try
        {
            // Only UnityException is caught here; other exception types thrown from startGame
            // leave the coroutine.
            startGame();
        }
        catch (UnityException e)
        {
            err += "err:!!" + e.Message;
        }
    }
    /// <summary>
    /// PlayManager holds parallel arrays indexed together, and a row drops only when both its
    /// monster number and its spawn index match the killed monster. For example, rows (monster 5,
    /// index 1, item 100 x2) and (5, 1, money x50) give dropBox items [100, money] with counts [2,
    /// 50].
    /// </summary>
    public void dropMonsterBox(Vector3 pos, int monsterNo, int monsterIndx)
    {
        if (PlayManager.instance.itemNos == null)
        {
            return;
        }
        List<int> items = new List<int>();
        List<int> item_nums = new List<int>();
        for (int i = 0; i < PlayManager.instance.itemNos.Length; i++)
        {
            int wave = PlayManager.instance.waveNums[i];
            int itemNo = PlayManager.instance.itemNos[i];
            int itemCount = PlayManager.instance.itemCounts[i];
            int monsterNo2 = PlayManager.instance.monsterNos[i];
            int monsterIndx2 = PlayManager.instance.monsterIndxs[i];

            if (monsterNo != monsterNo2 || monsterIndx != monsterIndx2)
            {
                continue;
            }

            items.Add(itemNo);
            item_nums.Add(itemCount);
        }
        if (items.Count > 0)
        {
            dropBox(pos, items.ToArray(), item_nums.ToArray());
        }
    }



    private bool isEnd = false;
    /// <summary>
    /// The isEnd flag lets only the first call do anything. It pauses everything and counts living
    /// camp-0 heroes before destroying objects, because the count reads hp. Stars are 0 with no
    /// survivors, 3 when survivors equal the party size, and 2 otherwise, so a party of 3 with 2
    /// alive scores 2.
    /// </summary>
    public void End()
    {
        if (!isEnd)
        {
            isEnd = true;

            int heroNum = GoFightPage.HeroString2List(PlayManager.instance.heros).Count;

            pauseAll();
            int herosAliveNum = 0;
            for (int i = 0; i < heros.Count; i++)
            {
                if (heros[i] != null && heros[i].camp == 0 && heros[i].hp > 0)
                {
                    herosAliveNum++;
                }
                if (heros[i] != null)
                {
                    Destroy(heros[i].gameObject);
                }
            }
            for (int i = 0; i < skills.Count; i++)
            {
                if (skills[i] != null)
                {
                    Destroy(skills[i].gameObject);
                }
            }
            for (int i = 0; i < effects.Count; i++)
            {
                if (effects[i] != null)
                {
                    Destroy(effects[i].gameObject);
                }
            }
            int star = 0;
            if (herosAliveNum == 0)
            {
                star = 0;
            }
            else if (herosAliveNum == heroNum)
            {
                star = 3;
            }
            else
            {
                star = 2;
            }

            sendEndAdvMsg(star);
        }
    }

    #region 通过网络请求获取奖励后的战斗结算
    public int curStar = 0;
    /// <summary>
    /// curStar is saved so the reply callback knows the result. Slot 7 is true for any nonzero
    /// star, and showPanel is called right after sending, before any reply arrives.
    /// </summary>
    public void sendEndAdvMsg(int star)
    {
        curStar = star;

        List<Message> msgs = new List<Message>();

        Message msg = new Message();
        msg.data = new object[9];
        msg.data[0] = MsgCmd.END_ADVENTURE_CMD;
        msg.data[1] = DateTime.Now.Ticks;
        msg.data[2] = PlayManager.instance.userId;
        msg.data[3] = 0;
        msg.data[4] = 0L;
        msg.data[5] = 0;
        msg.data[6] = PlayManager.instance.curTaskNo;
        msg.data[7] = 0 == star ? false : true;
        msg.data[8] = star;
        msgs.Add(msg);
        NetManager.sendMsg(msgs, new MsgCallBack(endAdvCallBack));
        CameraControll.instance.showPanel();
    }

    /// <summary>
    /// Reads only the first message. A nonzero errorCode or a zero-star result shows the fail
    /// screen. Otherwise it updates or creates the task's AdventureInfo, adds 1 to dayCount,
    /// overwrites star with this result, adds each reward item, then shows the win screen.
    /// </summary>
    public void endAdvCallBack(List<Message> msgs)
    {
        Message msg = msgs[0];
        if (msg.errorCode != 0)
        {
            Logger.Log("fake!");
            CameraControll.instance.showFail();
            return;
        }
        if (curStar == 0)
        {
            CameraControll.instance.showFail();
            return;
        }
        int taskNo = (int)msg.data[6];
        bool dayComplete = (bool)msg.data[7];
        // itemNos and itemNums are parallel: itemNums[i] units of itemNos[i] go into the
        // inventory.
        int[] itemNos = (int[])msg.data[8];
        int[] itemNums = (int[])msg.data[9];
        int[] expItemNos = (int[])msg.data[10];
        int[] expItemNums = (int[])msg.data[11];
        AdventureInfo info = (AdventureInfo)PlayManager.instance.adventureTabel[taskNo];
        if (info == null)
        {
            info = new AdventureInfo();
        }
        info.dayCount++;
        info.initTime = PlayManager.instance.getServerTicks();
        info.taskNo = taskNo;
        info.star = curStar;
        PlayManager.instance.setAdventureData(info);

        for (int i = 0; i < itemNos.Length; i++)
        {
            PlayManager.instance.addItem(itemNos[i], itemNums[i]);
        }
        List<int> heros = GoFightPage.HeroString2List(PlayManager.instance.heros);
        CameraControll.instance.showWin(taskNo, itemNos, itemNums, heros.ToArray(), curStar);





    }
    #endregion

    /// <summary>
    /// num is the icon count: diamonds and money take one icon carrying their full count, and other
    /// items take one icon per unit. With [100 x2, money x50], num is 3; item 100 gets icons 1 and
    /// 2 with addCount 1 each, and money gets icon 3 with addCount 50.
    /// </summary>
    public void dropBox(Vector3 pos, int[] itemNos, int[] counts)
    {
        int num = 0;
        for (int i = 0; i < itemNos.Length; i++)
        {
            if (itemNos[i] == ConstManager.DIAMONDS_NO || itemNos[i] == ConstManager.MONEY_NO)
            {
                num += 1;
            }
            else
            {
                num += counts[i];
            }
        }
        int boxIndx = 0;
        for (int i = 0; i < itemNos.Length; i++)
        {
            if (itemNos[i] == ConstManager.DIAMONDS_NO || itemNos[i] == ConstManager.MONEY_NO)
            {
                newDropInfo(pos, itemNos[i], counts[i], ++boxIndx, num);
            }
            else
            {
                for (int j = 0; j < counts[i]; j++)
                {
                    newDropInfo(pos, itemNos[i], 1, ++boxIndx, num);
                }
            }
        }
        // Starts the handerDrop loop only if it is not already scheduled, since handerDrop
        // reschedules itself.
        if (!IsInvoking("handerDrop"))
        {
            Invoke("handerDrop", 0.1f);
        }
    }
    public List<DropInfo> dropItems = new List<DropInfo>();
    /// <summary>
    /// Centres the row of icons on the monster's screen point: d = curDropIndx - (dropNum + 1) / 2
    /// in integer division, times 38 pixels. With 3 icons, d is -1, 0 and 1, giving -38, 0 and +38;
    /// with 4 icons, d runs from -1 to 2, so an even row leans right.
    /// </summary>
    public void newDropInfo(Vector3 pos, int itemNo, int addCount, int curDropIndx, int dropNum)
    {
        DropInfo info = new DropInfo();
        Vector2 pos2 = Camera.main.WorldToScreenPoint(pos);
        float w = 38;
        int d = curDropIndx - (dropNum + 1) / 2;
        float dw = d * w;
        pos2.x += dw;
        GameObject dropItem = new GameObject("dropBox");
        // Adding an Image gives the object a RectTransform, which is why the cast below succeeds.
        dropItem.AddComponent<Image>();
        Image image = dropItem.GetComponent<Image>();
        image.sprite = Utils.fromPath("comImg/chest1.png");
        RectTransform rectTransform = dropItem.transform as RectTransform;
        rectTransform.position = pos2;
        rectTransform.localScale = new Vector3(0.38f, 0.38f, 0.38f);
        // Parented under the load bar's parent so the icon sits in that UI hierarchy; SetParent
        // keeps the world position just set.
        rectTransform.transform.SetParent(CameraControll.instance.loadBar.transform.parent);
        info.dropItem = dropItem;
        info.ticks = 0;
        info.state = 0;
        info.itemNo = itemNo;
        info.addCount = addCount;
        dropItems.Add(info);
    }

    /// <summary>
    /// Reschedules itself every 0.1 s forever, even after a caught exception. ticks grows by one
    /// frame's Time.deltaTime per pass, not by the 0.1 s between passes, so each threshold takes
    /// several passes. A state change resets ticks to 0, so no icon moves two states in one pass.
    /// </summary>
    public void handerDrop()
    {


        try
        {
            for (int i = 0; i < dropItems.Count; i++)
            {
                DropInfo info = dropItems[i];
                info.ticks += Time.deltaTime;
                Image image = info.dropItem.GetComponent<Image>();
                if (info.state == 0 && info.ticks > 0.1f)
                {
                    image.sprite = Utils.fromPath("comImg/chestopen1.png");
                    info.state = 1;
                    info.ticks = 0;
                }
                if (info.state == 1 && info.ticks > 0.01f)
                {
                    ItemConfigDao icd = UIManager.findConfigDao<ItemConfigDao>();
                    ItemConfig entity = icd.findByNo(info.itemNo);
                    image.sprite = Utils.fromPath(entity.img);
                    info.state = 2;
                    info.ticks = 0;
                }
                if (info.state == 2)
                {
                    Vector3 goPos = CameraControll.instance.boxNumText.transform.position;
                    // MoveTowards lands exactly on the target once the remaining distance is
                    // within one step, so this distance test then becomes true.
                    if (Vector3.Distance(goPos, info.dropItem.transform.position) < float.Epsilon)
                    {
                        if (info.itemNo == ConstManager.MONEY_NO)
                        {
                            // Only money adds its full addCount to its counter; diamonds and every
                            // other item add 1 to boxNum.
                            CameraControll.instance.moneyNum += info.addCount;
                            CameraControll.instance.moneyNumText.text = CameraControll.instance.moneyNum.ToString();
                        }
                        else
                        {
                            CameraControll.instance.boxNum += 1;
                            CameraControll.instance.boxNumText.text = CameraControll.instance.boxNum.ToString();
                        }
                        dropItems.Remove(info);
                        Object.Destroy(info.dropItem);
                        // Steps back after Remove so the element that slid into slot i is not
                        // skipped.
                        i--;
                    }
                    else
                    {
                        // Moves at most 1800 * Time.deltaTime units per pass toward the box
                        // counter.
                        info.dropItem.transform.position = Vector3.MoveTowards(info.dropItem.transform.position, goPos, 30 * 60 * Time.deltaTime);
                    }
                }
            }
        }
        catch (UnityException e)
        {
            Logger.Log("handle drop", e);
        }
        Invoke("handerDrop", 0.1f);

    }
    /// <summary>
    /// Pauses the root's components, then those from GetComponentsInChildren, which include the
    /// root again. The stateStopValues check keeps that second pass from overwriting a saved speed
    /// with 0. Animator speeds are set to 0 without being saved.
    /// </summary>
    public void pauseGameObject(GameObject obj)
    {
        if (obj == null) return;
        UnityEngine.Animation[] allAnims = null;
        UnityEngine.ParticleSystem[] allParticles = null;
        ParticleEmitter[] allEmitters = null;
        Animator[] allAnimators = null;

        allAnims = obj.GetComponents<UnityEngine.Animation>();
        allParticles = obj.GetComponents<UnityEngine.ParticleSystem>();
        allEmitters = obj.GetComponents<ParticleEmitter>();
        allAnimators = obj.GetComponents<Animator>();


        for (int i = 0; i < allAnims.Length; i++)
        {
            UnityEngine.Animation anim = allAnims[i];
            foreach (AnimationState state in anim)
            {
                // Skipping states already stored keeps their original speed rather than the 0 set
                // by an earlier pause.
                if (!stateStopValues.Contains(state))
                {
                    stateStopValues[state] = state.speed;
                    state.speed = 0;
                }
            }
        }
        for (int i = 0; i < allParticles.Length; i++)
        {
            ParticleSystem particle = allParticles[i];
            particle.Pause();
        }
        for (int i = 0; i < allEmitters.Length; i++)
        {
            ParticleEmitter emitter = allEmitters[i];
            emitter.enabled = false;
        }
        for (int i = 0; i < allAnimators.Length; i++)
        {
            Animator animator = allAnimators[i];
            animator.speed = 0;
        }


        allAnims = obj.GetComponentsInChildren<UnityEngine.Animation>();
        allParticles = obj.GetComponentsInChildren<ParticleSystem>();
        allEmitters = obj.GetComponentsInChildren<ParticleEmitter>();
        allAnimators = obj.GetComponentsInChildren<Animator>();


        for (int i = 0; i < allAnims.Length; i++)
        {
            UnityEngine.Animation anim = allAnims[i];
            foreach (AnimationState state in anim)
            {
                if (!stateStopValues.Contains(state))
                {
                    stateStopValues[state] = state.speed;
                    state.speed = 0;
                }
            }
        }
        for (int i = 0; i < allParticles.Length; i++)
        {
            ParticleSystem particle = allParticles[i];
            particle.Pause();
        }
        for (int i = 0; i < allEmitters.Length; i++)
        {
            ParticleEmitter emitter = allEmitters[i];
            emitter.enabled = false;
        }
        for (int i = 0; i < allAnimators.Length; i++)
        {
            Animator animator = allAnimators[i];
            animator.speed = 0;
        }
    }

    /// <summary>
    /// Mirrors pauseGameObject: saved animation speeds are restored and their entries removed,
    /// particles play, emitters are re-enabled, and every Animator is set to speed 1 whatever it
    /// had before the pause.
    /// </summary>
    public void resumeGameObject(GameObject obj)
    {
        if (obj == null) return;
        UnityEngine.Animation[] allAnims = null;
        UnityEngine.ParticleSystem[] allParticles = null;
        ParticleEmitter[] allEmitters = null;
        Animator[] allAnimators = null;

        allAnims = obj.GetComponents<UnityEngine.Animation>();
        allParticles = obj.GetComponents<UnityEngine.ParticleSystem>();
        allEmitters = obj.GetComponents<ParticleEmitter>();
        allAnimators = obj.GetComponents<Animator>();


        for (int i = 0; i < allAnims.Length; i++)
        {
            UnityEngine.Animation anim = allAnims[i];
            foreach (AnimationState state in anim)
            {
                if (stateStopValues.Contains(state))
                {
                    state.speed = (float)stateStopValues[state];
                    stateStopValues.Remove(state);
                }
            }
        }
        for (int i = 0; i < allParticles.Length; i++)
        {
            ParticleSystem particle = allParticles[i];
            particle.Play();
        }
        for (int i = 0; i < allEmitters.Length; i++)
        {
            ParticleEmitter emitter = allEmitters[i];
            emitter.enabled = true;
        }
        for (int i = 0; i < allAnimators.Length; i++)
        {
            Animator animator = allAnimators[i];
            animator.speed = 1f;
        }



        allAnims = obj.GetComponentsInChildren<UnityEngine.Animation>();
        allParticles = obj.GetComponentsInChildren<ParticleSystem>();
        allEmitters = obj.GetComponentsInChildren<ParticleEmitter>();
        allAnimators = obj.GetComponentsInChildren<Animator>();


        for (int i = 0; i < allAnims.Length; i++)
        {
            UnityEngine.Animation anim = allAnims[i];
            foreach (AnimationState state in anim)
            {
                if (stateStopValues.Contains(state))
                {
                    state.speed = (float)stateStopValues[state];
                    stateStopValues.Remove(state);
                }
            }
        }
        for (int i = 0; i < allParticles.Length; i++)
        {
            ParticleSystem particle = allParticles[i];
            particle.Play();
        }
        for (int i = 0; i < allEmitters.Length; i++)
        {
            ParticleEmitter emitter = allEmitters[i];
            emitter.enabled = true;
        }
        for (int i = 0; i < allAnimators.Length; i++)
        {
            Animator animator = allAnimators[i];
            animator.speed = 1f;
        }
    }
    /// <summary>
    /// Calls pause on every live hero, skill and effect in the lists; destroyed entries compare
    /// equal to null and are skipped.
    /// </summary>
    public void pauseAll()
    {
        for (int i = 0; i < heros.Count; i++)
        {
            if (heros[i] != null)
            {
                heros[i].pause();
            }
        }
        for (int i = 0; i < skills.Count; i++)
        {
            if (skills[i] != null)
            {
                skills[i].pause();
            }
        }
        for (int i = 0; i < effects.Count; i++)
        {
            if (effects[i] != null)
            {
                effects[i].pause();
            }
        }
    }
    /// <summary>
    /// After each object resumes, the shared speed table is cleared, so any speed not restored by
    /// then is dropped.
    /// </summary>
    public void resumeAll()
    {
        for (int i = 0; i < heros.Count; i++)
        {
            if (heros[i] != null)
            {
                heros[i].resume();
            }
        }
        for (int i = 0; i < skills.Count; i++)
        {
            if (skills[i] != null)
            {
                skills[i].resume();
            }
        }
        for (int i = 0; i < effects.Count; i++)
        {
            if (effects[i] != null)
            {
                effects[i].resume();
            }
        }
        stateStopValues.Clear();
    }
    /// <summary>
    /// Loads the two health-bar textures one after the other into Hero's static fields, and only
    /// then starts loading the bundles.
    /// </summary>
    private IEnumerator LoadHp(string hp, string back)
    {
        WWW www = new WWW(hp);
        yield return www;
        Hero.blood_red = www.texture;
        WWW www2 = new WWW(back);
        yield return www2;
        Hero.blood_black = www2.texture;
        StartCoroutine(AsynAbs());
    }
    /// <summary>
    /// The setup order matters: checkData supplies the party and task, LoadConfigs reads the task,
    /// LoadAsb reads the configs and the party, and LoadHp then starts AsynAbs, which ends in
    /// startGame.
    /// </summary>
    private void Start()
    {
        UnityEngine.Screen.SetResolution(960, 640, true);
        // Keeps the screen from sleeping during battle.
        UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;

        instance = this;
        err = string.Empty;
        checkData();

        LoadConfigs();
        LoadAsb();
        StartCoroutine(LoadHp(getAsbPath("bar-cast.png"), getAsbPath("bar-castframe.png")));
    }
    /// <summary>
    /// Draws err in a label at the top left while showerr is set; an empty err draws nothing
    /// visible.
    /// </summary>
    private void OnGUI()
    {
        if (err != null && showerr)
        {
            GUI.Label(new Rect(10f, 10, 400, 960), err);
        }
    }
    /// <summary>
    /// Takes alpha first, while Color takes it last.
    /// </summary>
    public static void setImageColor(Image img, float a, float r, float g, float b)
    {
        img.color = new Color(r, g, b, a);
    }

    /// <summary>
    /// Tints a skill button dark grey at 0.658 alpha; setImageAct below restores a fully opaque
    /// white tint, which shows the sprite's own colours.
    /// </summary>
    public static void setImageGray(Image img)
    {
        TestCreate.setImageColor(img, 0.658f, 0.258f, 0.258f, 0.258f);
    }

    public static void setImageAct(Image img)
    {
        TestCreate.setImageColor(img, 1f, 1f, 1f, 1f);
    }


    /// <summary>
    /// id is a position in heros; heroes are added before monsters in startGame, so positions 0 to
    /// party size - 1 match the skill buttons.
    /// </summary>
    public void actSkill(int id)
    {
        if (heros[id] != null)
        {
            heros[id].ActSkill(true);
        }
    }

    /// <summary>
    /// Uses a 10 x 19 grid of 1-unit cells from (3,0,12). The i-th sorted hero takes
    /// playerPoints[i] and skill button i. Each monster in the first wave's list takes
    /// monsterPoints at its list position; a list "11,12" puts two monsters at cells (4,14) and
    /// (2,15) with spawn indexes 0 and 1. Finally every non-UI object moves to the Default layer.
    /// </summary>
    public void startGame()
    {
        mapPostion = new Vector3(3, 0, 12);
        initMapInfo(10, 19, 1, 1);
        List<int> heros = GoFightPage.HeroString2List(PlayManager.instance.heros);
        int[] heroNos = GoFightPage.sortHeroNos(heros).ToArray();
        for (int i = 0; i < heroNos.Length; i++)
        {
            int heroNo = heroNos[i];
            ItemConfig itemConfig = UIManager.findConfigDao<ItemConfigDao>().findByRealNo(ConstManager.HERO_ITEM_TYPE, heroNo);
            int[] ps = playerPoints[i];
            addHero(ps[0], ps[1], 0, heroNo,0);
            CameraControll.instance.skill_btns[i].sprite = Utils.fromPath(itemConfig.img);
            CameraControll.instance.skill_btns[i].gameObject.SetActive(true);
        }
        AdventureWaveConfig config = waveConfigs[0];
        string[] monsterIds = config.monsterList.Split(',');
        for (int i = 0; i < monsterIds.Length; i++)
        {
            int monsterId = int.Parse(monsterIds[i]);
            MonsterConfig monsterConfig = monsterConfigDao.findByNo(monsterId);
            HeroConfig heroConfig = heroConfigDao.findByNo(monsterConfig.heroNo);
            int[] mp = monsterPoints[i];
            // Spawns the monster's hero model, and monsterId is kept as monsterNo, the value
            // dropMonsterBox matches.
            addHero(mp[0], mp[1], 1, heroConfig.heroNo, monsterId);
        }
        setGameObjectLayer("Default");
        showerr = true;
    }
    /// <summary>
    /// Covers the first five list entries: a hero that can act gets a full-colour button, while a
    /// destroyed or unready one gets a grey button.
    /// </summary>
    public void setSkillBtnColor()
    {
        for (int i = 0; i < 5; i++)
        {
            if (i < heros.Count)
            {
                Hero hero = heros[i];
                if (hero != null && hero.canAct())
                {
                    setImageAct(CameraControll.instance.skill_btns[i]);
                }
                else
                {
                    setImageGray(CameraControll.instance.skill_btns[i]);
                }
            }
        }
    }
    public List<Hero> heros = new List<Hero>();
    public List<Skill> skills = new List<Skill>();
    public List<Effect> effects = new List<Effect>();
    /// <summary>
    /// Resizes mapInfo and labels to mapW*mapH; the loop keeps each cell at 0, the value a new int
    /// array already holds.
    /// </summary>
    void initMapInfo(int mapW, int mapH, float minW, float minH)
    {
        this.mapW = mapW;
        this.mapH = mapH;
        this.minW = minW;
        this.minH = minH;
        mapInfo = new int[mapW * mapH];
        labels = new GameObject[mapW * mapH];
        for (int i = 0; i < mapInfo.Length; i++)
        {
            mapInfo[i] = 0;
        }
    }
    public void setMapInfo(int i, int d)
    {
        mapInfo[i] = d;
    }

    public GameObject InitTextDamage(Vector3 pos, Color colorText, string damageGet)
    {
        return null;
    }
    /// <summary>
    /// Turns a grid cell into a world offset, with the cell's y becoming z: cell (6,5) at size 1
    /// becomes offset (6,0,5), so world (9,0,17).
    /// </summary>
    void addHero(int x, int y, int camp, int id,int monsterNo)
    {
        addHero(x * minW, 0, y * minH, camp, id,monsterNo);
    }

    /// <summary>
    /// Inverse of toVector3; the int casts truncate toward zero, so (9.7,0,17.2) maps to cell
    /// (6,5).
    /// </summary>
    public MapPoint toMapPoint(Vector3 v3)
    {
        return new MapPoint((int)((v3 - mapPostion).x / minW), (int)((v3 - mapPostion).z / minH));
    }

    /// <summary>
    /// Decodes index = h*mapW + w: with mapW 10, index 25 gives w 5 and h 2, so (5,0,2) + (3,0,12)
    /// = (8,0,14).
    /// </summary>
    public Vector3 toVector3(int indx)
    {
        int w = indx % mapW;
        int h = indx / mapW;
        return new Vector3(w * minW, 0, h * minH) + mapPostion;
    }

    /// <summary>
    /// Any exception is written to err, as the other failures are, and the hero is absent from heros.
    /// </summary>
    void addHero(float x, float y, float z, int camp, int id,int monsterNo)
    {
        try
        {
            HeroConfigDao dao = UIManager.findConfigDao<HeroConfigDao>();
            HeroConfig config = dao.loadByKey(id);
            if (config == null)
            {
                err += ("config == null and id = " + id+"\r\n");
                return;
            }
            string path = config.resource;
            GameObject obj = loadByPath(path);
            if (obj == null)
            {
                err += ("gameobject == null" + "\r\n");
                return;
            }
            // Kept inactive while the Hero is added and set up, so the new component's Awake and
            // OnEnable wait for SetActive(true), by which time its config, camp, position and
            // scale are set.
            obj.SetActive(false);
            obj.AddComponent<Hero>();
            Hero hero = obj.GetComponent<Hero>();
            hero.heroConfig = config;
            hero.camp = camp;
            hero.monsterNo = monsterNo;
            if (camp == 1)
            {
                // 0-based spawn order among monsters. This is the monsterIndx that dropMonsterBox
                // matches.
                int indx=0;
                for (int i = 0; i < heros.Count; i++)
                {
                    if (heros[i] != null && heros[i].camp == 1)
                    {
                        indx++;
                    }
                }
                hero.monsterIndx = indx;
            }
            // The object's name becomes "0" for the player side or "1" for monsters.
            hero.name = hero.camp.ToString();
            obj.transform.position = mapPostion + new Vector3(x, y, z);
            obj.transform.localScale = new Vector3(config.scale, config.scale, config.scale);
            obj.SetActive(true);
            // Set before Add, so list_id equals the hero's index in heros.
            hero.list_id = heros.Count;
            heros.Add(hero);
        }
        catch (Exception e)
        {
            err += ("addHero id = " + id + " " + e.Message + "\r\n");
        }
    }

    /// <summary>
    /// Recurses over descendants only; the root object's own layer is left unchanged.
    /// </summary>
    public static void setGameObjectLayer(GameObject gameObject, string layer)
    {
        Transform tm = gameObject.transform;
        int j = tm.childCount;
        for (int i = 0; i < j; i++)
        {
            Transform tm2 = tm.GetChild(i);
            tm2.gameObject.layer = LayerMask.NameToLayer(layer);
            setGameObjectLayer(tm2.gameObject, layer);
        }
    }

    /// <summary>
    /// Retags every active scene object that is not on the UI layer, except the main camera and
    /// CameraControll's plane and mask camera.
    /// </summary>
    public static void setGameObjectLayer(string layer)
    {
        GameObject[] objs = GameObject.FindObjectsOfType<GameObject>();
        GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        GameObject plane = CameraControll.s_plane;
        GameObject maskCamera = CameraControll.s_maskCamera;
        for (int i = 0; i < objs.Length; i++)
        {
            GameObject tm = objs[i];
            if (tm.layer == LayerMask.NameToLayer("UI"))
            {
                continue;
            }
            if (tm == mainCamera || tm == plane || tm == maskCamera)
            {
                continue;
            }
            tm.layer = LayerMask.NameToLayer(layer);
        }
    }
    public static string getAsbPath(string path)
    {
        string wwwPath = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            wwwPath = Application.streamingAssetsPath + "/asb/resource_android/" + path;
        }
        else
        {
            wwwPath = "file:///" + Application.streamingAssetsPath + "/asb/resource_windows/" + path;
        }

        return wwwPath;
    }
}

public class AStarPoint
{
    public int x;
    public int y;
    public int d;
    public float f;
    public float g;
    public float h;
    public List<AStarPoint> childrens;
    /// <summary>
    /// Link back to the point this one was reached from; childrens holds links in the other
    /// direction.
    /// </summary>
    public AStarPoint father;
}
