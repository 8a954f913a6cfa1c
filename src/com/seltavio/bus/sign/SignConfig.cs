using System;
using com.seltavio.kernel;

namespace com.seltavio.bus.sign
{
    /// <summary>
    /// 签到配置
    /// </summary>
    public class SignConfigDao : BaseConfigDao<SignConfig>
    {
    }

    public class SignConfig
    {
        /// <summary>
        /// 月份
        /// </summary>
        public int month;

        /// <summary>
        /// 天数
        /// </summary>
        public int day;

        /// <summary>
        /// 物品编号
        /// </summary>
        public int itemNo;

        /// <summary>
        /// 物品数量
        /// </summary>
        public int num;

        /// <summary>
        /// vip领取
        /// </summary>
        public int vip;

        /// <summary>
        /// vip倍数
        /// </summary>
        public Single numPer;
    }
}
