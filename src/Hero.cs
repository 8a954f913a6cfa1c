/*
 * Drives one battle unit through pause-aware timed callbacks. Start loads stats and a skill list,
 * from PlayManager when camp is 0 or from monster config otherwise, then stand() starts the AI
 * loop. In that loop aiControl picks a skill, finds an enemy, and then attacks, steps one grid
 * cell along an A* path, or stands; each branch reschedules aiControl through doAi. Grid occupancy
 * is shared with every other hero through the TestCreate map: nowP is the cell held and willP the
 * reserved next cell, and a cell is cleared only when no other hero holds or reserves it. ActSkill
 * spends energy on the major skill and pauses everything else until resumeOther runs.
 */
using com.seltavio.bus.adventure;
using com.seltavio.bus.hero;
using com.seltavio.json;
using com.seltavio.kernel;
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using UnityEngine;
using Object = UnityEngine.Object;

/**
 * 
 * 游戏角色基类
 * */
public class Hero : PauseBehaviour
{

    /// <summary>
    /// Values below 5 index CameraControll.skill_btns, which are grayed in dead and ActSkill.
    /// </summary>
    public int list_id;
    public int hp = 100;
    public int maxHp = 100;
    public int atk = 100;

    /// <summary>
    /// 0 loads hero data by heroConfig.heroNo and any other value loads monster data by monsterNo;
    /// camp 1 also casts its major skill automatically and drops a monster box on death.
    /// </summary>
    public int camp;

    public int monsterNo;
    public int monsterIndx;

    public float atkspd;

    /// <summary>
    /// Grid index (y * mapW + x) of the reserved next cell, or -1 when nothing is reserved.
    /// </summary>
    public int willP = -1;
    /// <summary>
    /// Grid index of the cell this hero marks as occupied, or -1 before the first stand or move.
    /// </summary>
    public int nowP = -1;

    public Animation ani;

    TestCreate t;

    Hero target;

    public HeroConfig heroConfig;

    public Skill nowSkill;

    /// <summary>
    /// The major skill becomes usable at 100; it is reset to 0 on use and on death.
    /// </summary>
    public int nowEnegry;


    public List<Effect> nowEffs = new List<Effect>();

    /// <summary>
    /// Collider height times local y scale, used to place the health bar above the model.
    /// </summary>
    float height;

    public static Texture2D blood_black;
    public static Texture2D blood_red = null;

    public string name = "无名的英雄";

    /// <summary>
    /// The health bar is drawn only while this is positive; Update counts it down to 0.
    /// </summary>
    public float showTime;

    public bool isInAct = false;

    public List<ShowLabel> showLabels = new List<ShowLabel>();

    public HeroSkillListJson skillListJson;

    /// <summary>
    /// Attack cooldown; Update clamps it at exactly 0, which is the value canAtk tests for.
    /// </summary>
    public float waitTime;

    /// <summary>
    /// Created in Start and used for the range test in canAct and for the skill number in ActSkill.
    /// </summary>
    public Skill marjor;

    public bool isDead = false;

    /// <summary>
    /// Position in orderA followed by orderB; see choseSkill for how it wraps.
    /// </summary>
    public int skillIndx = 0;

    /// <summary>
    /// Stays -1 unless test() has run; Start only begins the AI through stand() while it is -1.
    /// </summary>
    int indx = -1;

    //测试动作
    public void test()
    {
        indx = 0;
        cancelPauseInvoke(null);
        addPauseInvoke(test1, "test1", 1);
    }

    List<string> testnames;

    public void test1()
    {
        if (testnames == null)
        {
            testnames = new List<string>();
            foreach (AnimationState item in ani)
            {
                testnames.Add(item.name);
            }
        }
        // Wraps the index so the clips repeat in order; the next clip is scheduled after the
        // current clip's length plus 0.5 s.
        indx = indx % testnames.Count;
        ani.Play(testnames[indx]);
        Debug.Log(testnames[indx]);
        addPauseInvoke(test1, "test1", ani[testnames[indx]].length + 0.5f);
        indx++;

    }

    public void doAi(float time)
    {
        // Every AI branch ends by calling this, so aiControl keeps rescheduling itself for as long
        // as the hero lives.
        cancelPauseInvoke(null);
        addPauseInvoke(aiControl, "aiControl", time);
    }

