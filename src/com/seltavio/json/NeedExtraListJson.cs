/*
 * Wraps a list of NeedExtraItemJson entries in one settable property.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.seltavio.json
{
	public class NeedExtraListJson
	{
		public NeedExtraListJson() {}
		public List<NeedExtraItemJson> list { get; set; }
	}
}
