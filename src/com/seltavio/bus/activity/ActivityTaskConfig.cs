using com.seltavio.kernel;

namespace com.seltavio.bus.activity
{
	/// <summary>
    /// 任务类活动配置表.
	/// </summary>
	public class ActivityTaskConfig
	{
		/// <summary>
	    /// 活动ID.
		/// </summary>
		public int activityId;
		/// <summary>
	    /// 完成条件.
		/// </summary>
		public string need;
		/// <summary>
	    /// 任务奖励.
		/// </summary>
		public string reward;
	}
}
