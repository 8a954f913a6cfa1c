using System.Collections.Generic;
using com.seltavio.kernel;

namespace com.seltavio.bus.hero
{
    /// <summary>
    /// 英雄配置
    /// </summary>
    public class HeroConfigDao : BaseConfigDao<HeroConfig>
    {
        /// <summary>
        /// 通过编号查询
        /// </summary>
        public HeroConfig findByNo(int heroNo)
        {
            // Looks up a hero by heroNo through loadByKey.
            return this.loadByKey(heroNo);
        }
    }

    /// <summary>
    /// 英雄经验配置
    /// </summary>
    public class HeroExpConfigDao : BaseConfigDao<HeroExpConfig>
    {
        /// <summary>
        /// 通过经验值查询
        /// </summary>
        public HeroExpConfig findByExp(int heroNo, long exp)
        {
            // This is a linear scan instead of a query, comparing each row's inclusive range
            // expL..expH with the given exp.
            List<HeroExpConfig> list = this.getConfigs();
            for (int i = 0; i < list.Count; i++)
            {
                HeroExpConfig config = list[i];
                // Both ends of the range are inclusive, so the first row in table order wins when
                // ranges touch or overlap.
                if (config.heroNo == heroNo && config.expL <= exp && config.expH >= exp)
                {
                    return config;
                }
            }

            // Returns null when exp is outside every range for this hero.
            return null;
        }

        /// <summary>
        /// 根据等级查询
        /// </summary>
        public HeroExpConfig findByLevel(int heroNo, int level)
        {
            // A row is returned only when exactly one matches. No match and duplicate rows both
            // give null.
            List<HeroExpConfig> list = this.query(string.Format("heroNo = {0} and level = {1}", heroNo, level));
            if (list.Count == 1)
            {
                return list[0];
            }

            return null;
        }
    }

    /// <summary>
    /// 英雄技能配置
    /// </summary>
    public class HeroSkillConfigDao : BaseConfigDao<HeroSkillConfig>
    {
        /// <summary>
        /// 获取英雄的技能
        /// </summary>
        public List<HeroSkillConfig> findByHeroNoAndLevel(int heroNo, int heroLevel)
        {
            // Returns only initial skills (isFirst = 1) whose unlock level equals heroLevel
            // exactly.
            List<HeroSkillConfig> list = this.query(string.Format("heroNo = {0} and heroLevel = {1} and isFirst = {2}", heroNo, heroLevel, 1));
            return list;
        }

        /// <summary>
        /// 获取已经解锁的技能
        /// </summary>
        public List<HeroSkillConfig> findUnLock(int heroNo, int heroLevel)
        {
            // Initial skills (isFirst = 1) whose unlock level is at most heroLevel.
            List<HeroSkillConfig> list = this.query(string.Format("heroNo = {0} and heroLevel <= {1} and isFirst = {2}", heroNo, heroLevel, 1));
            return list;
        }

        /// <summary>
        /// 获取用于展示的技能
        /// </summary>
        public List<HeroSkillConfig> findByHeroNo(int heroNo)
        {
            // Display skills are the initial skills that have a showIndx greater than zero.
            List<HeroSkillConfig> list = this.query(string.Format("heroNo = {0} and showIndx > {1} and isFirst = {2}", heroNo, 0, 1));
            return list;
        }

        public HeroSkillConfig findBySkillNoAndLevel(int skillNo, int level)
        {
            // A skillNo and level pair is expected to identify exactly one row. Otherwise the
            // result is null.
            List<HeroSkillConfig> list = this.query(string.Format("skillNo = {0} and level = {1}", skillNo, level));
            if (list.Count == 1)
            {
                return list[0];
            }

            return null;
        }
    }

    /// <summary>
    /// 英雄升星配置
    /// </summary>
    public class HeroStarConfigDao : BaseConfigDao<HeroStarConfig>
    {
        public HeroStarConfig findByNoAndStar(int heroNo, int star)
        {
            // Returns null unless exactly one row matches heroNo and star.
            List<HeroStarConfig> list = this.query(string.Format("heroNo = {0} and star = {1}", heroNo, star));
            if (list.Count == 1)
            {
                return list[0];
            }

            return null;
        }
    }

    /// <summary>
    /// Hero row keyed by heroNo. scale is a float, so CQLParse compares it as a Single.
    /// </summary>
    public class HeroConfig
    {
        /// <summary>
        /// 英雄编号
        /// </summary>
        public int heroNo;

