/*
 * Defines shared integer and path constants. Codes in different groups reuse the same small values
 * (0 is a diamond index, the hero item type, the team-exp effect and the tili count index), so a
 * value is meaningful only within its group.
 */
using UnityEngine;

public class ConstManager{
	public const string STAR_PATH = "comImg/star.png";
	public const int DIAMONDS_NO = 0;
	public const int MONEY_NO = 1;
	
	/// <summary>
	/// The item type codes run contiguously from 0 to 5; code that switches on them should treat
	/// any value outside 0–5 as unknown.
	/// </summary>
	public const int HERO_ITEM_TYPE = 0;
	public const int HERO_SOUL_ITEM_TYPE= 1;
	public const int EQUIP_ITEM_TYPE = 2;
	public const int CONSUME_ITEM_TYPE = 3;
	public const int FRAG_ITEM_TYPE = 4;
	public const int MONEY_ITEM_TYPE = 5;

	public const int CONSUME_EFF_TEAM_EXP_ADD = 0;
	public const int CONSUME_EFF_TILI_ADD = 1;
	public const int CONSUME_EFF_ITEM_ADD = 2;
	public const int CONSUME_EFF_HERO_EXP_ADD = 3;
	
	public const int TILI_COUNT_NO = 0;
	public const int MONEY_COUNT_NO = 1;
	public const int SWEEP_COUNT_NO = 2;
	
	public const int EQUIP_LEVEL_NOT_ENOUGH = 10402;
}
