/*
 * Pairs a skill number with its level as settable properties.
 */
using UnityEngine;

namespace com.seltavio.json
{
	public class HeroSkillJson
	{
		public HeroSkillJson() {}
		public int SkillNo { get; set; }
		public int Level { get; set; }
	}
}
