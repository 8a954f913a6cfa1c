/*
 * Item kinds whose values reuse ItemConfigDao's hero and soul constants.
 */
namespace com.seltavio.bus.item
{
    /// <summary>
    /// 物品类型
    /// </summary>
    public enum ItemType
    {
        Hero = ItemConfigDao.HERO_ITEM_TYPE,
        HeroSoul = ItemConfigDao.HERO_SOUL_ITEM_TYPE
    }
}
