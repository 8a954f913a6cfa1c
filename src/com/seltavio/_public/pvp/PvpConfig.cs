using com.seltavio.kernel;

namespace com.seltavio._public.pvp
{
    /// <summary>
    /// pvp配置
    /// </summary>
    public class PvpConfigDao : BaseConfigDao<PvpConfig>
    {

    }

    /// <summary>
    /// Ranks from rankL to rankH share a reward and three matching ranges, A, B and C, each with a
    /// low and high end.
    /// </summary>
    public class PvpConfig
    {
        /// <summary>
        /// 排名区间
        /// </summary>
        public int rankL;

        /// <summary>
        /// 排名区间
        /// </summary>
        public int rankH;

        /// <summary>
        /// 每日奖励
        /// </summary>
        public string reward;

        /// <summary>
        /// 匹配区间A
        /// </summary>
        public int matchAL;

        /// <summary>
        /// 匹配区间A
        /// </summary>
        public int matchAH;

        /// <summary>
        /// 匹配区间B
        /// </summary>
        public int matchBL;

        /// <summary>
        /// 匹配区间B
        /// </summary>
        public int matchBH;

        /// <summary>
        /// 匹配区间C
        /// </summary>
        public int matchCL;

        /// <summary>
        /// 匹配区间C
        /// </summary>
        public int matchCH;

        /// <summary>
        /// 每日奖励时间
        /// </summary>
        public string rewardTime;
    }
}