    void Update()
    {
        behaviour();
        if (!isPause)
        {
            // Timers and labels advance only while not paused, so the cooldown and the bar display
            // freeze during another hero's ActSkill pause.
            waitTime -= Time.deltaTime;
            if (waitTime < 0)
            {
                waitTime = 0;
            }
            showTime -= Time.deltaTime;
            if (showTime < 0)
            {
                showTime = 0;
            }
            for (int i = 0; i < showLabels.Count; i++)
            {
                ShowLabel showLabel = showLabels[i];
                showLabel.nowY += Time.deltaTime * showLabel.speed;
            }
        }
    }

    void Start()
    {
        //尝试读取属性
        FightInfoJson info = null;
        if (camp == 0)
        {
            info = PlayManager.instance.getHeroFightInfo(heroConfig.heroNo);
            HeroInfo heroInfo = (HeroInfo)PlayManager.instance.heroTabel[heroConfig.heroNo];
            skillListJson = Utils.json2object<HeroSkillListJson>(heroInfo.skillInfo);
        }
        else
        {
            info = PlayManager.instance.getMonsterFightInfo(monsterNo);
            MonsterConfig monster = UIManager.findConfigDao<MonsterConfigDao>().findByNo(monsterNo);
            skillListJson = Utils.json2object<HeroSkillListJson>(monster.skillInfo);
        }

        // Percent bonuses scale the base values: atk 200 with atkPer 0.5 gives 300, and atkspd 1.0
        // with atkspdPer 0.2 gives 0.8, since the bonus lowers atkspd. maxHp takes the result, so
        // the hero starts at full health.
        atk = (int)(info.atk * (1 + info.atkPer));
        hp = (int)(info.hp * (1 + info.hpPer));
        atkspd = (float)(info.atkspd * (1 - info.atkspdPer));
        maxHp = this.hp;

        //取模型长宽
        float modelheight = 2;
        if (GetComponent<Collider>() != null)
        {
            modelheight = GetComponent<Collider>().bounds.size.y;
        }

        //组件上的缩放
        float localScaley = transform.localScale.y;
        height = modelheight * localScaley;

        // Faces the camera's target object at spawn.
        transform.LookAt(CameraControll.instance.target.transform.position);//转向大本营

        //获得控制器
        Camera camera = Camera.main;
        t = camera.GetComponent<TestCreate>();

        ani = GetComponent<Animation>();
        AudioListener auido = GetComponent<AudioListener>();
        if (auido != null)
        {
            Destroy(auido);
        }

        if (indx == -1)
        {
            stand();
        }

        //配置主动技能
        int majorSkillNo = heroConfig.major;
        HeroSkillJson info2 = findBySkillNo(majorSkillNo);
        marjor = Skill.createSkill(majorSkillNo, info2.Level, true, this);
    }

    //血槽
    void OnGUI()
    {
        /**
		 * 血槽显示
		 * */
        Vector3 pos = new Vector3(transform.position.x, transform.position.y + height, transform.position.z);
        Vector2 pos2 = Camera.main.WorldToScreenPoint(pos);
        // WorldToScreenPoint measures y from the bottom of the screen, while GUI measures it from
        // the top, so y is flipped.
        pos2 = new Vector2(pos2.x, Screen.height - pos2.y);
        Vector2 barSize = GUI.skin.label.CalcSize(new GUIContent(blood_red));
        if (hp < 0)
        {
            hp = 0;
        }
        // Clamping hp above keeps the width non-negative. For a 100-pixel texture with hp 30 of
        // maxHp 120, the width is 100*30/120 = 25 with integer division.
        int width = blood_red.width * hp / maxHp;
        if (showTime > 0)
        {
            GUI.DrawTexture(new Rect(pos2.x - barSize.x / 2, pos2.y - barSize.y, barSize.x, barSize.y), blood_black);
            GUI.DrawTexture(new Rect(pos2.x - barSize.x / 2, pos2.y - barSize.y, width, barSize.y), blood_red);
        }

        /**
		 * 名字
		 * */
        Vector2 nameSize = GUI.skin.label.CalcSize(new GUIContent(name));
        GUI.color = Color.black;
        GUI.Label(new Rect(pos2.x - nameSize.x / 2, pos2.y - nameSize.y - barSize.y, nameSize.x, nameSize.y), name);


        for (int i = 0; i < showLabels.Count; i++)
        {
            ShowLabel showLabel = showLabels[i];
            // Expired labels are removed first; i-- keeps the loop on the element that shifted
            // into the freed slot.
            if (showLabel.nowY >= showLabel.maxY)
            {
                showLabels.Remove(showLabel);
                i--;
            }
        }

        for (int i = 0; i < showLabels.Count; i++)
        {
            ShowLabel showLabel = showLabels[i];
            GUI.color = showLabel.color;
            GUIStyle ss = new GUIStyle();
            ss.normal.textColor = showLabel.color;
            ss.fontStyle = FontStyle.Bold;
            // The font grows with height, with a floor of 18: at nowY 40 of maxY 80 it is 18, and
            // at nowY 60 it is 27.
            ss.fontSize = (int)(showLabel.nowY / showLabel.maxY * 36);
            if (ss.fontSize < 18)
            {
                ss.fontSize = 18;
            }
            GUI.Label(new Rect(pos2.x - nameSize.x / 2, pos2.y - 10 - showLabel.nowY, nameSize.x, nameSize.y), showLabel.text, ss);
        }
    }

