using com.seltavio.kernel;

namespace com.seltavio.bus.equip
{
    /// <summary>
    /// 装备配置
    /// </summary>
    public class EquipConfigDao : BaseConfigDao<EquipConfig>
    {
        /// <summary>
        /// 通过编号查询
        /// </summary>
        public EquipConfig findByNo(int equipNo)
        {
            // Looks up a row by equipNo through loadByKey.
            return this.loadByKey(equipNo);
        }
    }

    public class EquipConfig
    {
        /// <summary>
        /// 装备编号
        /// </summary>
        public int equipNo;

        /// <summary>
        /// 装备等级
        /// </summary>
        public int level;

        /// <summary>
        /// 训练提升战斗力
        /// </summary>
        public string fightInfo;
    }
}
