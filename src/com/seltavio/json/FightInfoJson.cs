/*
 * Holds flat hp, attack and attack speed values plus their matching percentage modifiers, as
 * settable properties.
 */
using UnityEngine;

namespace com.seltavio.json
{
	public class FightInfoJson
	{
		public FightInfoJson() {}
		public int hp { get; set; }
		public int atk { get; set; }
		public double atkspd { get; set; }
		public double hpPer { get; set; }
		public double atkPer { get; set; }
		public double atkspdPer { get; set; }
	}
}
