using System.Collections.Generic;
using com.seltavio.kernel;

namespace com.seltavio.bus.user
{
    /// <summary>
    /// 团队经验配置
    /// </summary>
    public class TeamExpConfigDao : BaseConfigDao<TeamExpConfig>
    {
        /// <summary>
        /// 通过等级查询
        /// </summary>
        public TeamExpConfig findByLevel(int level)
        {
            // Returns a row only when exactly one matches the level.
            List<TeamExpConfig> list = this.query(string.Format("level = {0}", level));
            if (list.Count == 1)
            {
                return list[0];
            }

            return null;
        }

        public TeamExpConfig findByExp(long exp)
        {
            // Uses {0} twice, so the same exp is checked against both ends of the inclusive range.
            List<TeamExpConfig> list = this.query(string.Format("expL <= {0} and expH >= {0}", exp));
            // If ranges overlap, two rows match and the result is null.
            if (list.Count == 1)
            {
                return list[0];
            }

            return null;
        }
    }

    /// <summary>
    /// 团队修次配置
    /// </summary>
    public class TeamRankConfigDao : BaseConfigDao<TeamRankConfig>
    {
        /// <summary>
        /// 通过修次编号查询
        /// </summary>
        public TeamRankConfig findByRank(int rank)
        {
            // Looks up a row by rank through loadByKey.
            return this.loadByKey(rank);
        }
    }

    /// <summary>
    /// 团队修次装备配置
    /// </summary>
    public class TeamRankEquipConfigDao : BaseConfigDao<TeamRankEquipConfig>
    {
        /// <summary>
        /// 通过修次编号查询
        /// </summary>
        public List<TeamRankEquipConfig> findByRank(int rank)
        {
            // Returns every equipment slot for the rank. The list may be empty.
            List<TeamRankEquipConfig> list = this.query(string.Format("rank = {0}", rank));
            return list;
        }

        /// <summary>
        /// 通过修次编号和序列查询
        /// </summary>
        public TeamRankEquipConfig findByRankAndIndex(int rank, int index)
        {
            // A rank and equipIndex pair is expected to be unique. Otherwise the result is null.
            List<TeamRankEquipConfig> list = this.query(string.Format("rank = {0} and equipIndex = {1}", rank, index));
            if (list.Count == 1)
            {
                return list[0];
            }

            return null;
        }
    }

    /// <summary> 每日购买次数配置 </summary>
    public class DayCountConfigDao : BaseConfigDao<DayCountConfig>
    {

    }

    /// <summary> 月卡配置 </summary>
    public class MCardConfigDao : BaseConfigDao<MCardConfig>
    {

    }

    /// <summary> Vip总配置 </summary>
    public class VipConfigDao : BaseConfigDao<VipConfig>
    {
        /// <summary>
        /// 根据等级查询Vip配置
        /// </summary>
        public VipConfig findByVip(int vip)
        {
            // The query filters on the level field, which is matched to the vip argument.
            List<VipConfig> list = this.query(string.Format("level = {0}", vip));
            if (list.Count == 1)
            {
                return list[0];
            }
            return null;
        }
    }

    /// <summary>
    /// 购买次数配置
    /// </summary>
    public class BuyCountConfigDao : BaseConfigDao<BuyCountConfig>
    {
        /// <summary>
        /// 体力购买
        /// </summary>
        public const int TILI_COUNT_NO = 0;

        /// <summary>
        /// 金钱购买
        /// </summary>
        public const int MONEY_COUNT_NO = 1;

        /// <summary>
        /// 扫荡购买
        /// </summary>
        public const int SWEEP_COUNT_NO = 2;

        /// <summary>
        /// 按次数查找
        /// </summary>
        public BuyCountConfig findByCount(int count, int countNo)
        {
            // count must fall inside countL..countH, both inclusive, for the given countNo. The
            // countNo values are the constants above.
            List<BuyCountConfig> list = this.query(string.Format("countL <= {0} and countH >= {0} and countNo = {1}", count, countNo));
            if (list.Count == 1)
            {
                return list[0];
            }

            return null;
        }
    }

    /// <summary>
    /// 文本表配置
    /// </summary>
    public class StringTableConfigDao : BaseConfigDao<StringTableConfig>
    {
        /// <summary>
        /// 按名称查找
        /// </summary>
        public StringTableConfig findByName(string name)
        {
            // Looks up a text entry by name through loadByKey.
            return this.loadByKey(name);
        }
    }

    /// <summary>
    /// expL and expH are long values, so queries on them are parsed as Int64.
    /// </summary>
    public class TeamExpConfig
    {
        /// <summary>
        /// 团队等级
        /// </summary>
        public int level;

        /// <summary>
        /// 经验区间
        /// </summary>
        public long expL;

        /// <summary>
        /// 经验区间
        /// </summary>
        public long expH;

        /// <summary>
        /// 解锁信息
        /// </summary>
        public string unLockInfo;

        /// <summary>
        /// 可购买体力次数
        /// </summary>
        public int buyTili;

        /// <summary>
        /// 可购买金钱次数
        /// </summary>
        public int buyMoney;

