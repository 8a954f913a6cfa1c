/*
 * Shows the team's rank, level, experience, stat bonuses and six rank equipment slots, and drives
 * two server requests: ranking up and wearing a slot's equipment. setTeamInfo redraws everything
 * from PlayManager state, and both network callbacks update that state before calling it. Worn
 * slots are kept as a list of 1-based slot indices in PlayManager.equipInfo, read through
 * getEquipInfoJson; ranking up clears it. equipClick records curEquipIndx, wearEquipClick sends
 * it, and wearEquipCallBack appends it, so the selection must not change between request and
 * reply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.seltavio.bus.item;
using com.seltavio.bus.user;
using com.seltavio.json;
using com.seltavio.bus.equip;
using com.seltavio.kernel;

public class TeamPage : BasePage {

	public Text rankNameText;
	/// <summary>
	/// Slot objects Equip1 to Equip6, stored at indices 0 to 5.
	/// </summary>
	public GameObject[] equips;
	public Text lvText;
	public Text rankText;
	public Text expText;
	public Text nickNameText;
	public Text atkText;
	public Text hpText;
	public Text atkspdText;
	public Text atkupText;
	public Text hpupText;
	public Text atkspdupText;
	public GameObject equipView;
	public Text equipName;
	public Image equipIcon;
	public Text hadText;
	public Text desText;
	public Button wearBtn;
	/// <summary>
	/// 1-based index of the slot last clicked, shared by equipClick, the wear request and its
	/// callback.
	/// </summary>
	public int curEquipIndx;


	public ItemConfigDao itemConfigDao = UIManager.findConfigDao<ItemConfigDao>();
	public EquipConfigDao equipConfigDao = UIManager.findConfigDao<EquipConfigDao> ();

	public TeamPage(GameObject page, UIManager uiManager) {
		this.page = page;
		this.uiManager = uiManager;
		rankNameText = findChild ("DetailPanel", "EquipTitle", "Text").GetComponent<Text>();
		equips = new GameObject[6];
		// The loop runs from 1 to 6 to match the child names and subtracts one for the array
		// index.
		for (int i = 1; i <= 6; i++) {
			equips [i - 1] = findChild ("DetailPanel", "EquipPanel", "Equip" + i);
			
			Button equipBtn = equips[i - 1].GetComponent<Button>();
		}
		lvText = findChild ("DetailPanel", "InfoPanel", "lv").GetComponent<Text>();
		rankText = findChild ("DetailPanel", "InfoPanel", "rank").GetComponent<Text>();
		expText = findChild ("DetailPanel", "InfoPanel", "exp").GetComponent<Text>();
		nickNameText = findChild ("DetailPanel", "InfoPanel", "nickname").GetComponent<Text>();
		atkText = findChild ("DetailPanel", "InfoPanel", "atkAdd").GetComponent<Text>();
		hpText = findChild ("DetailPanel", "InfoPanel", "hpAdd").GetComponent<Text>();
		atkspdText = findChild ("DetailPanel", "InfoPanel", "atkspdAdd").GetComponent<Text>();
		atkupText = findChild ("DetailPanel", "InfoPanel", "atkPerAdd").GetComponent<Text>();
		hpupText = findChild ("DetailPanel", "InfoPanel", "hpspdPerAdd").GetComponent<Text>();
		atkspdupText = findChild ("DetailPanel", "InfoPanel", "atkspdPerAdd").GetComponent<Text>();

		equipView = findChild ("EquipView");
		equipName = findChild ("EquipView", "Equip", "ItemName").GetComponent<Text>();
		equipIcon = findChild ("EquipView", "Equip", "ItemIcon").GetComponent<Image>();
		hadText = findChild ("EquipView", "Equip", "HavingText").GetComponent<Text>();
		desText = findChild ("EquipView", "Equip", "Description", "Text").GetComponent<Text>();
		wearBtn = findChild ("EquipView", "Equip", "Btn").GetComponent<Button>();
		Button btnClose = findChild ("DetailPanel", "CloseBtn").GetComponent<Button>();
		Button btnRank = findChild ("DetailPanel", "RankUpBtn").GetComponent<Button>();
		wearBtn.onClick.AddListener (() => {wearEquipClick();});
		btnRank.onClick.AddListener (() => {rankUpClick();});
	}
	
	/// <summary>
	/// Prices the rank-up from the current rank's extraInfo and asks for confirmation; when
	/// getNextTeamRankConfig returns null, only an error is shown.
	/// </summary>
	public void rankUpClick() {
		TeamRankConfig rankConfig = PlayManager.instance.getTeamRankConfig ();
		TeamRankConfig nextRankConfig = PlayManager.instance.getNextTeamRankConfig ();
		if (nextRankConfig != null) {
			ConfirmPage page = uiManager.findPages<ConfirmPage> ();
			String cost = page.getItemCost(rankConfig.extraInfo);
			String msg = string.Format (PlayManager.instance.getStringValue ("rank_up_confirm"), cost);
			page.showConfirm (msg, () => {ConfirmRankUp ();});
		} else {
			showErrMsg ("rank max");
		}
	}
	
	public void ConfirmRankUp() {
		List<Message> list = new List<Message>();
		Message message = new Message ();	
		// Request payload: command, current ticks, user id, then fixed zero fields; the other
		// requests in these pages start with the same layout.
		message.data = new object[]{MsgCmd.RANK_UP_CMD, DateTime.Now.Ticks, PlayManager.instance.userId, 0, 0L, 0};
		list.Add (message);
		NetManager.sendMsg (list, new MsgCallBack (rankUpCallBack));
		ConfirmPage page = uiManager.findPages<ConfirmPage> ();
		// The confirm dialog closes right after sending, before any reply arrives.
		page.close ();
	}
	
	public void rankUpCallBack(List<Message> msgs) {
		// Closed before the reply is checked, so the mask also goes away on errors.
		ConnectMask mask = uiManager.findPages<ConnectMask> ();
		mask.close ();
		Message retMsg = msgs [0];
		if (retMsg.errorCode != 0) {
			showErrMsg (retMsg.errorCode);
			return;
		}
		// Costs are read from the rank config before rank is incremented, using the same extraInfo
		// that rankUpClick priced.
		TeamRankConfig rankConfig = PlayManager.instance.getTeamRankConfig ();
		NeedExtraListJson json = Utils.json2object<NeedExtraListJson> (rankConfig.extraInfo);
		for (int i = 0; i < json.list.Count; i ++) {
			NeedExtraItemJson item = json.list[i];
			PlayManager.instance.costItem (item.ItemNo, item.ItemCount);
		}
		// Refreshes the top bar so the spent currency shows at once.
		TopMenu topmenu = uiManager.findPages<TopMenu> ();
		topmenu.setMoneyAndDimonds ();
		PlayManager.instance.rank++;
		// Clearing equipInfo leaves no slot worn, so all six slots render dimmed after the
		// rank-up.
		PlayManager.instance.equipInfo = string.Empty;
		setTeamInfo ();
	}

	public void wearEquipClick() {
		List<Message> list = new List<Message>();
		Message message = new Message ();	
		// Same payload as the rank-up request, with the selected slot appended at index 6.
		message.data = new object[]{MsgCmd.WEAR_EQUIP_CMD, DateTime.Now.Ticks, PlayManager.instance.userId, 0, 0L, 0, curEquipIndx};
		list.Add (message);
		NetManager.sendMsg (list, new MsgCallBack (wearEquipCallBack));
	}

	public void wearEquipCallBack(List<Message> msgs) {
		ConnectMask mask = uiManager.findPages<ConnectMask> ();
		mask.close ();
		Message retMsg = msgs [0];
		if (retMsg.errorCode != 0) {
			showErrMsg (retMsg.errorCode);
			return;
		}
		// The reply carries the consumed item number at data index 6, and one of that item is
		// removed from the local inventory.
		int itemNo = (int)(retMsg.data[6]);
		PlayManager.instance.costItem (itemNo, 1);
		EquipInfoJson json = PlayManager.instance.getEquipInfoJson ();
		// Records the slot as worn using curEquipIndx at reply time, then saves the list back as
		// JSON.
		json.list.Add(curEquipIndx);
		PlayManager.instance.equipInfo = Utils.object2json (json);
		setTeamInfo ();
		equipView.SetActive (false);
	}

	public void setTeamInfo() {
		TeamRankConfig config = PlayManager.instance.getTeamRankConfig ();
		rankNameText.text = config.rankName;

		TeamExpConfig expConfig = PlayManager.instance.getTeamExpConfig ();
		lvText.text = expConfig.level.ToString ();
		rankText.text = config.rank.ToString ();
		FightInfoJson fightJson = PlayManager.instance.getTeamFightAdd();
		atkText.text = fightJson.atk.ToString ();
		hpText.text = fightJson.hp.ToString ();
		atkspdText.text = fightJson.atkspd.ToString ();
		
		atkupText.text = fightJson.atkPer.ToString ();
		hpupText.text = fightJson.hpPer.ToString ();
		atkspdupText.text = fightJson.atkspdPer.ToString ();
		// Experience is shown as progress within the current level: exp 150 with expL 100 and expH
		// 300 gives 50/200.
		expText.text = (PlayManager.instance.exp - expConfig.expL).ToString () + "/"  + (expConfig.expH - expConfig.expL).ToString ();
		nickNameText.text = PlayManager.instance.nickName;
		for (int i = 0; i < equips.Length; i++) {
			// Slot configs are numbered from 1, while the array is numbered from 0.
			TeamRankEquipConfig rankEqupConfig = PlayManager.instance.getTeamRankEquipConfig(i + 1);
			ItemConfig itemConfig = itemConfigDao.findByRealNo(ConstManager.EQUIP_ITEM_TYPE, rankEqupConfig.equipNo);
			GameObject equipGo = equips[i];
			Button button = equipGo.GetComponent<Button>();
			Text text = equipGo.transform.FindChild ("Text").GetComponent<Text>();
			button.image.sprite = Utils.fromPath (itemConfig.img);
			text.text = itemConfig.itemName;
			// Every slot starts dimmed to alpha 0.38; the second loop then turns the worn slots
			// white.
			button.image.color = new Color (1, 1, 1, 0.38f);
			// Removing old listeners keeps repeated refreshes from stacking duplicate click
			// handlers.
			button.onClick.RemoveAllListeners();
			// rankEqupConfig is declared inside the loop, so each closure keeps its own slot's
			// equipIndex.
			button.onClick.AddListener (() => {equipClick (rankEqupConfig.equipIndex);});
		}
		EquipInfoJson json = PlayManager.instance.getEquipInfoJson ();
		for (int i = 0; i< json.list.Count; i++) {
			int equipIndx = json.list[i];
			// Stored indices are 1-based, hence the -1.
			GameObject equipGo = equips[equipIndx - 1];
			Button button = equipGo.GetComponent<Button>();
			button.image.color = Color.white;
		}
	}

	public void equipClick(int equipIndx) {
		// Set before the worn check, so clicking a worn slot still changes the selection.
		curEquipIndx = equipIndx;
		EquipInfoJson json = PlayManager.instance.getEquipInfoJson ();
		for (int i = 0; i< json.list.Count; i++) {
			int index = json.list[i];
			// Slots that are already worn ignore the click.
			if (equipIndx == index) {return;}
		}	
		TeamRankEquipConfig rankEqupConfig = PlayManager.instance.getTeamRankEquipConfig(equipIndx);
		ItemConfig itemConfig = itemConfigDao.findByRealNo(ConstManager.EQUIP_ITEM_TYPE, rankEqupConfig.equipNo);
	
		// With the item in the inventory, the wear view opens; otherwise the compose page opens
		// for that item.
		if (PlayManager.instance.haveItem(itemConfig.itemNo)) {
			setEquipView (itemConfig.itemNo);
			equipView.SetActive (true);			
		} else {
			ComposePage page = uiManager.findPages<ComposePage>();
			page.setPage(itemConfig.itemNo);
			page.show();
		}
		
	}

	public void setEquipView(int itemNo) {
		ItemConfig itemConfig = itemConfigDao.findByNo(itemNo);
		// itemTabel is indexed by item number; when called from equipClick, haveItem has already
		// returned true for this item.
		int count = (int)PlayManager.instance.itemTabel[itemNo];
		hadText.text = String.Format (PlayManager.instance.getStringValue ("had_item_text"), count);
		equipIcon.sprite = Utils.fromPath(itemConfig.img);
		equipName.text = itemConfig.itemName;
		desText.text = textLine (itemConfig.description);
	}

	public override void show() {
		// Moved last among its siblings so it draws above the other pages.
		page.transform.SetAsLastSibling();
		page.SetActive (true);	
	}
}