    //显示浮动数字
    public void showHurt(int hurt)
    {
        ShowLabel showLabel = new ShowLabel();
        // At a speed of 60 per second toward maxY 80, a label lasts about 1.33 s of unpaused time.
        showLabel.maxY = 80;
        showLabel.nowY = 0;
        showLabel.speed = 60;
        showLabel.text = "  - " + hurt;
        if (camp == 0)
        {
            // Numbers over camp-0 heroes are yellow and all others are white.
            showLabel.color = new Color(221f / 255, 234f / 255, 0f / 255);
        }
        else
        {
            showLabel.color = Color.white;
        }
        showLabels.Add(showLabel);
    }

    /**
         * 寻找范围内最近的目标
         * */
    Hero getTarget(Skill skill, bool setNow)
    {
        return choseTarget(skill, setNow);
    }

    Hero choseTarget(Skill skill, bool setNow)
    {
        // The gate checks nowSkill, not the skill argument, so callers must set nowSkill before
        // asking for a target.
        if (nowSkill == null)
        {
            return null;
        }
        // Keeps the current target while it is alive and in range.
        if (target != null && target.hp > 0&& inRange(skill,target))
        {
            return target;
        }
        Hero enemy = null;
        // Scans in list order and returns the first living enemy in range. If none is in range, it
        // returns the last living enemy seen; with enemies A then B both out of range, B is
        // returned and, when setNow is true, becomes target.
        for (int i = 0; i < t.heros.Count; i++)
        {
            if (t.heros[i] != null && t.heros[i].camp != camp && t.heros[i].hp > 0)
            {
                enemy = t.heros[i];
                if (setNow)
                {
                    target = enemy;
                }
                if (inRange(skill, enemy))
                {
                    return enemy;
                }
            }
        }
        return enemy;
    }

    //选择技能
    void choseSkill()
    {
        // For camp 1, full energy replaces whatever skill is current with the major skill.
        if (camp == 1 && nowEnegry >= 100)
        {
            nowEnegry = 0;
            int skillNo = heroConfig.major;
            HeroSkillJson info = findBySkillNo(skillNo);
            nowSkill = Skill.createSkill(skillNo, info.Level, true, this);
        }
        else if (nowSkill == null)
        {
            //排序1顺序2随机(只做排序)
            string[] orderA = heroConfig.orderA.Split(',');
            string[] orderB = heroConfig.orderB.Split(',');
            HeroSkillJson info = null;
            // Entries with no matching skill or a level-0 skill are skipped, so drawing continues
            // until one resolves, or ends with no skill after a full round of both lists.
            for (int n = 0; info == null && n < orderA.Length + orderB.Length; n++)
            {
                int skillNo = 0;
                if (skillIndx < orderA.Length)
                {
                    skillNo = int.Parse(orderA[skillIndx++]);
                }
                else
                {
                    skillIndx = orderA.Length+(skillIndx- orderA.Length) % orderB.Length;
                    skillNo = int.Parse(orderB[skillIndx- orderA.Length]);
                    skillIndx++;
                }
                info = findBySkillNo(skillNo);
            }
            // false marks an ordinary skill; true is used only for the major skill.
            nowSkill = info == null ? null : Skill.createSkill(info.SkillNo, info.Level, false, this);
        }
    }

