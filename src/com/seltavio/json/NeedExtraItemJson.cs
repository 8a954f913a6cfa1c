/*
 * Pairs an item number with an item count as settable properties.
 */
using UnityEngine;

namespace com.seltavio.json
{
	public class NeedExtraItemJson
	{
		public NeedExtraItemJson() {}
		public int ItemNo { get; set; }
		public int ItemCount { get; set; }
	}
}
