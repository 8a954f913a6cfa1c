using com.seltavio.kernel;

namespace com.seltavio.bus.crypt
{
    /// <summary>
    /// 秘境配置
    /// </summary>
    public class CryptConfigDao : BaseConfigDao<CryptConfig>
    {
    }

    public class CryptConfig
    {
        /// <summary>
        /// 秘境类型
        /// </summary>
        public int type;

        /// <summary>
        /// 体力区间
        /// </summary>
        public int low;

        /// <summary>
        /// 体力区间
        /// </summary>
        public int height;

        /// <summary>
        /// 数量区间
        /// </summary>
        public int numL;

        /// <summary>
        /// 数量区间
        /// </summary>
        public int numH;

        /// <summary>
        /// 钻石区间
        /// </summary>
        public int diamondsL;

        /// <summary>
        /// 钻石区间
        /// </summary>
        public int diamondsH;

        /// <summary>
        /// 消耗物品编号
        /// </summary>
        public int itemNo;
    }
}
