/*
 * Looks up one effect row by the table's first field through loadByKey, or null.
 */
using com.seltavio.kernel;

namespace com.seltavio.bus.adventure
{
	/// <summary>
	/// 技能类型配置表数据访问.
	/// </summary>
	public class EffectConfigDao : BaseConfigDao<EffectConfig>
	{
		
		public EffectConfig findByNo(int effNo)
		{
			return loadByKey(effNo);
		}
		

	}
}
