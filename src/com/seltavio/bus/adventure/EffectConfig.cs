using com.seltavio.kernel;

namespace com.seltavio.bus.adventure
{
	/// <summary>
    /// 技能类型配置表.
	/// </summary>
	public class EffectConfig
	{
		/// <summary>
	    /// 技能id.
		/// </summary>
		public int effectId;
		/// <summary>
	    /// 技能类型.
		/// </summary>
		public string effectType;
		/// <summary>
	    /// 技能参数.
		/// </summary>
		public string args;
		/// <summary>
	    /// 技能描述.
		/// </summary>
		public string description;
		/// <summary>
	    /// 协议号.
		/// </summary>
		public string asbs;
	}
}
