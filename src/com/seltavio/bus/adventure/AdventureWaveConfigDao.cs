/*
 * Returns the wave rows of one adventure task by filtering the loaded table on taskNo.
 */
using System.Collections.Generic;
using com.seltavio.kernel;

namespace com.seltavio.bus.adventure
{
	/// <summary>
	/// 冒险战斗波次配置表数据访问.
	/// </summary>
	public class AdventureWaveConfigDao : BaseConfigDao<AdventureWaveConfig>
	{
		
		public List<AdventureWaveConfig> findByNo(int taskNo)
		{
			// Each wave of the task is one row, in file order; an unknown task gives an empty
			// list.
			List<AdventureWaveConfig> configList = query("taskNo = "+taskNo);
			return configList;
		}
		

	}
}
