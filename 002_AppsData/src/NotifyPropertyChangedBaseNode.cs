/*
 * An Xml node that raises PropertyChanged, so bindings to its properties see changes.
 */
using System.ComponentModel;
using Dorderix.Xml;

namespace Apps.Data
{
    /// <summary>
    /// 可通知属性变化的 Xml 节点
    /// </summary>
    public class NotifyPropertyChangedBaseNode : BaseNode, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // A node with no subscribers raises nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
