/*
 * Page that shows an item's name and icon from the item config. setDropPage fills it for one item
 * number, and show brings it in front of its siblings.
 */
using UnityEngine;
using com.seltavio.bus.item;
using UnityEngine.UI;
using com.seltavio.bus.hero;
using com.seltavio.kernel;
using com.seltavio.json;


//show where an item comes from
public class DropPage : BasePage
{
    public Text itemName;
    public Image itemIcon;
    public Text numText;
    public GameObject getContent;

    public ItemConfigDao itemConfigDao = UIManager.findConfigDao<ItemConfigDao>();

    public DropPage(GameObject page, UIManager uiManager)
        : base()
    {
        this.page = page;
        this.uiManager = uiManager;
        // The children are named HeroName and HeroIcon, but they receive the item's name and icon.
        this.itemName = findChild("Panel", "HeroName").GetComponent<Text>();
        this.itemIcon = findChild("Panel", "HeroIcon").GetComponent<Image>();
        this.numText = findChild("Panel", "numText").GetComponent<Text>();
        this.getContent = findChild("Panel", "GetPanel", "GetContent");
    }

    /// <summary>
    /// The name and icon come from the config entry for itemNo. The per-type checks that follow
    /// change nothing on the page.
    /// </summary>
    public void setDropPage(int itemNo)
    {
        ItemConfig itemConfig = itemConfigDao.findByNo(itemNo);

        itemName.text = itemConfig.itemName;

        itemIcon.sprite = Utils.fromPath(itemConfig.img);

        if (itemConfig.type == ConstManager.EQUIP_ITEM_TYPE)
        {
            
        }

        if (itemConfig.type == ConstManager.FRAG_ITEM_TYPE)
        {
            
        }

        if (itemConfig.type == ConstManager.HERO_SOUL_ITEM_TYPE)
        {
           
        }

    }


    public override void show()
    {
        page.transform.SetAsLastSibling();
        page.SetActive(true);
    }
	
}
