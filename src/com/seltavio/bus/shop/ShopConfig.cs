using com.seltavio.kernel;

namespace com.seltavio.bus.shop
{
    /// <summary>
    /// 商店配置
    /// </summary>
    public class ShopConfigDao : BaseConfigDao<ShopConfig>
    {
    }

    /// <summary>
    /// 商店刷新配置
    /// </summary>
    public class ShopRefreshConfigDao : BaseConfigDao<ShopRefreshConfig>
    {
    }

    /// <summary>
    /// 商店随机物品配置
    /// </summary>
    public class ShopRandomConfigDao : BaseConfigDao<ShopRandomConfig>
    {
    }

    /// <summary>
    /// refreshNo links a shop type to rows in ShopRandomConfig.
    /// </summary>
    public class ShopConfig
    {
        /// <summary>
        /// 商店类型
        /// </summary>
        public int type;

        /// <summary>
        /// 刷新编号
        /// </summary>
        public int refreshNo;

        /// <summary>
        /// 时间信息
        /// </summary>
        public string timeInfo;

        /// <summary>
        /// 免费刷新次数
        /// </summary>
        public int refreshCount;
    }

    /// <summary>
    /// countNo is the refresh count that selects a refreshNo for a shop type.
    /// </summary>
    public class ShopRefreshConfig
    {
        /// <summary>
        /// 商店类型
        /// </summary>
        public int type;

        /// <summary>
        /// 刷新次数
        /// </summary>
        public int countNo;

        /// <summary>
        /// 刷新编号
        /// </summary>
        public int refreshNo;
    }

    /// <summary>
    /// Random rows for one refreshNo, ordered by num for display.
    /// </summary>
    public class ShopRandomConfig
    {
        /// <summary>
        /// 随机编号
        /// </summary>
        public int refreshNo;

        /// <summary>
        /// 显示序号
        /// </summary>
        public int num;

        /// <summary>
        /// 随机信息
        /// </summary>
        public string info;
    }
}
