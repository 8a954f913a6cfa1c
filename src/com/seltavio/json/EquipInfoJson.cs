/*
 * Holds a list of integers as a settable property with a parameterless constructor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.seltavio.json
{
	public class EquipInfoJson
	{
		public EquipInfoJson() {}
		public List<int> list { get; set; }
	}
}
