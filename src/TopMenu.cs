/*
 * Maintains the top bar that shows tili, money and diamonds, and runs the flows for buying tili
 * and buying money. Each flow checks its purchase count against a limit that adds the team level
 * config and the VIP config. It then shows a ConfirmPage priced from the BuyCountConfig for the
 * current count and sends a request. On a successful reply it charges the item, grants the
 * purchase, increments the count and refreshes the texts. TeamPage calls setMoneyAndDimonds after
 * a rank-up so the bar stays in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.seltavio.bus.item;
using com.seltavio.bus.user;
using com.seltavio.json;
using com.seltavio.kernel;

public class TopMenu : BasePage {

	
	public Text tiliText;
	public Text moneyText;
	public Text diamondsText;
	public Button btnAddMoney;
	public Button btnAddDiamoney;
	public Button btnAddTili;
	
	
	
	public ItemConfigDao itemConfigDao = UIManager.findConfigDao<ItemConfigDao>();
	public BuyCountConfigDao buyCountConfigDao = UIManager.findConfigDao<BuyCountConfigDao>();
	
	public TopMenu(GameObject page, UIManager uiManager) {
		this.page = page;
		this.uiManager = uiManager;
		
		moneyText = findChild ("MoneyPanel", "Text").GetComponent<Text>();
		diamondsText = findChild ("DiamondsPanel", "Text").GetComponent<Text>();
		tiliText = findChild ("TiliPanel", "Text").GetComponent<Text>();
		
		btnAddMoney = findChild ("MoneyPanel", "Button").GetComponent<Button>();
		btnAddDiamoney = findChild ("DiamondsPanel", "Button").GetComponent<Button>();
		btnAddTili = findChild ("TiliPanel", "Button").GetComponent<Button>();
		
		btnAddTili.onClick.AddListener (() => {buyTiliClick();});
		
		btnAddMoney.onClick.AddListener (() => {buyMoneyClick ();});		
		
	}
	
	public void buyTiliClick() {
		TeamExpConfig config = PlayManager.instance.getTeamExpConfig ();
		VipConfig vipConfig = PlayManager.instance.getVipConfig ();
		int tiliBuy = config.buyTili + vipConfig.buyTili;
		int moneyBuy = config.buyMoney + vipConfig.buyMoney;
		// Refused only when the count exceeds the limit: with a limit of 5, a count of 5 still
		// reaches the confirm dialog.
		if (PlayManager.instance.tiliBuyCount > tiliBuy) {
			showErrMsg(10003);
		} else {
			ConfirmPage page = uiManager.findPages<ConfirmPage>();
			// Price and amount come from the BuyCountConfig row for how many times tili has
			// already been bought, so each purchase can use a different row.
			BuyCountConfig countConfig = buyCountConfigDao.findByCount(PlayManager.instance.tiliBuyCount, ConstManager.TILI_COUNT_NO);
			ItemConfig itemConfig = itemConfigDao.findByNo(countConfig.itemNo);
			// Format arguments are the item name, the amount needed, the current count and the
			// amount bought.
			String str = String.Format(PlayManager.instance.getStringValue("buy_tili_confirm"), itemConfig.itemName, countConfig.needNum, PlayManager.instance.tiliBuyCount, countConfig.buyNum);
			page.showConfirm(str, () => {sendBuyTili ();});
		}
	}
	
	public void sendBuyTili() {
		List<Message> list = new List<Message>();
		Message message = new Message ();	
		message.data = new object[]{MsgCmd.BUY_TILI_CMD, DateTime.Now.Ticks, PlayManager.instance.userId, 0, 0L, 0};
		list.Add (message);
		NetManager.sendMsg (list, new MsgCallBack (buyTiliCallBack));
		ConfirmPage page = uiManager.findPages<ConfirmPage>();
		// The dialog closes right after sending, before the reply arrives.
		page.close ();
	}
	
	public void buyTiliCallBack(List<Message> msgs) {
		ConnectMask mask = uiManager.findPages<ConnectMask> ();
		mask.close ();
		Message retMsg = msgs [0];
		if (retMsg.errorCode != 0) {
			showErrMsg (retMsg.errorCode);
			return;
		}
		// Looked up with the count before it is incremented, so the charge and the grant match the
		// row the confirm dialog showed.
		BuyCountConfig countConfig = buyCountConfigDao.findByCount(PlayManager.instance.tiliBuyCount, ConstManager.TILI_COUNT_NO);
		PlayManager.instance.costItem(countConfig.itemNo, countConfig.needNum);
		// Tili is added with no clamp, so it can go above the maximum shown by setTili.
		PlayManager.instance.tili = PlayManager.instance.tili + countConfig.buyNum;
		// Incremented only after a successful reply, so a failed request leaves the next price
		// unchanged.
		PlayManager.instance.tiliBuyCount++;
		setTili ();
		setMoneyAndDimonds ();
	}
	
	public void buyMoneyClick() {
		TeamExpConfig config = PlayManager.instance.getTeamExpConfig ();
		VipConfig vipConfig = PlayManager.instance.getVipConfig ();
		int tiliBuy = config.buyTili + vipConfig.buyTili;
		int moneyBuy = config.buyMoney + vipConfig.buyMoney;
		// Same rule as for tili: a count equal to the limit is still allowed.
		if (PlayManager.instance.moneyBuyCount > moneyBuy) {
			showErrMsg (10005);
		} else {
			ConfirmPage page = uiManager.findPages<ConfirmPage>();
			BuyCountConfig countConfig = buyCountConfigDao.findByCount (PlayManager.instance.moneyBuyCount, ConstManager.MONEY_COUNT_NO);
			ItemConfig itemConfig = itemConfigDao.findByNo (countConfig.itemNo);
			String str = String.Format (PlayManager.instance.getStringValue ("buy_money_confirm"), itemConfig.itemName, countConfig.needNum, PlayManager.instance.moneyBuyCount, countConfig.buyNum);
			page.showConfirm (str, () => {sendBuyMoney();});
		}
	}
	
	public void sendBuyMoney() {
		List<Message> list = new List<Message> ();
		Message message = new Message ();	
		message.data = new object[]{MsgCmd.BUY_MONEY_CMD, DateTime.Now.Ticks, PlayManager.instance.userId, 0, 0L, 0};
		list.Add (message);
		NetManager.sendMsg (list, new MsgCallBack (buyMoneyCallBack));
		ConfirmPage page = uiManager.findPages<ConfirmPage> ();
		page.close ();
	}
	
	public void buyMoneyCallBack(List<Message> msgs) {
		ConnectMask mask = uiManager.findPages<ConnectMask> ();
		mask.close ();
		Message retMsg = msgs [0];
		if (retMsg.errorCode != 0) {
			showErrMsg (retMsg.errorCode);
			return;
		}
		// Same row the confirm dialog used, because moneyBuyCount has not been incremented yet.
		BuyCountConfig countConfig = buyCountConfigDao.findByCount (PlayManager.instance.moneyBuyCount, ConstManager.MONEY_COUNT_NO);
		PlayManager.instance.costItem (countConfig.itemNo, countConfig.needNum);
		// Money is granted as an item under MONEY_NO.
		PlayManager.instance.addItem (ConstManager.MONEY_NO, countConfig.buyNum, this);
		PlayManager.instance.moneyBuyCount ++;
		setTili ();
		setMoneyAndDimonds ();
	}
	
	
	public void setTili() {
		TeamExpConfig config = PlayManager.instance.getTeamExpConfig ();
		VipConfig vipConfig = PlayManager.instance.getVipConfig ();
		// The maximum is the level's tiliMax plus the VIP tiliAdd: with 120 and 20, a player with
		// 85 tili sees 85/140.
		int maxTili = config.tiliMax + vipConfig.tiliAdd;
		tiliText.text = PlayManager.instance.tili + "/" + maxTili;
	}
	
	public void setMoneyAndDimonds() {
		diamondsText.text = PlayManager.instance.getDiamonds ().ToString ();
		moneyText.text = PlayManager.instance.getMoeny ().ToString ();
	}
	
	public override void show() {
		// Unlike the other pages, show does not reorder siblings, so the bar keeps its place in
		// the hierarchy.
		page.SetActive (true);		
	}
	
	public override void close() {
		page.SetActive (false);
	}
}
