/*
 * Looks up one drop row by dropNo through the base class key lookup, returning null when absent.
 */
using com.seltavio.kernel;

namespace com.seltavio.bus.adventure
{
	/// <summary>
	/// 奖励信息配置表数据访问.
	/// </summary>
	public class DropInfoConfigDao : BaseConfigDao<DropInfoConfig>
	{
		
		public DropInfoConfig findByNo(int dropNo)
		{
			return loadByKey(dropNo);
		}
		

	}
}
