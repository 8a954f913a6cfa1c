/*
 * Fetches one monster row by its monster number through loadByKey, giving null when none matches.
 */
using com.seltavio.kernel;

namespace com.seltavio.bus.adventure
{
	/// <summary>
	/// 英雄配置表数据访问.
	/// </summary>
	public class MonsterConfigDao : BaseConfigDao<MonsterConfig>
	{
		
		public MonsterConfig findByNo(int monsterNo)
		{
			return loadByKey(monsterNo);
		}
		

	}
}
