using com.seltavio.kernel;

namespace com.seltavio.bus.activity
{
	/// <summary>
    /// 签到类活动配置表.
	/// </summary>
	public class ActivityDayConfig
	{
		/// <summary>
	    /// 活动ID.
		/// </summary>
		public int activityId;
		/// <summary>
	    /// 开始时间.
		/// </summary>
		public string startTime;
		/// <summary>
	    /// 结束时间.
		/// </summary>
		public string endTime;
		/// <summary>
	    /// 领取时间间隔.
		/// </summary>
		public string resetTime;
		/// <summary>
	    /// 签到类型.
		/// </summary>
		public int type;
		/// <summary>
	    /// 签到领取条件.
		/// </summary>
		public string need;
		/// <summary>
	    /// 补签条件.
		/// </summary>
		public string reward;
	}
}
