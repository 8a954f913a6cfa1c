/*
 * Displays heroes the player has just obtained, one at a time, and grants soul items for copies
 * beyond the first. showNewHero draws a hero and adds it to the roster when it is not yet in
 * heroTabel. It pays out souls for the remaining copies and pushes a NewInfo onto newInfos, whose
 * last entry is the one on screen. The button calls showNext, which pops that entry and redraws
 * the one below it through showAgain; showAgain repeats the drawing and text but grants nothing.
 * The page is hidden once the stack is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.seltavio.bus.hero;
using com.seltavio.bus.item;
using com.seltavio.json;
using com.seltavio.kernel;

public class NewHeroPage : BasePage {

	public Image heroImg;
	public Text heroName;
	public GameObject starListPanel;
	public Text havingText;
	/// <summary>
	/// Stack of heroes waiting to be shown; the last element is the one on screen, and its add flag
	/// lets showAgain recompute the same copy count without granting anything again.
	/// </summary>
	public List<NewInfo> newInfos = new List<NewInfo> ();

	/// <summary>
	/// Config lookups are fetched once, when the page object is built.
	/// </summary>
	public HeroConfigDao heroConfigDao = UIManager.findConfigDao<HeroConfigDao> ();
	public HeroSkillConfigDao heroSkillConfigDao = UIManager.findConfigDao<HeroSkillConfigDao> ();
	public HeroStarConfigDao heroStarConfigDao = UIManager.findConfigDao<HeroStarConfigDao> ();
	public ItemConfigDao itemConfigDao = UIManager.findConfigDao<ItemConfigDao> ();

	public NewHeroPage(GameObject page, UIManager uiManager) {
		this.page = page;
		this.uiManager = uiManager;
		heroImg = findChild ("HeroImg").GetComponent<Image> ();
		heroName = findChild ("HeroImg", "HeroName").GetComponent<Text> ();
		starListPanel = findChild ("HeroImg", "StarList");
		havingText = findChild ("havivng").GetComponent<Text> ();
		Button btnNext = findChild ("Button").GetComponent<Button> ();
		btnNext.onClick.AddListener(() => { showNext();});
	}


	public void showNext() {
		// Guards a click when nothing is queued, so RemoveAt is never called with -1.
		if (newInfos.Count == 0) {
			page.SetActive(false);
			return;
		}
		// Drops the entry currently on screen; the previous entry, if any, becomes the top and is
		// redrawn.
		newInfos.RemoveAt (newInfos.Count - 1);
		if (newInfos.Count == 0) {
			page.SetActive(false);
		} else {
			NewInfo info = newInfos [newInfos.Count - 1];
			showAgain (info.heroNo, info.count, info.add);
		}
	}


	public void showAgain(int heroNo, int count, bool add) {
		// Moving the page to the end of its parent's children draws it over its sibling pages.
		page.transform.SetAsLastSibling ();
		page.SetActive (true);
		HeroConfig config = heroConfigDao.findByNo (heroNo);
		heroImg.sprite = Utils.fromPath (config.bigImg);
		heroName.text = config.heroName;

		// Object.Destroy takes effect at the end of the frame, so childCount stays fixed during
		// this loop and every old star is reached by index.
		for (int i = 0; i < starListPanel.transform.childCount; i++) {
			GameObject go1 = starListPanel.transform.GetChild (i).gameObject;
			GameObject.Destroy (go1);
		}
		// One star image per star level in the hero config, parented without keeping world
		// position so it lays out inside the panel.
		for (int i = 0; i < config.star; i++) {
			GameObject go = new GameObject ("star");
			go.AddComponent<Image> ();
			Image image = go.GetComponent<Image> ();
			image.sprite = Utils.fromPath (ConstManager.STAR_PATH);
			go.transform.SetParent (starListPanel.transform, false);
		}	
		// Subtracts the copy that became the hero itself, matching the count showNewHero
		// displayed; with count 1 and add true the text is hidden.
		int newCount = count;
		if (add) {
			newCount --;
		}
		if (newCount == 0) {
			havingText.gameObject.SetActive (false);
		} else {
			ItemConfig itemConfig = itemConfigDao.findByRealNo (ConstManager.HERO_SOUL_ITEM_TYPE, heroNo);
			int s = 0;
			HeroStarConfig starConfig = heroStarConfigDao.findByNoAndStar (config.heroNo, config.star);
			// Each extra copy is worth half the star config's soulNum, rounded down by integer
			// division: soulNum 7 and three copies give 3 + 3 + 3 = 9.
			for (int i = 0; i < newCount; i++) {
				s += starConfig.soulNum / 2;
			} 			
			havingText.text = string.Format (PlayManager.instance.getStringValue ("had_hero"), config.heroName, newCount, config.star, s);
			havingText.gameObject.SetActive (true);
		}
	}

	public void showNewHero(int heroNo, int count) {
		page.transform.SetAsLastSibling ();
		page.SetActive (true);
		NewInfo newInfo = new NewInfo ();
		newInfo.heroNo = heroNo;
		newInfo.count = count;
		newInfo.add = false;
		HeroConfig config = heroConfigDao.findByNo (heroNo);
		heroImg.sprite = Utils.fromPath (config.bigImg);
		heroName.text = config.heroName;

		for (int i = 0; i < starListPanel.transform.childCount; i++) {
			GameObject go1 = starListPanel.transform.GetChild (i).gameObject;
			GameObject.Destroy (go1);
		}
		for (int i = 0; i < config.star; i++) {
			GameObject go = new GameObject ("star");
			go.AddComponent<Image> ();
			Image image = go.GetComponent<Image> ();
			image.sprite = Utils.fromPath (ConstManager.STAR_PATH);
			go.transform.SetParent (starListPanel.transform, false);
		}



		int newCount = count;
		// A hero missing from heroTabel is created from the first copy, and only the remaining
		// copies turn into souls.
		if (!PlayManager.instance.heroTabel.Contains (heroNo)) {
			addNewHero (heroNo);
			newCount --;
			newInfo.add = true;
		}
		// Pushed after the add flag is settled, so a later showAgain reproduces the same copy
		// count.
		newInfos.Add (newInfo);
		if (newCount == 0) {
			havingText.gameObject.SetActive (false);
		} else {
			ItemConfig itemConfig = itemConfigDao.findByRealNo (ConstManager.HERO_SOUL_ITEM_TYPE, heroNo);
			int s = 0;
			HeroStarConfig starConfig = heroStarConfigDao.findByNoAndStar (config.heroNo, config.star);
			for (int i = 0; i < newCount; i++) {
				s += starConfig.soulNum / 2;
			} 
			// Unlike showAgain, this path credits the souls, so each call grants them once.
			PlayManager.instance.addItem (itemConfig.itemNo, s, this);
			havingText.text = string.Format (PlayManager.instance.getStringValue ("had_hero"), config.heroName, newCount, config.star, s);
			havingText.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Registers a hero at its configured star with all of its level-1 skills, serialized as a
	/// HeroSkillListJson string and passed to addHero along with 0L. It is static and reads its
	/// DAOs through UIManager instead of the instance fields, so it needs no page instance.
	/// </summary>
	public static void addNewHero(int heroNo) {
		HeroConfig config = UIManager.findConfigDao<HeroConfigDao> ().findByNo (heroNo);
		HeroSkillListJson json = new HeroSkillListJson ();
		json.list = new List<HeroSkillJson> ();
		List<HeroSkillConfig> list = UIManager.findConfigDao<HeroSkillConfigDao> ().findByHeroNoAndLevel (heroNo, 1);
		for (int i = 0; i < list.Count; i++) {
			HeroSkillConfig skillConfig = list[i];
			HeroSkillJson heroSkillJson = new HeroSkillJson ();
			heroSkillJson.Level = skillConfig.level;
			heroSkillJson.SkillNo = skillConfig.skillNo;
			json.list.Add (heroSkillJson);
		}
		PlayManager.instance.addHero (heroNo, config.star, 0L, Utils.object2json (json));
	}
}