        /// <summary>
        /// 征程次数
        /// </summary>
        public int expeditionCount;

        /// <summary>
        /// pvp刷新次数
        /// </summary>
        public int pvpRefreshCount;

        /// <summary>
        /// 商店刷新次数
        /// </summary>
        public int shopRefreshCount;

        /// <summary>
        /// 历练次数
        /// </summary>
        public int trialCount;

        /// <summary>
        /// 秘境次数
        /// </summary>
        public int cryptCount;

        /// <summary>
        /// 任务次数
        /// </summary>
        public int taskCount;

        /// <summary>
        /// 体力上限
        /// </summary>
        public int breadMax;

        /// <summary>
        /// 体力上限额外恢复
        /// </summary>
        public int breadCount;

        /// <summary>
        /// pvp上限次数
        /// </summary>
        public int pvpCount;

        /// <summary>
        /// 体力上限
        /// </summary>
        public int tiliMax;

        /// <summary>
        /// 体力恢复时间（秒）
        /// </summary>
        public int tiliTime;
    }

    /// <summary>
    /// The rank field is the key used by TeamRankConfigDao.findByRank.
    /// </summary>
    public class TeamRankConfig
    {
        /// <summary>
        /// 修次等级
        /// </summary>
        public int rank;

        /// <summary>
        /// 修次名称
        /// </summary>
        public string rankName;

        /// <summary>
        /// 战斗力提升信息
        /// </summary>
        public string fightInfo;

        /// <summary>
        /// 额外激活条件
        /// </summary>
        public string extraInfo;
    }

    /// <summary>
    /// equipIndex is the position of equipNo among the items for a rank.
    /// </summary>
    public class TeamRankEquipConfig
    {
        /// <summary>
        /// 修次等级
        /// </summary>
        public int rank;

        /// <summary>
        /// 装备序列
        /// </summary>
        public int equipIndex;

        /// <summary>
        /// 装备编号
        /// </summary>
        public int equipNo;
    }

    /// <summary>
    /// mark is the name of the counter, and count is its daily limit.
    /// </summary>
    public class DayCountConfig
    {
        /// <summary>
        /// 次数标识
        /// </summary>
        public string mark;

        /// <summary>
        /// 次数
        /// </summary>
        public int count;
    }

    /// <summary>
    /// money is the top-up amount, and day is the number of days of return.
    /// </summary>
    public class MCardConfig
    {
        /// <summary>
        /// 物品编号
        /// </summary>
        public int MCardNo;

        /// <summary>
        ///  需要充值
        /// </summary>
        public int money;

        /// <summary>
        ///  返回天数
        /// </summary>
        public int day;
    }

    /// <summary>
    /// Holds the VIP extras for each level. The level field is the one findByVip queries.
    /// </summary>
    public class VipConfig
    {
        /// <summary>
        /// vip等级
        /// </summary>
        public int level;

        /// <summary>
        /// 需要累计充值金额
        /// </summary>
        public int need;

        /// <summary>
        /// 可购买体力次数
        /// </summary>
        public int buyTili;

        /// <summary>
        /// 可购买金钱次数
        /// </summary>
        public int buyMoney;

        /// <summary>
        /// 征程次数
        /// </summary>
        public int expeditionCount;

        /// <summary>
        /// pvp刷新次数
        /// </summary>
        public int pvpRefreshCount;

        /// <summary>
        /// 商店刷新次数
        /// </summary>
        public int shopRefreshCount;

        /// <summary>
        /// 历练次数
        /// </summary>
        public int trailCount;

        /// <summary>
        /// 秘境次数
        /// </summary>
        public int cryptCount;

        /// <summary>
        /// 任务次数
        /// </summary>
        public int taskCount;

        /// <summary>
        /// 增加最大体力
        /// </summary>
        public int breadAdd;

        /// <summary>
        /// 减少最大体力生成时间
        /// </summary>
        public int breadTimeDec;

        /// <summary>
        /// 增加最大体力值
        /// </summary>
        public int tiliAdd;

        /// <summary>
        /// 减少体力生成时间
        /// </summary>
        public int tiliTimeDec;
    }

    /// <summary>
    /// countNo uses the BuyCountConfigDao constants, and countL and countH bound the purchase count
    /// inclusively.
    /// </summary>
    public class BuyCountConfig
    {
        /// <summary>
        /// 次数类型
        /// </summary>
        public int countNo;

        /// <summary>
        /// 次数区间
        /// </summary>
        public int countL;

        /// <summary>
        /// 次数区间
        /// </summary>
        public int countH;

        /// <summary>
        /// 物品编号
        /// </summary>
        public int itemNo;

        /// <summary>
        /// 消耗数量
        /// </summary>
        public int needNum;

        /// <summary>
        /// 增加数量
        /// </summary>
        public int buyNum;
    }

    /// <summary>
    /// A key/value text row whose key is name.
    /// </summary>
    public class StringTableConfig
    {
        /// <summary>
        ///  配置名称
        /// </summary>
        public string name;

        /// <summary>
        ///  配置值
        /// </summary>
        public string value;
    }
}
