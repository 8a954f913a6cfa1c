/*
 * Finds adventure task rows loaded by the base class, either every row of a chapter through query
 * or one row by task number through loadByKey.
 */
using System.Collections.Generic;
using com.seltavio.kernel;

namespace com.seltavio.bus.adventure
{
	/// <summary>
	/// 冒险任务配置表数据访问.
	/// </summary>
	public class AdventureConfigDao : BaseConfigDao<AdventureConfig>
	{
		
		public List<AdventureConfig> findByChapterNo(int chapterNo)
		{
			// For chapter 3 this runs the query "chapterNo = 3"; no match gives an empty list.
			List<AdventureConfig> configList = query("chapterNo = "+chapterNo);
			return configList;
		}
		
		public AdventureConfig findByTaskNo(int taskNo)
		{
			return loadByKey(taskNo);
		}
		

	}
}
