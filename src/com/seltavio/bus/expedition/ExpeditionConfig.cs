using com.seltavio.kernel;

namespace com.seltavio.bus.expedition
{
    /// <summary>
    /// 征程配置
    /// </summary>
    public class ExpeditionConfigDao : BaseConfigDao<ExpeditionConfig>
    {

    }

    /// <summary>
    /// 征程掉落配置
    /// </summary>
    public class ExpeditionBoxConfigDao : BaseConfigDao<ExpeditionBoxConfig>
    {

    }

    /// <summary>
    /// 征程敌人配置
    /// </summary>
    public class ExpeditionEnemyConfigDao : BaseConfigDao<ExpeditionEnemyConfig>
    {

    }

    /// <summary>
    /// valL and valH hold the low and high ends of a range. The same pairing is used in the other
    /// row types below.
    /// </summary>
    public class ExpeditionConfig
    {
        /// <summary>
        /// 征程编号
        /// </summary>
        public int expeditionNo;

        /// <summary>
        /// 生命变化
        /// </summary>
        public int valL;

        /// <summary>
        /// 生命变化
        /// </summary>
        public int valH;
    }

    /// <summary>
    /// A row is identified by expeditionNo together with indx. This DAO has no lookup method.
    /// </summary>
    public class ExpeditionBoxConfig
    {
        /// <summary>
        /// 征程编号
        /// </summary>
        public int expeditionNo;

        /// <summary>
        /// 序号
        /// </summary>
        public int indx;

        /// <summary>
        /// 掉落编号
        /// </summary>
        public int dropNo;
    }

    /// <summary>
    /// fightL and fightH give the combat-power range for the enemy at position indx in an
    /// expedition.
    /// </summary>
    public class ExpeditionEnemyConfig
    {
        /// <summary>
        /// 征程编号
        /// </summary>
        public int expeditionNo;

        /// <summary>
        /// 序号
        /// </summary>
        public int indx;

        /// <summary>
        /// 战斗力区间
        /// </summary>
        public int fightL;

        /// <summary>
        /// 战斗力区间
        /// </summary>
        public int fightH;
    }
}
