using com.seltavio.kernel;

namespace com.seltavio.bus.activity
{
	/// <summary>
    /// 活动配置表.
	/// </summary>
	public class ActivityConfig
	{
		/// <summary>
	    /// 活动ID.
		/// </summary>
		public int activityId;
		/// <summary>
	    /// 活动类型.
		/// </summary>
		public int type;
		/// <summary>
	    /// 对应类型的配置表id.
		/// </summary>
		public int realId;
		/// <summary>
	    /// 标题.
		/// </summary>
		public string title;
		/// <summary>
	    /// 活动图片icon.
		/// </summary>
		public string icon;
		/// <summary>
	    /// 开始条件.
		/// </summary>
		public string startNeed;
		/// <summary>
	    /// 活动开始时间.
		/// </summary>
		public string startTime;
		/// <summary>
	    /// 活动结束时间.
		/// </summary>
		public string endTime;
		/// <summary>
	    /// 活动内容描述.
		/// </summary>
		public string description;
	}
}
