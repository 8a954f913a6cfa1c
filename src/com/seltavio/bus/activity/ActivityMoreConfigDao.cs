using com.seltavio.kernel;

namespace com.seltavio.bus.activity
{
	/// <summary>
	/// 活动配置表数据访问.
	/// </summary>
	public class ActivityMoreConfigDao : BaseConfigDao<ActivityMoreConfig>
	{
	}
}