        /// <summary>
        /// 名称
        /// </summary>
        public string heroName;

        /// <summary>
        /// 大图路径
        /// </summary>
        public string bigImg;

        /// <summary>
        /// 资源
        /// </summary>
        public string resource;

        /// <summary>
        /// 站立动作
        /// </summary>
        public string stand;

        /// <summary>
        /// 移动动作
        /// </summary>
        public string move;

        /// <summary>
        /// 受攻击动作
        /// </summary>
        public string hurt;

        /// <summary>
        /// 死亡动作
        /// </summary>
        public string dead;

        /// <summary>
        /// 攻击动作
        /// </summary>
        public string atk;

        /// <summary>
        /// 主角色
        /// </summary>
        public int major;

        /// <summary>
        /// 偏移A
        /// </summary>
        public string orderA;

        /// <summary>
        /// 偏移B
        /// </summary>
        public string orderB;

        /// <summary>
        /// 缩放
        /// </summary>
        public float scale;

        /// <summary>
        /// 星级
        /// </summary>
        public int star;

        /// <summary>
        /// 星级序号
        /// </summary>
        public int indx;

        /// <summary>
        /// 激活升星需要额外物品
        /// </summary>
        public string needExtra;
    }

    /// <summary>
    /// Both ends of expL..expH are inclusive and are compared as Int64 in queries.
    /// </summary>
    public class HeroExpConfig
    {
        /// <summary>
        /// 英雄编号
        /// </summary>
        public int heroNo;

        /// <summary>
        /// 等级
        /// </summary>
        public int level;

        /// <summary>
        /// 经验值区间
        /// </summary>
        public long expL;

        /// <summary>
        /// 经验值区间
        /// </summary>
        public long expH;

        /// <summary>
        /// 战斗力提升信息
        /// </summary>
        public string fightInfo;
    }

    /// <summary>
    /// isFirst and showIndx are the fields that the skill queries above filter on.
    /// </summary>
    public class HeroSkillConfig
    {
        /// <summary>
        /// 英雄编号
        /// </summary>
        public int heroNo;

        /// <summary>
        /// 技能编号
        /// </summary>
        public int skillNo;

        /// <summary>
        /// 解锁英雄等级
        /// </summary>
        public int heroLevel;

        /// <summary>
        /// 影响的技能
        /// </summary>
        public string effSkills;

        /// <summary>
        /// 技能类型
        /// </summary>
        public string skillType;

        /// <summary>
        /// 技能参数
        /// </summary>
        public string skillArgs;

        /// <summary>
        /// 距离X
        /// </summary>
        public float distanceX;

        /// <summary>
        /// 距离Y
        /// </summary>
        public float distanceY;

        /// <summary>
        /// 选择类型
        /// </summary>
        public int chose;

        /// <summary>
        /// 技能等级
        /// </summary>
        public int level;

        /// <summary>
        /// 触发类型
        /// </summary>
        public string tigger;

        /// <summary>
        /// 触发类型参数
        /// </summary>
        public string tiggerArgs;

        /// <summary>
        /// 冷却时间
        /// </summary>
        public float clod;

        /// <summary>
        /// 描述
        /// </summary>
        public string description;

        /// <summary>
        /// 是否初始技能
        /// </summary>
        public int isFirst;

        /// <summary>
        /// 升级费用基数
        /// </summary>
        public int money;

        /// <summary>
        /// 展示序号
        /// </summary>
        public int showIndx;

        /// <summary>
        /// 图标路径
        /// </summary>
        public string icon;

        /// <summary>
        /// 技能 名称
        /// </summary>
        public string name;

        /// <summary>
        /// 附加Buff列表
        /// </summary>
        public string asbs;

        /// <summary>
        /// 技能产生的效果列表
        /// </summary>
        public string effs;
    }

    /// <summary>
    /// Row for one star level of one hero. findByNoAndStar expects the heroNo and star pair to be
    /// unique.
    /// </summary>
    public class HeroStarConfig
    {
        /// <summary>
        /// 英雄编号
        /// </summary>
        public int heroNo;

        /// <summary>
        /// 星级
        /// </summary>
        public int star;

        /// <summary>
        /// 升级所需的碎片个数
        /// </summary>
        public int soulNum;

        /// <summary>
        /// 战斗力提升信息
        /// </summary>
        public string fightInfo;

        /// <summary>
        /// 激活升星需要额外物品
        /// </summary>
        public string needExtra;
    }
}
