using com.seltavio.kernel;

namespace com.seltavio.bus.trial
{
    /// <summary>
    /// 试炼配置
    /// </summary>
    public class TrialConfigDao : BaseConfigDao<TrialConfig>
    {

    }

    /// <summary>
    /// 试炼任务配置
    /// </summary>
    public class TrialTaskConfigDao : BaseConfigDao<TrialTaskConfig>
    {

    }

    /// <summary>
    /// dayCount is the number of days this trial type is open.
    /// </summary>
    public class TrialConfig
    {
        /// <summary>
        /// 试炼类型
        /// </summary>
        public int type;

        /// <summary>
        /// 描述
        /// </summary>
        public string description;

        /// <summary>
        /// 开启天数
        /// </summary>
        public int dayCount;
    }

    /// <summary>
    /// Several tasks can share a trial type, and each is identified by taskNo.
    /// </summary>
    public class TrialTaskConfig
    {
        /// <summary>
        /// 试炼类型
        /// </summary>
        public int type;

        /// <summary>
        /// 任务编号
        /// </summary>
        public int taskNo;

        /// <summary>
        /// 任务素材
        /// </summary>
        public string img;
    }
}
