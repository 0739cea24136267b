using System.Windows.Forms;

namespace pelretix.Apps.TrashKeeperTray
{
    /// <summary>
    /// スケジュール種別
    /// </summary>
    enum ScheduleType
    {
        /// <summary>
        /// 毎日
        /// </summary>
        Daily,
        /// <summary>
        /// 毎週
        /// </summary>
        Weekly,
        /// <summary>
        /// 毎月
        /// </summary>
        Monthly,
    }
}
