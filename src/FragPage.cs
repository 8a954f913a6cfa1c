/*
 * Shows the player's fragment items in a list, a detail panel for the picked fragment, and a sell
 * dialog with a quantity stepper. setBagPage rebuilds the list and wires each entry to
 * setItemDetail, which in turn binds the compose and sell buttons to that fragment. setSellView
 * resets the sell quantity that sellAdd, sellDec and sellMax then adjust. Confirming sends a sell
 * request, and sellCallBack applies the returned item and money changes locally before rebuilding
 * the list and the detail panel. curType and the two curSell fields are the state shared between
 * these steps.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using com.seltavio.kernel;
using com.seltavio.bus.hero;
using com.seltavio.bus.item;

/// <summary>
/// Page object wrapped around an existing page GameObject; child widgets are looked up once in the
/// constructor and reused by every refresh.
/// </summary>
public class FragPage : BasePage
{
    public GameObject detailPanel;
    public Image itemIcon;
    public Text itemNameText;
    public Text hadText;
    public Text desText;
    public Text sellMoneyText;
    public Button sellBtn;
    public Button detailBtn;
    public GameObject itemListPanel;
    public GameObject itemContent;
    public Button typeAllBtn;
    public Button typeEquipBtn;
    public Button typeSoulBtn;
    public Button typeConsumeBtn;

    public GameObject sellView;
    public Image sellItemIcon;
    public Text sellItemNameText;
    public Text sellHadText;
    public Text sellOneMoneyText;
    public Button addBtn;
    public Button subBtn;
    public Button maxBtn;
    public Text toSellNumText;
    public Text getMoneyNumText;
    public Button confirSellBtn;

    /// <summary>
    /// List filter: -1 shows fragments for every real-item type, otherwise only fragments whose
    /// real item has this type. It is remembered so the refresh after a sale reuses the last
    /// filter.
    /// </summary>
    public int curType = -1;
    /// <summary>
    /// Item number and quantity being prepared in the sell dialog; set by setSellView, changed by
    /// the stepper buttons and read by sendSell.
    /// </summary>
    public int curSellItemNo;
    public int curSellItemNum;

    public ItemConfigDao itemConfigDao = UIManager.findConfigDao<ItemConfigDao>();
    public HeroConfigDao heroConfigDao = UIManager.findConfigDao<HeroConfigDao>();
    public HeroExpConfigDao heroExpConfigDao = UIManager.findConfigDao<HeroExpConfigDao>();
    public FragMentConfigDao fragMentConfigDao = UIManager.findConfigDao<FragMentConfigDao>();

    /// <summary>
    /// Every widget is resolved by its path under the page, so these paths must match the page's
    /// hierarchy. Only the all and equip filter buttons get listeners here.
    /// </summary>
    public FragPage(GameObject page, UIManager uiManager)
    {
        this.page = page;
        this.uiManager = uiManager;
        detailPanel = findChild("DetailPanel");
        itemIcon = findChild("DetailPanel", "ItemIcon").GetComponent<Image>();
        itemNameText = findChild("DetailPanel", "ItemName").GetComponent<Text>();
        hadText = findChild("DetailPanel", "HavingText").GetComponent<Text>();
        desText = findChild("DetailPanel", "Description", "Text").GetComponent<Text>();
        sellMoneyText = findChild("DetailPanel", "Sell", "sellMoney").GetComponent<Text>();
        sellBtn = findChild("DetailPanel", "Btn2").GetComponent<Button>();
        detailBtn = findChild("DetailPanel", "Btn1").GetComponent<Button>();
        itemListPanel = findChild("ItemListPanel");
        itemContent = findChild("ItemListPanel", "ItemList", "ItemContent");
        typeAllBtn = findChild("ItemListPanel", "TypeSel", "all").GetComponent<Button>();
        typeEquipBtn = findChild("ItemListPanel", "TypeSel", "equip").GetComponent<Button>();

        sellView = findChild("SellView");
        sellItemIcon = findChild("SellView", "SellPanel", "ItemIcon").GetComponent<Image>();
        sellItemNameText = findChild("SellView", "SellPanel", "ItemName").GetComponent<Text>();
        sellHadText = findChild("SellView", "SellPanel", "HavingText").GetComponent<Text>();
        sellOneMoneyText = findChild("SellView", "SellPanel", "Sell", "money").GetComponent<Text>();
        addBtn = findChild("SellView", "SellPanel", "AddBtn").GetComponent<Button>();
        subBtn = findChild("SellView", "SellPanel", "SubBtn").GetComponent<Button>();
        maxBtn = findChild("SellView", "SellPanel", "MaxBtn").GetComponent<Button>();
        toSellNumText = findChild("SellView", "SellPanel", "ComposeNumText").GetComponent<Text>();
        getMoneyNumText = findChild("SellView", "SellPanel", "GetMoney", "money").GetComponent<Text>();
        confirSellBtn = findChild("SellView", "SellPanel", "Btn1").GetComponent<Button>();

        typeAllBtn.onClick.AddListener(delegate()
        {
            setBagPage(-1);
        });
        typeEquipBtn.onClick.AddListener(delegate()
        {
            setBagPage(ConstManager.EQUIP_ITEM_TYPE);
        });
    }

    /// <summary>
    /// Rebuilds the fragment list for the given filter. A fragment is listed only if its item type
    /// is the fragment type, the player holds at least one, and its real item (found through
    /// realNo) matches curType unless curType is -1.
    /// </summary>
    public void setBagPage(int type)
    {
        curType = type;
        // GameObject.Destroy takes effect at the end of the frame, so the child count stays steady
        // during this loop and indexing by i reaches each old entry.
        for (int i = 0; i < itemContent.transform.childCount; i++)
        {
            GameObject child = itemContent.transform.GetChild(i).gameObject;
            GameObject.Destroy(child);
        }

        foreach (int itemNo in PlayManager.instance.itemTabel.Keys)
        {
            ItemConfig itemConfig = itemConfigDao.findByNo(itemNo);
            if (itemConfig.type != ConstManager.FRAG_ITEM_TYPE)
            {
                continue;
            }

            if (PlayManager.instance.getItemCount(itemNo) <= 0)
            {
                continue;
            }

            // The filter checks the type of the item this fragment builds, not the fragment's own
            // type, so the equip button lists fragments of equipment.
            ItemConfig real = itemConfigDao.findByNo(itemConfig.realNo);
            if (curType != -1 && curType != real.type)
            {
                continue;
            }


            GameObject obj = uiManager.InstancePrefab("ItemPref", itemContent.transform);
            Button button = obj.GetComponent<Button>();
            Text itemLabel = obj.transform.FindChild("Text").GetComponent<Text>();
            button.image.sprite = Utils.fromPath(itemConfig.img);

            // The fragment config is keyed by the real item's number, and needNum is how many
            // fragments composing takes. With 4 held and needNum 10 the label reads 4/10.
            FragMentConfig config = fragMentConfigDao.findByNo(real.itemNo);
            itemLabel.text = PlayManager.instance.getItemCount(itemNo) + "/" + config.needNum;
            button.onClick.RemoveAllListeners();
            // itemConfig is declared inside the loop body, so each button's delegate keeps its own
            // fragment rather than the last one visited.
            button.onClick.AddListener(delegate()
            {
                setItemDetail(itemConfig.itemNo);
                detailPanel.SetActive(true);
            });

        }
    }

    /// <summary>
    /// Fills the detail panel for one fragment and rebinds its two buttons to this item. When the
    /// player holds none the panel is hidden but its fields are still filled; sellCallBack calls
    /// this after a sale, so selling the last fragment hides the panel.
    /// </summary>
    public void setItemDetail(int itemNo)
    {
        if (PlayManager.instance.getItemCount(itemNo) <= 0)
        {
            detailPanel.SetActive(false);
        }

        ItemConfig itemConfig = itemConfigDao.findByNo(itemNo);
        itemIcon.sprite = Utils.fromPath(itemConfig.img);
        itemNameText.text = itemConfig.itemName;
        // had_item_text is a localized format string whose first placeholder receives the held
        // count.
        hadText.text = string.Format(PlayManager.instance.getStringValue("had_item_text"), PlayManager.instance.getItemCount(itemNo));


        desText.text = textLine(itemConfig.description);
        sellMoneyText.text = itemConfig.price.ToString();

        // Removing listeners before adding keeps repeated calls from stacking handlers bound to
        // earlier items.
        detailBtn.onClick.RemoveAllListeners();

        Text text = detailBtn.transform.FindChild("Text").GetComponent<Text>();
        text.text = PlayManager.instance.getStringValue("hecheng");
        // The left button is relabeled with the localized hecheng text and leads to showUse, which
        // checks the fragment count before opening composition.
        detailBtn.onClick.AddListener(delegate()
        {
            showUse(itemNo);
        });

        sellBtn.onClick.RemoveAllListeners();
        sellBtn.onClick.AddListener(delegate()
        {
            setSellView(itemNo);
            sellView.SetActive(true);
        });
    }

    /// <summary>
    /// Resets the sell dialog to a quantity of 1 for itemNo, so the starting total equals one
    /// unit's price, and binds the stepper and confirm buttons to the shared sell state.
    /// </summary>
    public void setSellView(int itemNo)
    {
        curSellItemNo = itemNo;
        curSellItemNum = 1;
        ItemConfig itemConfig = itemConfigDao.findByNo(itemNo);
        sellItemIcon.sprite = Utils.fromPath(itemConfig.img);
        sellItemNameText.text = itemConfig.itemName;
        sellHadText.text = string.Format(PlayManager.instance.getStringValue("had_item_text"), PlayManager.instance.getItemCount(itemNo));
        sellOneMoneyText.text = itemConfig.price.ToString();

        getMoneyNumText.text = itemConfig.price.ToString();
        toSellNumText.text = "1 / " + PlayManager.instance.getItemCount(itemNo);

        addBtn.onClick.RemoveAllListeners();
        addBtn.onClick.AddListener(delegate()
        {
            sellAdd();
        });

        subBtn.onClick.RemoveAllListeners();
        subBtn.onClick.AddListener(delegate()
         {
             sellDec();
         });

        maxBtn.onClick.RemoveAllListeners();
        maxBtn.onClick.AddListener(delegate()
        {
            sellMax();
        });

        confirSellBtn.onClick.RemoveAllListeners();
        confirSellBtn.onClick.AddListener(delegate()
        {
            sellClick();
        });

    }

    public void sellClick()
    {
        sendSell();
    }
    
    /// <summary>
    /// Closes the dialog and sends one SELL_ITEM_CMD message. The payload starts with the command,
    /// a tick timestamp, the user id and three zero fields, then carries the item number and
    /// quantity at positions 6 and 7; the reply goes to sellCallBack.
    /// </summary>
    public void sendSell()
    {
        sellView.SetActive(false);
        List<Message> msgs = new List<Message>();
        Message msg = new Message();
        msg.data = new object[] { MsgCmd.SELL_ITEM_CMD, DateTime.Now.Ticks, PlayManager.instance.userId, 0, 0L, 0,  curSellItemNo, curSellItemNum}; 

        msgs.Add(msg);
        NetManager.sendMsg(msgs, sellCallBack);
    }

    /// <summary>
    /// Closes the connection mask first, then either shows the server's error code or applies the
    /// sale. The reply carries item number, sold count and money earned at data positions 6, 7 and
    /// 8, and these returned values are what get deducted and added.
    /// </summary>
    public void sellCallBack(List<Message> msgs)
    {
        ConnectMask mask = uiManager.findPages<ConnectMask>();
        mask.close();
        Message msg = msgs[0];
        if (msg.errorCode != 0)
        {
            showErrMsg(msg.errorCode);
        }
        else
        {
            int itemNo = (int)msg.data[6];
            int itemNum = (int)msg.data[7];
            int getMoney = (int)msg.data[8];
            PlayManager.instance.costItem(itemNo, itemNum);
            PlayManager.instance.addItem(ConstManager.MONEY_NO, getMoney, this);
            // The top menu is refreshed so the new money total shows at once.
            TopMenu menu = this.uiManager.findPages<TopMenu>();
            menu.setTili();
            menu.setMoneyAndDimonds();

            // The list is rebuilt with the remembered filter, which drops the fragment if none
            // remain, and then the detail panel is refreshed for the same item.
            setBagPage(curType);
            setItemDetail(itemNo);
        }
    }

    /// <summary>
    /// Raises the quantity by one only while it is below the held count, then recomputes the total
    /// as price times quantity: price 20 at quantity 3 with 7 held shows 60 and 3 / 7.
    /// </summary>
    public void sellAdd()
    {
        int itemCount = PlayManager.instance.getItemCount(curSellItemNo);
        if (curSellItemNum < itemCount)
        {
            curSellItemNum++;
            ItemConfig itemConfig = itemConfigDao.findByNo(curSellItemNo);
            getMoneyNumText.text = (itemConfig.price * curSellItemNum).ToString();
            toSellNumText.text = curSellItemNum + " / " + itemCount;
        }
    }

    /// <summary>
    /// Lowers the quantity but never below 1; at 1 a click changes nothing.
    /// </summary>
    public void sellDec()
    {
        int itemCount = PlayManager.instance.getItemCount(curSellItemNo);
        if (curSellItemNum > 1)
        {
            curSellItemNum--;
            ItemConfig itemConfig = itemConfigDao.findByNo(curSellItemNo);
            getMoneyNumText.text = (itemConfig.price * curSellItemNum).ToString();
            toSellNumText.text = curSellItemNum + " / " + itemCount;
        }
    }

    /// <summary>
    /// Jumps the quantity to the full held count, so with 7 held at price 20 the total reads 140
    /// and the label 7 / 7.
    /// </summary>
    public void sellMax()
    {
        int itemCount = PlayManager.instance.getItemCount(curSellItemNo);
        curSellItemNum = itemCount;
        ItemConfig itemConfig = itemConfigDao.findByNo(curSellItemNo);
        getMoneyNumText.text = (itemConfig.price * curSellItemNum).ToString();
        toSellNumText.text = curSellItemNum + " / " + itemCount;
    }

    /// <summary>
    /// Goes from the fragment to its real item and that item's fragment config, then compares held
    /// fragments with needNum. With 4 held and needNum 10 an error panel names the fragment;
    /// otherwise ComposePage is set to the real item and shown.
    /// </summary>
    public void showUse(int itemNo)
    {
        ItemConfig fragConfig = itemConfigDao.findByNo(itemNo);
        ItemConfig real = itemConfigDao.findByNo(fragConfig.realNo);
        FragMentConfig config = fragMentConfigDao.findByNo(real.itemNo);

        if (PlayManager.instance.getItemCount(fragConfig.itemNo) < config.needNum)
        {
            ErrorMsgPanel panel = uiManager.findPages<ErrorMsgPanel>();
            panel.show(PlayManager.instance.getStringValue("err"),
                    string.Format(PlayManager.instance.getStringValue("item_not_enough"), fragConfig.itemName),
                    PlayManager.instance.getStringValue("ok"));
            return;
        }
        else
        {
            ComposePage panel = uiManager.findPages<ComposePage>();
            panel.setPage(real.itemNo);
            panel.show();
        }
    }

    public override void show()
    {
        // The last sibling is drawn after the others under the same parent, so the page appears on
        // top.
        page.transform.SetAsLastSibling();
        page.SetActive(true);
    }
}
