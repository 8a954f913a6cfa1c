using com.seltavio.kernel;

namespace com.seltavio.bus.adventure
{
	/// <summary>
    /// 奖励信息配置表.
	/// </summary>
	public class DropInfoConfig
	{
		/// <summary>
	    /// 掉落序号.
		/// </summary>
		public int dropNo;
		/// <summary>
	    /// 奖励信息.
		/// </summary>
		public string dropInfo;
		/// <summary>
	    /// 最大掉落个数.
		/// </summary>
		public int max;
		/// <summary>
	    /// 最小掉落个数.
		/// </summary>
		public int min;
	}
}