    //英雄AI
    void aiControl()
    {
        // Returning without doAi ends the AI loop for dead units.
        if (hp <= 0)
        {
            return;
        }
        TestCreate.instance.setSkillBtnColor();
        choseSkill();
        Hero target = getTarget(nowSkill, true);
        if (target != null)
        {
            //目标已经在可攻击的范围内
            if (inRange(nowSkill, target))
            {
                // In range but on cooldown falls through to stand(), which retries after 0.1 s.
                if (canAtk())
                {
                    attack(target);
                    return;
                }
            }
            //向目标移动
            else
            {
                if (canMove())
                {
                    moveTo(target.transform.position);
                    return;
                }
            }
        }
        stand();
    }

    bool inRange(Skill skill, Hero target)
    {
        if (skill == null || target == null)
        {
            return false;
        }
        //计算攻击范围时附带计算被攻击方的方向和体型
        if (this == null)
        {
            Debug.Log("this == null");
        }
        //离目标点的横向距离
        float posz = this.transform.position.z;
        float posx = this.transform.position.x;
        float posz2 = target.transform.position.z;
        float posx2 = target.transform.position.x;


        // The reach is an axis-aligned box that ignores facing: the z gap is checked against
        // distanceX and the x gap against distanceY. With distanceX 2 and distanceY 1, an offset
        // of z 1.5 and x 0.5 is in range.
        float a = Mathf.Abs(posz2 - posz);//距离z
        float b = Mathf.Abs(posx2 - posx);//距离x

        return a <= skill.config.distanceX && b <= skill.config.distanceY;
    }

    bool canMove()
    {
        return true;
    }

    bool canAtk()
    {
        return waitTime == 0;
    }

    void attack(Hero target)
    {
        if (target.hp <= 0)
        {
            cancelPauseInvoke(null);
            doAi(0);
        }
        cancelPauseInvoke(null);
        transform.LookAt(target.transform.position);
        if (nowSkill != null)
        {
            nowSkill.target = target;
            nowSkill.gameObject.SetActive(true);
            nowSkill.exec();
        }
        else
        {
            doAi(0);
        }
    }

    void stand()
    {
        // Marks the cell under the hero as occupied (1), drops any reservation, and polls the AI
        // again every 0.1 s.
        MapPoint mp = t.toMapPoint(transform.position);
        nowP = mp.y * t.mapW + mp.x;
        t.setMapInfo(nowP, 1);

        ResetWillPos();
        cancelPauseInvoke(null);
        ani.CrossFade(heroConfig.stand);
        doAi(0.1f);
    }

    void ResetNowPos()
    {
        // The old cell is freed only if no other hero holds or reserves it, because the map keeps
        // one shared flag per cell; the cell under the hero is then claimed unless another hero
        // already has it.
        if (nowP != -1 && nowP != willP)
        {
            bool reset = true;
            for (int i = 0; i < t.heros.Count; i++)
            {
                if (t.heros[i] != this)
                {
                    if (t.heros[i].nowP == nowP || t.heros[i].willP == nowP)
                    {
                        reset = false;
                        break;
                    }
                }
            }
            if (reset)
            {
                t.setMapInfo(nowP, 0);
            }
        }
        MapPoint mp = t.toMapPoint(transform.position);
        nowP = mp.y * t.mapW + mp.x;
        bool bussed = false;
        for (int i = 0; i < t.heros.Count; i++)
        {
            if (t.heros[i] != this)
            {
                if (t.heros[i].nowP == nowP || t.heros[i].willP == nowP)
                {
                    bussed = true;
                    break;
                }
            }
        }
        if (bussed)
        {
            return;
        }
        t.setMapInfo(nowP, 1);
        if (nowP == willP)
        {
            willP = -1;
        }
    }

    void ResetWillPos()
    {
        // The reserved cell is cleared only when no other hero holds or reserves it, but the
        // reservation itself is always dropped.
        if (willP != -1)
        {
            bool reset = true;
            for (int i = 0; i < t.heros.Count; i++)
            {
                if (t.heros[i] != this)
                {
                    if (t.heros[i].nowP == willP || t.heros[i].willP == willP)
                    {
                        reset = false;
                        break;
                    }
                }
            }
            if (reset)
            {
                t.setMapInfo(willP, 0);
            }
            willP = -1;
        }
    }

    public void Reload()
    {
        //全部删除ab包处理器
        foreach (string item in TestCreate.abPools.Keys)
        {
            AssetBundle value = (AssetBundle)TestCreate.abPools[item];
            // Unload(false) frees the bundle data while keeping assets already loaded from it.
            value.Unload(false);
        }
        TestCreate.abPools.Clear();
        TestCreate.unloads.Clear();

        TestCreate.instance.pauseAll();

        //销毁所有实体
        GameObject[] returnObjs = FindObjectsOfType<GameObject>();
        for (int i = 0; i < returnObjs.Length; i++)
        {
            // Keeps its own GameObject so this method finishes before the scene reloads.
            if (returnObjs[i] != this.gameObject)
            {
                Destroy(returnObjs[i]);
            }
        }

        Application.LoadLevel(0);
    }

