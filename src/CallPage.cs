/*
 * Runs the summon screen, made of a money panel ("CallPanel") and a diamond panel ("CallPanel2").
 * Each panel has a single-pull and a ten-pull button, and each button sends a call request of one
 * fixed type. The reply handler closes the ConnectMask and writes the returned counters, cost and
 * granted items into PlayManager. It then reruns the UI manager's call timer, refreshes the top
 * menu and fills the reward panel, whose again button repeats that call type. setCostIcon and
 * setFreeText repaint both panels from the call, VIP and item configs and PlayManager.callTabel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.seltavio.bus.call;
using com.seltavio.kernel;
using com.seltavio.bus.item;
using com.seltavio.json;
using System.Net.Sockets;

public class CallPage : BasePage
{
    public Text moneyOneText;
    public Text moneyTenText;
    public Text diamondsOneText;
    public Text diamondsTenText;
    public Image moneyOneCostIcon;
    public Image moneyTenCostIcon;
    public Image diamondsOneCostIcon;
    public Image diamondsTenCostIcon;
    public Text moneyOneCostText;
    public Text moneyTenCostText;
    public Text diamondsOneCostText;
    public Text diamondsTenCostText;

    /// <summary>
    /// These lookups are field initializers, so they run before the constructor body, and
    /// UIManager.findConfigDao must already serve them when a CallPage is created.
    /// </summary>
    public CallConfigDao callConfigDao = UIManager.findConfigDao<CallConfigDao>();

    public ItemConfigDao itemConfigDao = UIManager.findConfigDao<ItemConfigDao>();

    public CallVipConfigDao callVipConfigDao = UIManager.findConfigDao<CallVipConfigDao>();

    public GameObject showRewardPanel;

    public Text showText;

    public GameObject rewardItems;

    public Image costIcon;

    public Text costNumText;

    public Button againBtn;

    public Text againBtnText;

    /// <summary>
    /// Both panels use the same child names, so only the panel name ("CallPanel" or "CallPanel2")
    /// tells the money widgets from the diamond widgets.
    /// </summary>
    public CallPage(GameObject page, UIManager uiManager)
        : base()
    {
        this.page = page;
        this.uiManager = uiManager;
        this.moneyOneText = findChild("CallPanel","BuyOneFree").GetComponent<Text>();
        this.moneyTenText = findChild("CallPanel","BuyTenFree").GetComponent<Text>();

        this.diamondsOneText = findChild("CallPanel2","BuyOneFree").GetComponent<Text>();
        this.diamondsTenText = findChild("CallPanel2","BuyTenFree").GetComponent<Text>();

        this.moneyOneCostIcon = findChild("CallPanel","BuyOneCost").GetComponent<Image>();
        this.moneyTenCostIcon = findChild("CallPanel","BuyTenCost").GetComponent<Image>();

        this.diamondsOneCostIcon = findChild("CallPanel2","BuyOneCost").GetComponent<Image>();
        this.diamondsTenCostIcon = findChild("CallPanel2","BuyTenCost").GetComponent<Image>();

        this.moneyOneCostText = findChild("CallPanel","BuyOneCostNum").GetComponent<Text>()
            ;
        this.moneyTenCostText= findChild("CallPanel","BuyTenCostNum").GetComponent<Text>()
            ;
        this.diamondsOneCostText = findChild("CallPanel2","BuyOneCostNum").GetComponent<Text>()
            ;
        this.diamondsTenCostText = findChild("CallPanel2","BuyTenCostNum").GetComponent<Text>()
            ;
        this.showRewardPanel = findChild("ShowReward");
        this.showText = findChild("ShowReward","ShowText").GetComponent<Text>();
        this.rewardItems = findChild("ShowReward", "RewardItems");
        this.costIcon = findChild("ShowReward", "CostIcon").GetComponent<Image>();
        this.costNumText = findChild("ShowReward", "CostNum").GetComponent<Text>();
        this.againBtn = findChild("ShowReward", "AgainBtn").GetComponent<Button>();
        this.againBtnText = findChild("ShowReward", "AgainBtn", "Text").GetComponent<Text>();
        Button buyOnByMoney = findChild("CallPanel", "BuyOne").GetComponent<Button>();
        Button buyTenByMoney = findChild("CallPanel", "BuyTen").GetComponent<Button>();
        Button buyOneByDiamonds = findChild("CallPanel2", "BuyOne").GetComponent<Button>();
        Button buyTenByDiamonds = findChild("CallPanel2", "BuyTen").GetComponent<Button>();
        buyOnByMoney.onClick.AddListener(()=>{
            sendCall(CallInfo.MONEY_ONE_CALL);
        });
        buyTenByMoney.onClick.AddListener(() =>
        {
            sendCall(CallInfo.MONEY_TEN_CALL);
        });
        buyOneByDiamonds.onClick.AddListener(() => 
        {
            sendCall(CallInfo.DIAMONDS_ONE_CALL);
        });
        buyTenByDiamonds.onClick.AddListener(() =>
        {
            sendCall(CallInfo.DIAMONDS_TEN_CALL);
        });

    }

    /// <summary>
    /// SetAsLastSibling draws the page above its siblings. The reward panel is hidden so an earlier
    /// result is not visible when the page opens again.
    /// </summary>
    public override void show()
    {
        page.transform.SetAsLastSibling();
        page.SetActive(true);
        showRewardPanel.SetActive(false);
    }

    public void sendCall(int callNo)
    {
        List<Message> send = new List<Message>();
        Message msg = new Message();
        // Request layout: the command at index 0, then local ticks, then the user id, then three
        // zero placeholders at indices 3 to 5, then the call type at index 6. The reply goes to
        // callMsgCallBack.
        msg.data = new object[]{MsgCmd.CALL_CMD,DateTime.Now.Ticks,PlayManager.instance.userId,0,0L,0,callNo};
        send.Add(msg);
        NetManager.sendMsg(send, new MsgCallBack(callMsgCallBack));
    }

    public void callMsgCallBack(List<Message> msgs)
    {
        ConnectMask connectMask = uiManager.findPages<ConnectMask>();
        connectMask.close();
        // Only the first message of the reply is read. A non-zero errorCode shows the error and
        // leaves player state untouched.
        Message msg = msgs[0];
        if (msg.errorCode != 0)
        {
            showErrMsg(msg.errorCode);
        }
        else
        {
            // The reply payload fills indices 6 to 13. Unboxing needs the exact boxed type, so any
            // mismatch, such as an int sent as a long, throws InvalidCastException.
            int callNo = (int)msg.data[6];
            long lastFreeTime = (long)msg.data[7];
            long initTime = (long)msg.data[8];
            int dayCount = (int)msg.data[9];
            int costItemNo = (int)msg.data[10];
            int costNum = (int)msg.data[11];
            int[] itemNos = (int[])msg.data[12];
            int[] itemNums = (int[])msg.data[13];

            // The guaranteed item and the again-button price come from the call config for the
            // returned type. The item spent from the inventory comes from the reply.
            CallConfig callConfig = callConfigDao.findByType(callNo);
            ItemConfig buyItemConfig = itemConfigDao.findByNo(callConfig.buyItemNo);
            ItemConfig costItemConfig = itemConfigDao.findByNo(callConfig.itemNo);

            PlayManager.instance.setCalldData(callNo, dayCount, initTime, lastFreeTime);
            PlayManager.instance.costItem(costItemNo, costNum);
            // itemNos and itemNums are paired by index, so itemNums must be at least as long as
            // itemNos.
            for (int i = 0;i<itemNos.Length ;i++)
            {
                PlayManager.instance.addItem(itemNos[i], itemNums[i],this);
            }
            // The config's buy item is granted on top of the random items, in the configured
            // amount.
            PlayManager.instance.addItem(callConfig.buyItemNo, callConfig.buyItemNum, this);

            // Any pending Invoke of handlerCallTimer on the UI manager is cancelled before the
            // method runs once now with the call data just stored.
            uiManager.CancelInvoke("handlerCallTimer");

            uiManager.handlerCallTimer();

            TopMenu topMenu = uiManager.findPages<TopMenu>();

            topMenu.setMoneyAndDimonds();

            // Destroy is deferred to the end of the frame. The old children stay in place while
            // this loop walks them by index, and the new reward icons are appended after them.
            for (int i = 0; i < rewardItems.transform.childCount; i++)
            {
                GameObject child = rewardItems.transform.GetChild(i).gameObject;
                GameObject.Destroy(child);
            }

            Image buyItemImg = showRewardPanel.transform.FindChild("BuyItem").GetComponent<Image>();
            Text buyItemText = buyItemImg.transform.FindChild("Text").GetComponent<Text>();

            buyItemImg.sprite = Utils.fromPath(buyItemConfig.img);
            buyItemText.text = callConfig.buyItemNum.ToString();

            for (int i = 0; i < itemNos.Length;i++ )
            {
                int itemNo = itemNos[i];
                int itemCount = itemNums[i];
                ItemConfig itemConfig = itemConfigDao.findByNo(itemNo);
                // With worldPositionStays set to false, the icon keeps its local layout values and
                // sits inside the RewardItems container.
                GameObject oneItem = new GameObject("oneItem");
                oneItem.AddComponent<Image>();
                oneItem.GetComponent<Image>().sprite = Utils.fromPath(itemConfig.img);
                oneItem.transform.SetParent(rewardItems.transform,false);
                // A count label is added only for counts above one. For example, a count of 1
                // shows the bare icon and a count of 5 shows the icon with "5".
                if (itemCount > 1)
                {
                    GameObject numText = new GameObject("Num");
                    numText.transform.SetParent(oneItem.transform,false);
                    numText.AddComponent<Text>();
                    numText.AddComponent<Shadow>();
                    Text numTextText = numText.GetComponent<Text>();
                    numTextText.font = uiManager.font;
                    numTextText.text = itemCount.ToString();
                    numTextText.supportRichText = false;
                    numTextText.alignment = TextAnchor.MiddleCenter;
                    numTextText.resizeTextForBestFit = false;
                    numTextText.fontSize = 32;
                    numTextText.color = Color.white;
                }
            }
            
            // The item name and the configured amount are the first and second format arguments of
            // the localized "call_ok_show_text" string.
            showText.text = string.Format(PlayManager.instance.getStringValue("call_ok_show_text"), buyItemConfig.itemName,callConfig.buyItemNum);

            costIcon.sprite = Utils.fromPath(costItemConfig.img);
            costNumText.text = callConfig.num.ToString();
            // This handler runs after every call, so listeners are cleared first. Otherwise each
            // repeat would add another listener and one click would send several calls. The lambda
            // captures this reply's callNo.
            againBtn.onClick.RemoveAllListeners();
            againBtn.onClick.AddListener(()=>{
                sendCall(callNo);
            });
            showRewardPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Sets only the cost icon of each of the four buttons, from the item named by its call config.
    /// The cost numbers are written by setFreeTextByArg.
    /// </summary>
    public void setCostIcon()
    {
        setCostByArg(callConfigDao.findByType(CallInfo.MONEY_ONE_CALL), moneyOneCostIcon,moneyOneCostText);
        setCostByArg(callConfigDao.findByType(CallInfo.MONEY_TEN_CALL), moneyTenCostIcon,moneyTenCostText);
        setCostByArg(callConfigDao.findByType(CallInfo.DIAMONDS_ONE_CALL), diamondsOneCostIcon, diamondsOneCostText);
        setCostByArg(callConfigDao.findByType(CallInfo.DIAMONDS_TEN_CALL), diamondsTenCostIcon,diamondsTenCostText);
    }

    public void setCostByArg(CallConfig callConfig,Image image,Text text)
    {

        ItemConfig itemConfig = itemConfigDao.findByNo(callConfig.itemNo);
        
        image.sprite = Utils.fromPath(itemConfig.img);
    }

    /// <summary>
    /// For each of the four call types, gets the call config, the VIP config for the player's vip
    /// level and the player's CallInfo. setFreeTextByArg then writes the status and cost labels.
    /// </summary>
    public void setFreeText()
    {

        CallConfig callConfig = callConfigDao.findByType(CallInfo.MONEY_ONE_CALL);
        CallVipConfig callvipConfig = callVipConfigDao.findByVipAndType(PlayManager.instance.vip, CallInfo.MONEY_ONE_CALL);

        CallInfo callInfo = (CallInfo)PlayManager.instance.callTabel[callConfig.type];
   
        setFreeTextByArg(callConfig, moneyOneText, moneyOneCostText, callvipConfig, callInfo);

        callConfig = callConfigDao.findByType(CallInfo.MONEY_TEN_CALL);
        callvipConfig = callVipConfigDao.findByVipAndType(PlayManager.instance.vip, CallInfo.MONEY_TEN_CALL);
       
        callInfo = (CallInfo)PlayManager.instance.callTabel[callConfig.type];
    
        setFreeTextByArg(callConfig, moneyTenText, moneyTenCostText, callvipConfig, callInfo);

        callConfig = callConfigDao.findByType(CallInfo.DIAMONDS_ONE_CALL);
        callvipConfig = callVipConfigDao.findByVipAndType(PlayManager.instance.vip, CallInfo.DIAMONDS_ONE_CALL);

        callInfo = (CallInfo)PlayManager.instance.callTabel[callConfig.type];

        setFreeTextByArg(callConfig, diamondsOneText, diamondsOneCostText, callvipConfig, callInfo);

        callConfig = callConfigDao.findByType(CallInfo.DIAMONDS_TEN_CALL);
        callvipConfig = callVipConfigDao.findByVipAndType(PlayManager.instance.vip, CallInfo.DIAMONDS_TEN_CALL);

        callInfo = (CallInfo)PlayManager.instance.callTabel[callConfig.type];

        setFreeTextByArg(callConfig, diamondsTenText,diamondsTenCostText, callvipConfig, callInfo);

    }

    /// <summary>
    /// Writes the free-call status for one call type. The free-call limit is freeNum plus the VIP
    /// addCount; for example, freeNum 5 and addCount 2 give 7. A resetType other than 0 or 1 leaves
    /// the status text as it was and only sets the configured price.
    /// </summary>
    public void setFreeTextByArg(CallConfig callConfig, Text text,Text costNumText, CallVipConfig callvipConfig,CallInfo callInfo)
    {
        // A missing entry is replaced by one with zero counters and times and stored in callTabel,
        // so later refreshes find it. Its zero times make the elapsed value equal the full current
        // server tick count.
        if (callInfo == null)
        {
            callInfo = new CallInfo();
            callInfo.callNo = callConfig.type;
            callInfo.dayCount = 0;
            callInfo.initTime = 0;
            callInfo.lastFreeTime = 0;
            PlayManager.instance.callTabel[callInfo.callNo] = callInfo;
        }

        int maxCount = callvipConfig.addCount + callConfig.freeNum;

        // The cost label starts at the configured price and switches to the localized "free"
        // string only when a free call is available.
        costNumText.text = callConfig.num.ToString();

        // resetType 0: once dayCount reaches the limit, only "free_call_over" is shown. Below the
        // limit, the remaining wait is coldTime minus the time since lastFreeTime.
        if (callConfig.resetType == 0)
        {

            if (callInfo.dayCount >= maxCount)
            {
                text.text = PlayManager.instance.getStringValue("free_call_over");
            }
            else
            {
                long current = PlayManager.instance.getServerTicks();

                long sinceFree = (current - callInfo.lastFreeTime);

                // Utils.subSeconds turns the tick difference into the unit compared with coldTime.
                // For example, coldTime 600 with 450 elapsed leaves 150, which is shown as a
                // countdown. With 600 or more elapsed the result is zero or less, and the call is
                // free.
                long s = Utils.subSeconds(sinceFree);

                s = (callConfig.coldTime - s);

                if (s <= 0)
                {
                    
                    text.text = callInfo.dayCount + "/" + maxCount;

                    costNumText.text = PlayManager.instance.getStringValue("free");
                }
                else
                {
                    text.text = string.Format(PlayManager.instance.getStringValue("free_time"),Utils.getSecondsTimeString(s));
                }
            }

          
            
        }

        // resetType 1: below the limit, the countdown is the same cooldown from lastFreeTime. At
        // the limit, it counts resetTime from initTime instead; for example, 86400 with 86000
        // elapsed leaves 400.
        if (callConfig.resetType == 1)
        {
            long current = PlayManager.instance.getServerTicks();

           long allTime = 0;
            if (callInfo.dayCount >= maxCount)
            {
              long tempTime = (current - callInfo.initTime);

                long resetTime =  Utils.subSeconds(tempTime);

                resetTime = callConfig.resetTime - resetTime;

                allTime = resetTime;

            }
            else
            {

               
                long tempTime = (current - callInfo.lastFreeTime);

                long freeTime = Utils.subSeconds(tempTime);

                freeTime = callConfig.coldTime-freeTime;
                allTime = freeTime;
            }

            
            // A result of zero or less shows "dayCount/maxCount" and the free label, even when the
            // limit was reached and the reset period has passed. Otherwise the remaining time goes
            // into the "free_time" format.
            if (allTime <= 0)
            {
                text.text = callInfo.dayCount + "/" + maxCount;

                costNumText.text = PlayManager.instance.getStringValue("free");
            }
            else
            {
                text.text = string.Format(PlayManager.instance.getStringValue("free_time"), Utils.getSecondsTimeString(allTime));
            }
        }

    }


}
