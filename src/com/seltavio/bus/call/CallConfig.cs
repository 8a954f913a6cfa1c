using System.Collections.Generic;
using com.seltavio.kernel;

namespace com.seltavio.bus.call
{
    /// <summary>
    /// 抽卡配置
    /// </summary>
    public class CallConfigDao : BaseConfigDao<CallConfig>
    {
        /// <summary>
        /// 根据类型返回抽卡配置
        /// </summary>
        /// <returns> 抽卡配置 </returns>
        public CallConfig findByType(int type)
        {
            // The key is the type field, which is passed to loadByKey.
            return this.loadByKey(type);
        }
    }

    /// <summary>
    /// 抽卡随机掉落配置
    /// </summary>
    public class CallRandomConfigDao : BaseConfigDao<CallRandomConfig>
    {
        /// <summary>
        /// 按随机号查询
        /// </summary>
        /// <param name="randomNo">随机号</param>
        /// <returns> 列表 </returns>
        public List<CallRandomConfig> findByNo(int randomNo)
        {
            // Each randomNo can have many drop rows, so every match is returned.
            List<CallRandomConfig> list = this.query(string.Format("randomNo = {0}", randomNo));
            return list;
        }
    }
    /// <summary>
    /// Holds extra call counts for each VIP level and call type.
    /// </summary>
    public class CallVipConfigDao : BaseConfigDao<CallVipConfig>
    {
        /// <summary>
        /// 根据类型返回高级抽卡增加次数
        /// </summary>
        /// <returns> 抽卡vip配置 </returns>
        public CallVipConfig findByVipAndType(int vip, int type)
        {
            // A row is returned only when the (vip, type) pair is unique. No match and duplicate
            // matches both give null.
            List<CallVipConfig> list = this.query(string.Format("vip = {0} and type = {1}", vip, type));
            if (list.Count == 1)
            {
                return list[0];
            }
            return null;
        }
    }

    /// <summary>
    /// Table row for one call type. Field names must match the query text, which compares them
    /// case-insensitively.
    /// </summary>
    public class CallConfig
    {
        /// <summary>
        /// 类型
        /// </summary>
        public int type;

        /// <summary>
        /// 钥匙物品编号
        /// </summary>
        public int itemNo;

        /// <summary>
        /// 开启抽卡消耗钥匙的数量
        /// </summary>
        public int num;

        /// <summary>
        /// 抽卡次数
        /// </summary>
        public int count;

        /// <summary>
        /// 免费随机编号
        /// </summary>
        public string freeRandomNo;

        /// <summary>
        /// 钥匙随机编号
        /// </summary>
        public string randomNo;

        /// <summary>
        /// 免费次数
        /// </summary>
        public int freeNum;

        /// <summary>
        ///  重置类型
        /// </summary>
        public int resetType;

        /// <summary>
        ///  重置时间
        /// </summary>
        public long resetTime;

        /// <summary>
        ///  抽卡冷却时间
        /// </summary>
        public long coldTime;

        /// <summary>
        ///  购买物品编号
        /// </summary>
        public int buyItemNo;

        /// <summary>
        ///  购买物品数量
        /// </summary>
        public int buyItemNum;
    }

    /// <summary>
    /// The oods field appears as it is named in the row data. Queries must spell it the same way,
    /// apart from case.
    /// </summary>
    public class CallRandomConfig
    {
        /// <summary>
        /// 随机号
        /// </summary>
        public int randomNo;

        /// <summary>
        /// 物品编号
        /// </summary>
        public int itemNo;

        /// <summary>
        /// 物品数量
        /// </summary>
        public int num;

        /// <summary>
        /// 概率
        /// </summary>
        public int oods;
    }
    public class CallVipConfig
    {
        /// <summary>
        /// vip等级
        /// </summary>
        public int vip;
        /// <summary>
        /// 类型
        /// </summary>
        public int type;
        /// <summary>
        /// 增加的抽卡次数
        /// </summary>
        public int addCount;
    }
}