    public void dead()
    {
        // isDead makes repeated hits after death do nothing.
        if (!isDead)
        {
            isDead = true;
            nowEnegry = 0;
            CameraControll.instance.setSlider(this);
            if (list_id < 5)
            {
                TestCreate.setImageGray(CameraControll.instance.skill_btns[list_id]);
            }
            cancelPauseInvoke(null);
            ResetWillPos();
            ani.CrossFade(heroConfig.dead);
            if (camp == 1)
            {
                t.dropMonsterBox(transform.position, monsterNo, monsterIndx);
            }
            // Uses MonoBehaviour.Invoke rather than addPauseInvoke, so the cancelPauseInvoke calls
            // used elsewhere do not stop the removal two seconds later.
            Invoke("destorySelf", 2);
        }
    }


    //回收
    public void destorySelf()
    {

        // Skills, effects and other heroes' targets that point at this hero are detached before
        // Destroy, so nothing keeps acting on a destroyed object.
        for (int i = 0; i < TestCreate.instance.skills.Count; i++)
        {
            Skill skill = TestCreate.instance.skills[i];
            if (skill != null)
            {
                if (skill.target == this || skill.owner == this)
                {
                    skill.skilldestory();
                }
            }
        }
        for (int i = 0; i < TestCreate.instance.effects.Count; i++)
        {
            Effect effect = TestCreate.instance.effects[i];
            if (effect != null)
            {
                if (effect.target == this || effect.owner == this)
                {
                    effect.effectDestory();
                }
            }
        }
        for (int i = 0; i < TestCreate.instance.heros.Count; i++)
        {
            Hero hero = TestCreate.instance.heros[i];
            if (hero != null)
            {
                if (hero.target == this)
                {
                    hero.target = null;
                }
            }
        }
        //在战斗中胜利
        bool victory = true;
        for (int i = 0; i < TestCreate.instance.heros.Count; i++)
        {
            if (TestCreate.instance.heros[i].camp == camp && TestCreate.instance.heros[i].hp > 0)
            {
                victory = false;
                break;
            }
        }
        if (victory)
        {
            // Runs when no member of this hero's camp, this one included, has hp above 0.
            t.End();
        }
        
        Destroy(gameObject);
    }

    //硬直
    public void doHurt()
    {
        cancelPauseInvoke(null);
        if (nowSkill != null)
        {
            nowSkill.cancel();
            nowSkill = null;
        }
        // Stopping first lets CrossFade start the hurt clip again when hits arrive in a row.
        if (ani.IsPlaying(heroConfig.hurt))
        {
            ani.Stop();
        }
        ani.CrossFade(heroConfig.hurt);
        // The AI resumes 0.2 s after the hurt clip ends.
        doAi(ani[heroConfig.hurt].length + 0.2f);
    }

    void doHurt(Hero target)
    {
        ResetWillPos();
        cancelPauseInvoke(null);
        if (nowSkill != null)
        {
            nowSkill.cancel();
        }
        // Every call of this overload costs a flat 30 hp.
        hp -= 30;
        if (hp <= 0)
        {
            dead();
        }
        else
        {
            ani.CrossFade(heroConfig.hurt);
            doAi(ani[heroConfig.hurt].length + 0.2f);
        }
    }

