/*
 * Wraps a list of HeroSkillJson entries in one settable property.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.seltavio.json
{
	public class HeroSkillListJson
	{
		public HeroSkillListJson() {}
		public List<HeroSkillJson> list { get; set; }
	}
}
