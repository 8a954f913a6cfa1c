using System;
using com.seltavio.kernel;
using SimpleJson;
using com.seltavio.main.equip;
using com.seltavio.main.person;
using com.seltavio.main;
using com.seltavio.bus.team;
using com.seltavio.bus.wizard;
using com.seltavio.bus.enemy;
using com.seltavio.bus.battle;
using com.seltavio.bus.weapon;
using com.seltavio.bus.weapon;
using com.seltavio.bus.item;
using com.seltavio.bus.store;
using com.seltavio.bus.chat;
using com.seltavio.bus.task;
using com.seltavio.bus.rank;
using com.seltavio.bus.completetask;
using com.seltavio.bus.mail;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class NewInfo
{
    public int heroNo;
    public int count;
    public Boolean add;
}
