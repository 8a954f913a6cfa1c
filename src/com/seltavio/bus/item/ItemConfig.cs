using com.seltavio.kernel;

namespace com.seltavio.bus.item
{
    /// <summary>
    /// 物品配置
    /// </summary>
    public class ItemConfigDao : BaseConfigDao<ItemConfig>
    {
        //物品类型
        /// <summary>
        ///  英雄
        /// </summary>
        public const int HERO_ITEM_TYPE = 0;

        /// <summary>
        ///  英雄碎片
        /// </summary>
        public const int HERO_SOUL_ITEM_TYPE = 1;

        /// <summary>
        ///  装备
        /// </summary>
        public const int EQUIP_ITEM_TYPE = 2;

        /// <summary>
        ///  碎片
        /// </summary>
        public const int FRAG_ITEM_TYPE = 4;

        /// <summary>
        /// 通过编号查询
        /// </summary>
        public ItemConfig findByNo(int itemNo)
        {
            // Looks up an item by itemNo through loadByKey.
            return this.loadByKey(itemNo);
        }

        /// <summary>
        /// 通过类型和真实编号查询
        /// </summary>
        public ItemConfig findByRealNo(int type, int realNo)
        {
            // This relies on the type and realNo pair being unique. Duplicate rows give null, the
            // same as no match.
            var list = this.query(string.Format("type = {0} and realNo = {1}", type, realNo));
            if (list.Count == 1)
            {
                return list[0];
            }

            return null;
        }
    }

    /// <summary>
    /// 消耗物品配置
    /// </summary>
    public class ConsumeConfigDao : BaseConfigDao<ConsumeConfig>
    {
        /// <summary>
        /// 通过编号查询
        /// </summary>
        public ConsumeConfig findByNo(int consumeNo)
        {
            // Looks up a row by consumeNo through loadByKey.
            return this.loadByKey(consumeNo);
        }
    }

    /// <summary>
    /// 合成碎片配置
    /// </summary>
    public class FragMentConfigDao : BaseConfigDao<FragMentConfig>
    {
        /// <summary>
        /// 通过编号查询
        /// </summary>
        public FragMentConfig findByNo(int fragMentNo)
        {
            // Looks up a row by fragMentNo through loadByKey.
            return this.loadByKey(fragMentNo);
        }
    }

    /// <summary>
    /// The type field takes the *_ITEM_TYPE constants declared on ItemConfigDao.
    /// </summary>
    public class ItemConfig
    {
        /// <summary>
        /// 物品编号
        /// </summary>
        public int itemNo;

        /// <summary>
        /// 物品名称
        /// </summary>
        public string itemName;

        /// <summary>
        /// 最大堆叠数量
        /// </summary>
        public int maxNum;

        /// <summary>
        /// 描述
        /// </summary>
        public string description;

        /// <summary>
        /// 物品类型
        /// </summary>
        public int type;

        /// <summary>
        /// 子编号
        /// </summary>
        public int realNo;

        /// <summary>
        /// 产出
        /// </summary>
        public string product;

        /// <summary>
        /// 图标地址
        /// </summary>
        public string img;

        /// <summary>
        /// 价格
        /// </summary>
        public int price;
    }

    /// <summary>
    /// arg is kept as text, and its meaning depends on the value of eff.
    /// </summary>
    public class ConsumeConfig
    {
        /// <summary>
        /// 消耗编号
        /// </summary>
        public int id;

        /// <summary>
        /// 效果类型
        /// </summary>
        public int eff;

        /// <summary>
        /// 效果数值
        /// </summary>
        public string arg;
    }

    /// <summary>
    /// frageNo is spelled as it appears, so queries must use that spelling, apart from case.
    /// </summary>
    public class FragMentConfig
    {
        /// <summary>
        /// 碎片编号
        /// </summary>
        public int frageNo;

        /// <summary>
        /// 需求数量
        /// </summary>
        public int needNum;

        /// <summary>
        /// 额外材料
        /// </summary>
        public string needExtra;

        /// <summary>
        /// 需要的金钱
        /// </summary>
        public int needMoney;
    }
}
