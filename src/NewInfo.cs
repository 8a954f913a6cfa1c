/*
 * Holds a hero number, a count and an add flag.
 */
using System;
using com.seltavio.kernel;
using com.seltavio.bus.item;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class NewInfo
{
    public int heroNo;
    public int count;
    public Boolean add;
}
