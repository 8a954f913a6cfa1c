using com.seltavio.kernel;

namespace com.seltavio.bus.adventure
{
	/// <summary>
    /// 英雄配置表.
	/// </summary>
	public class MonsterConfig
	{
		/// <summary>
	    /// 怪物编号.
		/// </summary>
		public int monsterNo;
		/// <summary>
	    /// 英雄编号.
		/// </summary>
		public int heroNo;
		/// <summary>
	    /// 英雄等级.
		/// </summary>
		public int level;
		/// <summary>
	    /// 当前星级.
		/// </summary>
		public int star;
		/// <summary>
	    /// 技能信息.
		/// </summary>
		public string skillInfo;
		/// <summary>
	    /// 额外属性信息.
		/// </summary>
		public string extraFightInfo;
		/// <summary>
	    /// 掉落序号.
		/// </summary>
		public int dropNo;
	}
}
