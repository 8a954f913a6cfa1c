/*
 * Lets the player compose a target item from its fragment item. setPage loads the fragment config,
 * the fragment item (found by the FRAG type and the target number) and the target item. It works
 * out how many can be made from owned fragments and rebinds every button. The add, sub and max
 * handlers move curNum and reprice the cost. The compose button sends curToItemNo and curNum, and
 * the reply updates the inventory, the top menu and the FragPage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.seltavio.json;
using com.seltavio.kernel;
using com.seltavio.bus.item;
using com.seltavio.bus.hero;
using System.Net.Sockets;

//item compose page,you can compse item by an another item,eg:you can compose 阿拉贡 by 阿拉贡之戒 
public class ComposePage : BasePage
{

    public Button composeBtn;

    public Text titleText;

    public Text fragText;

    public Button maxBtn;

    public Text composeNum;

    public Text costNum;

    public Button addBtn;

    public Text itemText;

    public Image costIcon;

    public Button fragBtn;

    public Button subBtn;

    public Button itemBtn;

    /// <summary>
    /// Target item number set by setPage and read by every handler and by the request.
    /// </summary>
    public int curToItemNo;

    /// <summary>
    /// Count to compose. setPage and maxClick cap it at the compose maximum, addClick stops at that
    /// maximum and subClick stops at 1.
    /// </summary>
    public int curNum;

    public ItemConfigDao itemConfigDao = UIManager.findConfigDao<ItemConfigDao>();

    public FragMentConfigDao fragMentConfigDao = UIManager.findConfigDao<FragMentConfigDao>();

    public ComposePage(GameObject page, UIManager uiManager)
        : base()
    {
        this.page = page;
        this.uiManager = uiManager;
        this.composeBtn = findChild("Panel", "Btn").GetComponent<Button>();
        
        this.titleText = findChild("Panel", "Title").GetComponent<Text>();
        this.fragText = findChild("Panel", "FragText").GetComponent<Text>();
        this.maxBtn = findChild("Panel", "MaxBtn").GetComponent<Button>();
        this.composeNum = findChild("Panel","ComposeNumText").GetComponent<Text>();
        this.costNum = findChild("Panel","CostNumText").GetComponent<Text>();
        this.addBtn = findChild("Panel", "AddBtn").GetComponent<Button>();
        this.itemText = findChild("Panel","ItemText").GetComponent<Text>();
        this.costIcon = findChild("Panel","CostIcon").GetComponent<Image>();
        this.fragBtn = findChild("Panel","FragBtn").GetComponent<Button>();
        this.subBtn = findChild("Panel", "SubBtn").GetComponent<Button>();
        this.itemBtn = findChild("Panel", "ItemBtn").GetComponent<Button>();

    }

    /// <summary>
    /// Resets the count to one and fills the page for toItemNo. It must run before the step and
    /// compose handlers, which reuse curToItemNo.
    /// </summary>
    public void setPage(int toItemNo)
    {
        curToItemNo = toItemNo;

        curNum = 1;

        FragMentConfig config = fragMentConfigDao.findByNo(toItemNo);

        ItemConfig itemConfig = itemConfigDao.findByRealNo(ConstManager.FRAG_ITEM_TYPE, toItemNo);

        ItemConfig toItemConfig = itemConfigDao.findByNo(toItemNo);
        //you can compose a prepare many item onece
        titleText.text = string.Format(PlayManager.instance.getStringValue("hecheng_title"),toItemConfig.itemName);

        // Shows owned fragments against the amount needed per item, e.g. "7/10".
        fragText.text = PlayManager.instance.getItemCount(itemConfig.itemNo)+"/"+config.needNum;

        itemText.text = toItemConfig.itemName;

        fragBtn.image.sprite = Utils.fromPath(itemConfig.img);

        itemBtn.image.sprite = Utils.fromPath(toItemConfig.img);

        // Starts at the price of a single compose, matching curNum 1.
        costNum.text = config.needMoney.ToString();

        // Integer division drops leftovers: 25 fragments at needNum 10 give 2, and 7 fragments
        // give 0.
        int maxNum = PlayManager.instance.getItemCount(itemConfig.itemNo) / config.needNum;

        // With no complete set, curNum becomes 0. The button then shows the cant_hecheng text, the
        // cost shows "-" and compseClick does not send.
        if (maxNum < curNum)
        {
            curNum = maxNum;
        }

        composeNum.text = curNum+" / "+ maxNum ;
        if (curNum < 1){

            Text composeText = composeBtn.transform.FindChild("Text").GetComponent<Text>();

            composeText.text = PlayManager.instance.getStringValue("cant_hecheng");

            costNum.text = "-";

        }
        else
        {
            Text composeText = composeBtn.transform.FindChild("Text").GetComponent<Text>();

            composeText.text = PlayManager.instance.getStringValue("confirm_hecheng");
        }
        
        // setPage can run many times on the same buttons, so old listeners are removed before
        // binding. Otherwise one click would fire once per earlier call.
        addBtn.onClick.RemoveAllListeners();
        addBtn.onClick.AddListener(() =>
        {
            addClick();
        });

        subBtn.onClick.RemoveAllListeners();
        subBtn.onClick.AddListener(() =>
        {
            subClick();
        });

        maxBtn.onClick.RemoveAllListeners();
        maxBtn.onClick.AddListener(() =>
        {
            maxClick();
        });

        composeBtn.onClick.RemoveAllListeners();
        composeBtn.onClick.AddListener(() =>
        {
            compseClick();
        });

        fragBtn.onClick.RemoveAllListeners();

        // These lambdas capture this call's item configs, so the drop page opens for the fragment
        // item or the target item shown now.
        fragBtn.onClick.AddListener(() =>
        {
            showDrop(itemConfig.itemNo);
        });

        itemBtn.onClick.RemoveAllListeners();

        itemBtn.onClick.AddListener(() =>
        {
            showDrop(toItemConfig.itemNo);
        });
        
        

    }

    /// <summary>
    /// Fills the DropPage for itemNo before showing it on top.
    /// </summary>
    public void showDrop(int itemNo)
    {
        DropPage dropPage = uiManager.findPages<DropPage>();

        dropPage.setDropPage(itemNo);
        dropPage.show();
    }

    /// <summary>
    /// A request is sent only for a positive count and only when the fragment config's needExtra is
    /// null or empty. Otherwise the click has no effect.
    /// </summary>
    public void compseClick()
    {

        if (curNum > 0)
        {

            FragMentConfig config = fragMentConfigDao.findByNo(curToItemNo);

            ItemConfig itemConfig = itemConfigDao.findByRealNo(ConstManager.FRAG_ITEM_TYPE, curToItemNo);

            ItemConfig toItemConfig = itemConfigDao.findByNo(curToItemNo);

            if (config.needExtra == null || config.needExtra == string.Empty)
            {

                sendHechengMsg();
                
            }
            else
            {
            }

        }

    }

    public void sendHechengMsg()
    {

        // The page closes before the request goes out. curToItemNo and curNum are sent at indices
        // 6 and 7, after the common header.
        close();
        List<Message> send = new List<Message>();
        Message msg = new Message();
        msg.data = new object[] { MsgCmd.HECHENG_ITEM_CMD, DateTime.Now.Ticks, PlayManager.instance.userId, 0, 0L, 0, curToItemNo, curNum };
        send.Add(msg);
        NetManager.sendMsg(send, new MsgCallBack(hechengCallBack));
    }

    public void hechengCallBack(List<Message> msgs)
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

            // Reply indices 6 to 11 hold the target item and amount, the spent fragment item and
            // amount, and then index-paired arrays of extra items to deduct.
            int itemNo = (int)msg.data[6];
            int num = (int)msg.data[7];
            int costItemNo = (int)msg.data[8];
            int costNum = (int)msg.data[9];

            int[] extraNo = (int[])msg.data[10];
            int[] extraNum = (int[])msg.data[11];
            PlayManager.instance.addItem(itemNo, num, this);
            PlayManager.instance.costItem(costItemNo, costNum);
            for (int i = 0; i < extraNo.Length; i++)
            {
                PlayManager.instance.costItem(extraNo[i], extraNum[i]);
            }
            TopMenu menu = this.uiManager.findPages<TopMenu>();
            menu.setMoneyAndDimonds();

            // The FragPage is rebuilt for its current tab, with its detail view set to the spent
            // fragment item, so the new fragment count is shown.
            FragPage fragPage = uiManager.findPages<FragPage>();

            fragPage.setBagPage(fragPage.curType);
            fragPage.setItemDetail(costItemNo);
        }
    }

    public void addClick()
    {
        FragMentConfig config = fragMentConfigDao.findByNo(curToItemNo);

        ItemConfig itemConfig = itemConfigDao.findByRealNo(ConstManager.FRAG_ITEM_TYPE, curToItemNo);

        ItemConfig toItemConfig = itemConfigDao.findByNo(curToItemNo);

        // The maximum is recomputed from the inventory on every click, and the cost scales with
        // the count. For example, needMoney 500 and curNum 3 show "1500".
        int maxNum = PlayManager.instance.getItemCount(itemConfig.itemNo) / config.needNum;
        if (curNum < maxNum)
        {
            curNum++;

            costNum.text = (config.needMoney * curNum).ToString();

            composeNum.text = curNum + " / " + maxNum;
        }
    }

    public void subClick()
    {
        FragMentConfig config = fragMentConfigDao.findByNo(curToItemNo);

        ItemConfig itemConfig = itemConfigDao.findByRealNo(ConstManager.FRAG_ITEM_TYPE, curToItemNo);

        ItemConfig toItemConfig = itemConfigDao.findByNo(curToItemNo);

        int maxNum = PlayManager.instance.getItemCount(itemConfig.itemNo) / config.needNum;
        // Only decrements above 1, so it never lowers the count to 0.
        if (curNum > 1)
        {
            curNum--;

            costNum.text = (config.needMoney * curNum).ToString();

            composeNum.text = curNum + " / " + maxNum;
        }
    }

    public void maxClick()
    {
        FragMentConfig config = fragMentConfigDao.findByNo(curToItemNo);

        ItemConfig itemConfig = itemConfigDao.findByRealNo(ConstManager.FRAG_ITEM_TYPE, curToItemNo);

        ItemConfig toItemConfig = itemConfigDao.findByNo(curToItemNo);

        int maxNum = PlayManager.instance.getItemCount(itemConfig.itemNo) / config.needNum;

        // Jumps to the maximum even when it is 0. In that case "-" replaces the cost just written.
        curNum = maxNum;

        costNum.text = (config.needMoney * curNum).ToString();

        composeNum.text = curNum + " / " + maxNum;

        if (maxNum == 0)
        {
            costNum.text = "-";
        }
    }

    public override void show()
    {
        // SetAsLastSibling draws the page above its siblings.
        page.transform.SetAsLastSibling();
        page.SetActive(true);
    }

    public override void close()
    {
        page.SetActive(false);
    }

}
