/*
 * Command numbers placed in the first data slot of a Message, as handlerTiliTimer does with
 * REFRESH_TILI_CMD. The values fall into ranges: 100xx for account and stamina, 101xx for heroes,
 * 103xx for items, 104xx for equipment, 111xx for adventures and sweeps, and 11300 and 11301 for
 * calls.
 */
using UnityEngine;

public class MsgCmd {
    public const int USER_LOGIN_CMD = 10000;
    public const int SET_NAME_CMD = 10001;
    public const int BUY_TILI_CMD = 10002;
    public const int BUY_MONEY_CMD = 10003;
    public const int REFRESH_TILI_CMD = 10004;
    public const int GET_TEAM_INFO_CMD = 10005;
    public const int RANK_UP_CMD = 10006;


    /*抽卡*/
    public const int GET_CALL_INFO_CMD = 11300;
    public const int CALL_CMD = 11301;
    public const int GET_HERO_LIST_CMD = 10100;
    public const int GET_HERO_DETAIL_CMD = 10101;
    public const int ADD_HERO_CMD = 10102;
    public const int STAR_UP_CMD = 10103;
    public const int SKILL_UP_CMD = 10104;
    public const int GET_FIRST_CMD = 10105;

    public const int GET_ITEM_LIST_CMD = 10300;
    public const int USE_ITEM_CMD = 10301;
    public const int HECHENG_ITEM_CMD = 10302;
    public const int SELL_ITEM_CMD = 10303;

    public const int GET_CHAPTER_INFO_CMD = 11100;
    public const int START_ADVENTURE_CMD = 11101;
    public const int END_ADVENTURE_CMD = 11102;
    public const int RESET_TASK_CMD = 11103;
    public const int SWEEP_CMD = 11104;
    public const int GET_ADVENTURE_INFOS_CMD = 11105;

    public const int WEAR_EQUIP_CMD = 10400;

}