    void moveTo(Vector3 pos)
    {
        cancelPauseInvoke(null);
        // A new path is computed only when no step is reserved; otherwise the hero keeps walking
        // to willP.
        if (willP == -1)
        {
            MapPoint mp1 = t.toMapPoint(transform.position);
            MapPoint mp = t.toMapPoint(pos);
            int[] path = AStar.findPath(t.mapInfo, t.mapH, t.mapW, mp1.x, mp1.y, mp.x, mp.y);
            // path holds cell indices with path[0] as the start cell. Fewer than two cells, or an
            // occupied next cell, means waiting 1 s before the AI tries again.
            if (path.Length < 2)
            {
                doAi(1);
                return;
            }
            if (t.mapInfo[path[1]] == 1)
            {
                doAi(1);
                return;
            }
            MapPoint mp2 = t.toMapPoint(transform.position);
            nowP = mp2.y * t.mapW + mp2.x;
            // Both the current and the next cell are marked occupied, so other heroes route around
            // the whole step.
            t.setMapInfo(nowP, 1);
            willP = path[1];
            t.setMapInfo(willP, 1);
        }
        ani.CrossFade(heroConfig.move);
        Vector3 targetPos = t.toVector3(willP);
        // Moves at 2 units per second, one frame's distance per aiControl call; doAi(0) keeps the
        // steps coming.
        transform.position = Vector3.MoveTowards(transform.position, targetPos, Time.deltaTime * 2);
        transform.LookAt(targetPos);
        doAi(0);

        // On arrival the old cell is freed and the reserved cell becomes nowP.
        if (Vector3.Distance(targetPos, transform.position) < float.Epsilon)
        {
            t.setMapInfo(nowP, 0);
            nowP = willP;
            willP = -1;
        }
    }

    public bool canAct()
    {
        // Needs at least 100 energy and at least one living enemy within the major skill's range.
        if (nowEnegry >= 100)
        {
            for (int i = 0; i < t.heros.Count; i++)
            {
                if (t.heros[i] != null && t.heros[i].hp > 0 && t.heros[i].camp != camp && inRange(marjor, t.heros[i]))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void ActSkill(bool touched)
    {
        if (canAct())
        {
            nowEnegry = 0;
            // nowEnegry was just reset, so canAct is false here and buttons 0 to 4 are always
            // grayed.
            if (list_id < 5 && !canAct())
            {
                TestCreate.setImageGray(CameraControll.instance.skill_btns[list_id]);
                CameraControll.instance.setSlider(this);
            }
            if (touched)
            {
                // Cancels any other hero's pending resumeOther, so only this cast restores the
                // world.
                for (int i = 0; i < t.heros.Count; i++)
                {
                    if (t.heros[i] != null)
                    {
                        t.heros[i].cancelPauseInvoke("resumeOther");
                        t.heros[i].isInAct = false;
                    }
                }
                isInAct = true;
                CameraControll.s_maskCamera.SetActive(true);
                // Everything moves to the Water layer and is paused, then this hero alone goes
                // back to Default and resumes, so it acts by itself under the mask camera.
                TestCreate.setGameObjectLayer("Water");
                TestCreate.instance.pauseAll();

                cancelPauseInvoke(null);
                TestCreate.setGameObjectLayer(gameObject, "Default");
                resume();

                int skillNo = marjor.config.skillNo;
                if (nowSkill != null)
                {
                    nowSkill.cancel();
                }
                HeroSkillJson info = findBySkillNo(skillNo);
                nowSkill = Skill.createSkill(skillNo, info.Level, true, this);
                // false leaves the target field unchanged; the result is only aimed at for this
                // cast.
                Hero target = getTarget(nowSkill, false);
                transform.LookAt(target.transform.position);
                nowSkill.target = target;
                nowSkill.gameObject.SetActive(true);
                nowSkill.exec();

                // Everything else stays paused for as long as the skill's pauseOtherTime lasts.
                addPauseInvoke(resumeOther, "resumeOther", nowSkill.pauseOtherTime());
            }
        }
    }

    public void resumeOther()
    {
        isInAct = false;
        CameraControll.s_maskCamera.SetActive(false);
        TestCreate.setGameObjectLayer("Default");
        TestCreate.instance.resumeAll();
    }

    public void pause()
    {
        isPause = true;
        TestCreate.instance.pauseGameObject(gameObject);
    }

    public void resume()
    {
        isPause = false;
        TestCreate.instance.resumeGameObject(gameObject);
    }

    void OnDestroy()
    {
        // When waitResume() is true, the pending callbacks are dropped and resumeOther runs now,
        // so the mask and global pause set by ActSkill are undone even though the scheduled resume
        // will never fire.
        if (waitResume())
        {
            cancelPauseInvokeALL(null);
            resumeOther();
        }
    }

    public HeroSkillJson findBySkillNo(int skillNo)
    {
        if (skillListJson == null)
        {
            return null;
        }
        for (int i = 0; i < skillListJson.list.Count; i++)
        {
            HeroSkillJson info = skillListJson.list[i];
            // Level 0 entries count as missing, and the first matching entry wins when a skill
            // number is listed twice.
            if (info.SkillNo == skillNo && info.Level != 0)
            {
                return info;
            }
        }
        return null;
    }
}
