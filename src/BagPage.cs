/*
 * Runs the inventory page: a filterable grid of owned items, a detail panel, a sell dialog with a
 * quantity picker, and a picker for choosing which hero receives a consumable. Button clicks lead
 * from the list to setItemDetail, and from there to the sell dialog, the drop page or the use
 * flow. Sell and use requests go to the server through NetManager. Their callbacks update
 * PlayManager's local counts and then rebuild the list, the detail panel and the hero list. The
 * fields curType, curSellItemNo, curSellItemNum and curUseItem carry the state that these steps
 * share.
 */
using System;
using System.Collections.Generic;
using com.seltavio.bus.hero;
using com.seltavio.bus.item;
using com.seltavio.json;
using com.seltavio.kernel;
using UnityEngine;
using UnityEngine.UI;


public class BagPage : BasePage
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
    /// <summary>
    /// Active list filter, where -1 shows every listable type. It is kept so that the refreshes
    /// after a sell or use reply apply the same filter again.
    /// </summary>
    public int curType = -1;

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
    /// Item and quantity of the open sell dialog. setSellView sets them, the add, subtract and max
    /// buttons change the quantity, and sendSell reads both.
    /// </summary>
    public int curSellItemNo;
    public int curSellItemNum;



    public GameObject useForHeroView;
    public GameObject heroContent;
    /// <summary>
    /// Consumable most recently given to setForHero. The sell and use callbacks pass it back to
    /// setForHero to redraw the hero list.
    /// </summary>
    public int curUseItem;


    /// <summary>
    /// These lookups are taken from UIManager when the page object is created, before the
    /// constructor body runs.
    /// </summary>
    public ItemConfigDao itemConfigDao = UIManager.findConfigDao<ItemConfigDao>();
    public ConsumeConfigDao consumeConfigDao = UIManager.findConfigDao<ConsumeConfigDao>();
    public HeroConfigDao heroConfigDao = UIManager.findConfigDao<HeroConfigDao>();
    public HeroExpConfigDao heroExpConfigDao = UIManager.findConfigDao<HeroExpConfigDao>();



    /// <summary>
    /// Finds every widget by its path under the page root and wires the four type-filter buttons.
    /// The other buttons are wired later, each time an item is chosen, because their handlers
    /// depend on that item.
    /// </summary>
    public BagPage(GameObject page, UIManager uiManager)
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
        typeSoulBtn = findChild("ItemListPanel", "TypeSel", "soul").GetComponent<Button>();
        typeConsumeBtn = findChild("ItemListPanel", "TypeSel", "consume").GetComponent<Button>();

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

        useForHeroView = findChild("UseForHeroView");
        heroContent = findChild("UseForHeroView", "UseForHeroList", "HeroList", "HeroContent");

        // The "all" button passes -1, the same value setBagPage treats as no filter.
        typeAllBtn.onClick.AddListener(() =>
        {
            setBagPage(-1);
        });
        typeEquipBtn.onClick.AddListener(() =>
        {
            setBagPage(ConstManager.EQUIP_ITEM_TYPE);
        });
        typeSoulBtn.onClick.AddListener(() =>
        {
            setBagPage(ConstManager.HERO_SOUL_ITEM_TYPE);
        });
        typeConsumeBtn.onClick.AddListener(() =>
        {
            setBagPage(ConstManager.CONSUME_ITEM_TYPE);
        });


    }

    /// <summary>
    /// Records the filter, clears the grid and adds one button per item that passes the checks
    /// below, labelled with its owned count.
    /// </summary>
    public void setBagPage(int type)
    {
        curType = type;
        // Unity delays Destroy until the end of the frame, so childCount stays fixed during this
        // loop and every old child is reached.
        for (int i = 0; i < itemContent.transform.childCount; i++)
        {
            GameObject o = itemContent.transform.GetChild(i).gameObject;
            GameObject.Destroy(o);
        }
        foreach (int itemNo in PlayManager.instance.itemTabel.Keys)
        {

            ItemConfig item = itemConfigDao.findByNo(itemNo);

            // Money and fragments never appear in the grid, whatever filter is set.
            if (item.type == ConstManager.MONEY_ITEM_TYPE || item.type == ConstManager.FRAG_ITEM_TYPE)
            {
                continue;
            }
            // Entries with a count of zero or less stay in the table but are not shown.
            if (PlayManager.instance.getItemCount(itemNo) <= 0) continue;
            if (curType != -1 && curType != item.type) continue;

            GameObject itemPanel = uiManager.InstancePrefab("ItemPref", itemContent.transform);
            Button itemBtn = itemPanel.GetComponent<Button>();
            Text itemLabel = itemPanel.transform.FindChild("Text").GetComponent<Text>();

            itemBtn.image.sprite = Utils.fromPath(item.img);
            itemLabel.text = PlayManager.instance.getItemCount(itemNo) + "";

            itemBtn.onClick.RemoveAllListeners();
            // item is declared inside the loop body, so each button's handler captures its own
            // item rather than the last one in the loop.
            itemBtn.onClick.AddListener(() =>
            {
                setItemDetail(item.itemNo);
                detailPanel.SetActive(true);
            });
        }


    }
    /// <summary>
    /// Fills the detail panel for one item and rebinds its two buttons. The callbacks call it again
    /// after a change so that the shown count stays current.
    /// </summary>
    public void setItemDetail(int itemNo)
    {
        // When the count has dropped to zero the panel is hidden, but the fields below are still
        // filled from the config.
        if (PlayManager.instance.getItemCount(itemNo) <= 0)
        {
            detailPanel.SetActive(false);
        }
        ItemConfig item = itemConfigDao.findByNo(itemNo);

        itemIcon.sprite = Utils.fromPath(item.img);
        itemNameText.text = item.itemName;
        hadText.text = string.Format(PlayManager.instance.getStringValue("had_item_text"), PlayManager.instance.getItemCount(itemNo));
        desText.text = textLine(item.description);
        sellMoneyText.text = item.price + "";

        // Old handlers are removed first; otherwise each call would add another one and a single
        // click would fire several actions.
        detailBtn.onClick.RemoveAllListeners();

        Text label = detailBtn.transform.FindChild("Text").GetComponent<Text>();
        // Consumables get a "use" button that starts showUse. Every other type gets a "detail"
        // button that opens the drop page for the item.
        if (item.type == ConstManager.CONSUME_ITEM_TYPE)
        {
            label.text = PlayManager.instance.getStringValue("use");
            detailBtn.onClick.AddListener(() =>
            {
                showUse(itemNo);
            });
        }
        else
        {
            label.text = PlayManager.instance.getStringValue("detail");
            detailBtn.onClick.AddListener(() =>
            {
                showDrop(itemNo);
            });
        }

        sellBtn.onClick.RemoveAllListeners();
        sellBtn.onClick.AddListener(() =>
        {
            setSellView(itemNo);
            sellView.SetActive(true);

        });

    }
    /// <summary>
    /// Opens the sell dialog at a quantity of one, so the total price starts equal to the unit
    /// price. It also rebinds the quantity and confirm buttons to act on curSellItemNo.
    /// </summary>
    public void setSellView(int itemNo)
    {
        curSellItemNo = itemNo;
        curSellItemNum = 1;
        ItemConfig item = itemConfigDao.findByNo(itemNo);

        sellItemIcon.sprite = Utils.fromPath(item.img);
        sellItemNameText.text = item.itemName;
        sellHadText.text = string.Format(PlayManager.instance.getStringValue("had_item_text"), PlayManager.instance.getItemCount(itemNo));
        sellOneMoneyText.text = item.price + "";
        getMoneyNumText.text = item.price + "";
        // Shown as "chosen / owned", for example "1 / 7".
        toSellNumText.text = "1 / " + PlayManager.instance.getItemCount(itemNo);


        addBtn.onClick.RemoveAllListeners();
        addBtn.onClick.AddListener(() =>
        {
            sellAdd();
        });
        subBtn.onClick.RemoveAllListeners();
        subBtn.onClick.AddListener(() =>
        {
            sellDec();
        });
        maxBtn.onClick.RemoveAllListeners();
        maxBtn.onClick.AddListener(() =>
        {
            sellMax();
        });
        confirSellBtn.onClick.RemoveAllListeners();
        confirSellBtn.onClick.AddListener(() =>
        {
            sellClick();
        });
    }
    public void sellClick()
    {
        sendSell();

    }
    /// <summary>
    /// Hides the dialog and sends a single sell message. In the data array, slot 0 is the command,
    /// slot 1 the current ticks, slot 2 the user id, slots 3 to 5 hold zeros, and slots 6 and 7
    /// hold the item and the quantity.
    /// </summary>
    public void sendSell()
    {
        sellView.SetActive(false);
        List<Message> l = new List<Message>();
        Message msg = new Message();
        msg.data = new object[] { MsgCmd.SELL_ITEM_CMD, DateTime.Now.Ticks, PlayManager.instance.userId, 0, 0L, 0, curSellItemNo, curSellItemNum };
        l.Add(msg);
        NetManager.sendMsg(l, new MsgCallBack(sellCallBack));
    }
    /// <summary>
    /// Handles the sell reply. It reads the item, quantity and money from slots 6, 7 and 8, applies
    /// them to the local inventory and refreshes every view that shows counts or money.
    /// </summary>
    public void sellCallBack(List<Message> msgs)
    {
        // The mask is closed before the error check, so it is also closed when the reply fails.
        ConnectMask cm = uiManager.findPages<ConnectMask>();
        cm.close();
        Message msg = msgs[0];
        if (msg.errorCode != 0)
        {
            showErrMsg(msg.errorCode);
            return;
        }
        // The local inventory is changed from the values the server sends back, not from
        // curSellItemNo and curSellItemNum.
        int costItemno = (int)msg.data[6];
        int costItemnum = (int)msg.data[7];
        int getMoney = (int)msg.data[8];
        PlayManager.instance.costItem(costItemno, costItemnum);
        PlayManager.instance.addItem(ConstManager.MONEY_NO, getMoney, this);

        TopMenu topMenu = uiManager.findPages<TopMenu>();
        topMenu.setTili();
        topMenu.setMoneyAndDimonds();




        setBagPage(curType);
        setItemDetail(costItemno);
        setForHero(curUseItem);
    }
    /// <summary>
    /// Raises the quantity by one until it reaches the owned count. Example: price 20, quantity 2
    /// of 5 becomes 3, so the total shows 60 and the counter shows "3 / 5".
    /// </summary>
    public void sellAdd()
    {
        int count = PlayManager.instance.getItemCount(curSellItemNo);
        if (curSellItemNum < count)
        {
            curSellItemNum += 1;
            ItemConfig item = itemConfigDao.findByNo(curSellItemNo);
            getMoneyNumText.text = (item.price * curSellItemNum) + "";
            toSellNumText.text = curSellItemNum + " / " + count;
        }

    }
    /// <summary>
    /// Lowers the quantity by one, but never below one.
    /// </summary>
    public void sellDec()
    {
        int count = PlayManager.instance.getItemCount(curSellItemNo);
        if (curSellItemNum > 1)
        {
            curSellItemNum -= 1;
            ItemConfig item = itemConfigDao.findByNo(curSellItemNo);
            getMoneyNumText.text = (item.price * curSellItemNum) + "";
            toSellNumText.text = curSellItemNum + " / " + count;
        }
    }
    /// <summary>
    /// Jumps straight to the owned count. If the item runs out while the dialog is open, this sets
    /// the quantity to that count even when it is zero.
    /// </summary>
    public void sellMax()
    {
        int count = PlayManager.instance.getItemCount(curSellItemNo);
        curSellItemNum = count;
        ItemConfig item = itemConfigDao.findByNo(curSellItemNo);
        getMoneyNumText.text = (item.price * curSellItemNum) + "";
        toSellNumText.text = curSellItemNum + " / " + count;
    }

    public  void showDrop(int itemNo)
    {
        DropPage dp = uiManager.findPages<DropPage>();
        dp.setDropPage(itemNo);
        dp.show();
    }
    /// <summary>
    /// Consumables that add hero experience open the hero picker. Any other effect is sent at once
    /// with hero 0 and a count of one.
    /// </summary>
    public  void showUse(int itemNo)
    {
        ItemConfig item = itemConfigDao.findByNo(itemNo);
        ConsumeConfig consume = consumeConfigDao.findByNo(item.realNo);
        if (consume.eff == ConstManager.CONSUME_EFF_HERO_EXP_ADD)
        {
            setForHero(itemNo);
            useForHeroView.SetActive(true);
        }
        else
        {
            sendUseItemMsg(itemNo, 0, 1);
        }
    }

    /// <summary>
    /// Builds the hero list sorted by level, highest first, and wires each entry to use itemNo on
    /// that hero.
    /// </summary>
    public void setForHero(int itemNo)
    {
        curUseItem = itemNo;
        List<HeroInfo> l = new List<HeroInfo>();
        foreach (HeroInfo hero in PlayManager.instance.heroTabel.Values)
        {
            HeroExpConfig heroExp = heroExpConfigDao.findByExp(hero.heroNo, hero.heroExp);
            bool isIn = false;
            // Insertion sort: a hero goes in before the first entry with a strictly lower level,
            // so heroes with the same level keep their table order. Example: levels [5, 3] plus a
            // level-4 hero gives [5, 4, 3].
            for (int i = 0; i < l.Count; i++)
            {
                HeroInfo temp = l[i];
                HeroExpConfig tempE = heroExpConfigDao.findByExp(temp.heroNo, temp.heroExp);
                if (heroExp.level > tempE.level)
                {
                    l.Insert(i, hero);
                    isIn = true;
                    break;
                }
            }
            if (!isIn)
            {
                l.Add(hero);
            }
        }





        for (int i = 0; i < heroContent.transform.childCount; i++)
        {
            GameObject o = heroContent.transform.GetChild(i).gameObject;
            GameObject.Destroy(o);
        }

        for (int i = 0; i < l.Count; i++)
        {
            GameObject heroItem = uiManager.InstancePrefab("useForHeroItem", heroContent.transform);
            Button icon = heroItem.GetComponent<Button>();
            Image image = heroItem.transform.FindChild("HeroIcon").GetComponent<Image>();
            GameObject panel = image.transform.FindChild("StarList").gameObject;
            Text heroName = heroItem.transform.FindChild("HeroName").GetComponent<Text>();
            Text lv = heroItem.transform.FindChild("Lv").GetComponent<Text>();
            Slider slider = heroItem.transform.FindChild("ExpBar").GetComponent<Slider>();

            HeroInfo info = l[i];
            HeroConfig heroConfig = heroConfigDao.findByNo(info.heroNo);
            ItemConfig itemConfig = itemConfigDao.findByRealNo(ConstManager.HERO_ITEM_TYPE, info.heroNo);
            HeroExpConfig heroExpConfig = heroExpConfigDao.findByExp(info.heroNo, info.heroExp);
            image.sprite = Utils.fromPath(itemConfig.img);
            heroName.text = heroConfig.heroName;
            lv.text = "lv." + heroExpConfig.level;
            // The bar shows progress inside the current level. Example: expL 100, expH 300 and 150
            // experience give 50 / 200 = 0.25.
            double all = heroExpConfig.expH - heroExpConfig.expL;
            double now = info.heroExp - heroExpConfig.expL;
            float per = (float)(now / all);
            slider.value = per;

            // Star icons are cleared and then rebuilt, one per star the hero has.
            for (int s = 0; s < panel.transform.childCount; s++)
            {
                GameObject go = panel.transform.GetChild(s).gameObject;
                GameObject.Destroy(go);
            }
            for (int j = 0; j < info.heroStar; j++)
            {
                GameObject star = new GameObject("star");
                star.AddComponent<Image>();
                star.GetComponent<Image>().sprite = Utils.fromPath(ConstManager.STAR_PATH);
                star.transform.SetParent(panel.transform, false);
            }

            icon.onClick.RemoveAllListeners();
            icon.onClick.AddListener(() =>
            {
                // The count is checked again at click time because earlier uses can empty the
                // stack while the picker stays open.
                if (PlayManager.instance.getItemCount(itemNo) > 0)
                {
                    sendUseItemMsg(itemNo, heroConfig.heroNo, 1);
                }
                else
                {
                    ItemConfig item1 = itemConfigDao.findByNo(itemNo);
                    ErrorMsgPanel eMsg = uiManager.findPages<ErrorMsgPanel>();
                    eMsg.show(
                        PlayManager.instance.getStringValue("err"),
                        string.Format(PlayManager.instance.getStringValue("item_not_enough"), item1.itemName),
                        PlayManager.instance.getStringValue("ok"));
                }
            });

        }

    }

    /// <summary>
    /// Same layout as the sell message, with a third value in slot 8 holding the target hero (0
    /// when there is none).
    /// </summary>
    public void sendUseItemMsg(int itemNo, int heroNo, int count)
    {
        List<Message> l = new List<Message>();
        Message msg = new Message();
        msg.data = new object[] { MsgCmd.USE_ITEM_CMD, DateTime.Now.Ticks, PlayManager.instance.userId, 0, 0L, 0, itemNo, count, heroNo };
        l.Add(msg);
        NetManager.sendMsg(l, new MsgCallBack(useItemCallBack));
    }
    /// <summary>
    /// Handles the use reply. It takes away the used items, then applies the consumable's effect
    /// once per unit used and refreshes the views.
    /// </summary>
    public void useItemCallBack(List<Message> msgs)
    {
        ConnectMask cm = uiManager.findPages<ConnectMask>();
        cm.close();
        Message msg = msgs[0];
        if (msg.errorCode != 0)
        {
            showErrMsg(msg.errorCode);
            return;
        }
        int itemNo = (int)msg.data[6];
        int count = (int)msg.data[7];
        int heroNo = (int)msg.data[8];
        PlayManager.instance.costItem(itemNo, count);
        // When the last unit has been used, the detail panel is hidden.
        if (PlayManager.instance.getItemCount(itemNo) < 1)
        {
            detailPanel.SetActive(false);
        }
        ItemConfig item = itemConfigDao.findByNo(itemNo);
        ConsumeConfig consume = consumeConfigDao.findByNo(item.realNo);
        // Team experience, stamina and hero experience are added once per unit, each time by the
        // amount parsed from consume.arg.
        for (int i = 0; i < count; i++)
        {
            if (consume.eff == ConstManager.CONSUME_EFF_TEAM_EXP_ADD)
            {
                long addExp = long.Parse(consume.arg);
                PlayManager.instance.addTeamExp(addExp);
            }
            if (consume.eff == ConstManager.CONSUME_EFF_TILI_ADD)
            {
                int addTili = int.Parse(consume.arg);
                PlayManager.instance.tili += addTili;
            }
            if (consume.eff == ConstManager.CONSUME_EFF_HERO_EXP_ADD)
            {
                int addExp = int.Parse(consume.arg);
                PlayManager.instance.addHeroExp(addExp, heroNo);
            }
        }
        // For item-granting consumables, arg is JSON listing the items granted per unit. Each
        // count is multiplied by the number used; for example, 2 per unit times 3 used gives 6.
        // The scaled list is then serialized again so the confirm text shows those totals.
        if (consume.eff == ConstManager.CONSUME_EFF_ITEM_ADD)
        {
            NeedExtraListJson l = Utils.json2object<NeedExtraListJson>(consume.arg);
            for (int i = 0; i < l.list.Count; i++)
            {
                NeedExtraItemJson temp = l.list[i];
                temp.ItemCount = temp.ItemCount * count;
                PlayManager.instance.addItem(temp.ItemNo, temp.ItemCount, this);
            }
            ConfirmPage cPage = uiManager.findPages<ConfirmPage>();
            string infoStr = cPage.getItemCost(Utils.object2json(l));
            cPage.showConfirm(string.Format(PlayManager.instance.getStringValue("get_item_confirm"), item.itemName, count, infoStr), null);
        }

        TopMenu topMenu = uiManager.findPages<TopMenu>();
        topMenu.setTili();
        topMenu.setMoneyAndDimonds();

        setBagPage(curType);
        setItemDetail(itemNo);

        setForHero(curUseItem);
    }
    /// <summary>
    /// Moving the page to the last sibling draws it above its siblings under the same parent.
    /// </summary>
    public override void show()
    {
        page.transform.SetAsLastSibling();
        page.SetActive(true);
    }
}
