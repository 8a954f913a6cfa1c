using com.seltavio.kernel;

namespace com.seltavio.bus.adventure
{
	/// <summary>
    /// 冒险战斗波次配置表.
	/// </summary>
	public class AdventureWaveConfig
	{
		/// <summary>
	    /// 任务号.
		/// </summary>
		public int taskNo;
		/// <summary>
	    /// 波次.
		/// </summary>
		public int wave;
		/// <summary>
	    /// 召唤间隔时间.
		/// </summary>
		public int time;
		/// <summary>
	    /// 怪物列表.
		/// </summary>
		public string monsterList;
	}
}
