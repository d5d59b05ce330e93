/*
 * Named group with a priority whose properties call the base class's change notification only when
 * the assigned value differs from the current one.
 */
namespace Apps.Data
{
    /// <summary>
    /// 分组信息类
    /// </summary>
    public class GroupItemInfo : NotifyPropertyChangedBaseNode
    {
        /// <summary>
        /// Public backing field; writing it directly skips the notification that the GroupName
        /// setter raises.
        /// </summary>
        public string groupName;

        /// <summary>
        /// 分组名称
        /// </summary>
        public string GroupName
        {
            get => groupName;
            set 
            {
                if (groupName != value)
                {
                    groupName = value;
                    OnPropertyChanged(nameof(GroupName));
                }
            }
        }

        /// <summary>
        /// Like groupName, a direct write here bypasses the Priority notification.
        /// </summary>
        public int priority;

        /// <summary>
        /// 优先级：数值越大优先级越高
        /// </summary>
        public int Priority
        {
            get => priority;
            set
            {
                if (priority != value)
                {
                    priority = value;
                    OnPropertyChanged(nameof(Priority));
                }
            }
        }
    }
}
