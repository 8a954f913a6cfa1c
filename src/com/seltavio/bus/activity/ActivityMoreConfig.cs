using com.seltavio.kernel;

namespace com.seltavio.bus.activity
{
	/// <summary>
    /// 更多活动配置.
	/// </summary>
	public class ActivityMoreConfig
	{
		/// <summary>
	    /// 子活动ID.
		/// </summary>
		public int activityId;
		/// <summary>
	    /// 活动详情.
		/// </summary>
		public string detail;
		/// <summary>
	    /// 任务条件.
		/// </summary>
		public string need;
		/// <summary>
	    /// 任务奖励.
		/// </summary>
		public string reward;
		/// <summary>
	    /// 领取时间间隔.
		/// </summary>
		public string resetTime;
		/// <summary>
	    /// 是否充值活动(0:否 1:是).
		/// </summary>
		public int isCharge;
	}
}
