using com.seltavio.kernel;

namespace com.seltavio.bus.adventure
{
	/// <summary>
    /// 冒险任务配置表.
	/// </summary>
	public class AdventureConfig
	{
		/// <summary>
	    /// 任务号.
		/// </summary>
		public int taskNo;
		/// <summary>
	    /// 章节序号.
		/// </summary>
		public int chapterNo;
		/// <summary>
	    /// 怪物列表.
		/// </summary>
		public string monsterList;
		/// <summary>
	    /// 奖励掉落列表.
		/// </summary>
		public string dropList;
		/// <summary>
	    /// 体力.
		/// </summary>
		public int tili;
		/// <summary>
	    /// 关卡BUFF列表.
		/// </summary>
		public string buffs;
		/// <summary>
	    /// BUFF参数.
		/// </summary>
		public string buffArgs;
		/// <summary>
	    /// 通关后就不再出现的天数(0.永久).
		/// </summary>
		public int dayCount;
		/// <summary>
	    /// 扫荡额外消耗列表.
		/// </summary>
		public string sweepNeedExtra;
		/// <summary>
	    /// 增加的经验值.
		/// </summary>
		public long expAdd;
		/// <summary>
	    /// 增加的英雄经验值.
		/// </summary>
		public int heroExpAdd;
		/// <summary>
	    /// 推荐等级.
		/// </summary>
		public int level;
		/// <summary>
	    /// 前置任务号.
		/// </summary>
		public int preTaskNo;
		/// <summary>
	    /// 任务名称.
		/// </summary>
		public string taskName;
		/// <summary>
	    /// 任务描述.
		/// </summary>
		public string taskDes;
		/// <summary>
	    /// 动画脚本.
		/// </summary>
		public string asb;
	}
}
