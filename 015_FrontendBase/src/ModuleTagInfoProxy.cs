/*
 * Wraps a VmModule in an object that raises PropertyChanged when its display name, configuration
 * flag or group changes, so bound views can refresh. The name and flag are copied from the module
 * when the proxy is built, and Group is set by whoever creates the proxy.
 */
using System.ComponentModel;
using VM.Core;

namespace Frontend.Base
{
    public class ModuleTagInfoProxy : INotifyPropertyChanged
    {
        /// <summary>
        /// The module's FullName and ConfigAvailable are copied once here, so later changes go
        /// through the setters below.
        /// </summary>
        public ModuleTagInfoProxy(VmModule module)
        {
            ModuleTagInfo = module;
            DisplayName = module.FullName;
            ConfigAvailable = module.ConfigAvailable;
        }

        /// <summary>
        /// 是否全局
        /// </summary>
        public bool IsGlobal { get; set; }

        private bool _configAvailable;
        public bool ConfigAvailable {
            get { return _configAvailable; }
            set {
                // An unchanged value returns early, so no PropertyChanged event is raised for it;
                // DisplayName and Group follow the same rule.
                if (_configAvailable == value)
                    return;
                _configAvailable = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ConfigAvailable"));
            }
        }

        /// <summary>
        /// This is a public field, so reassigning it raises no change notification.
        /// </summary>
        public VmModule ModuleTagInfo;

        private string _display;
        public string DisplayName {
            get { return _display; }
            set
            {
                if (_display == value)
                    return;
                _display = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayName"));
            }
        }

        private string _group;
        public string Group
        {
            get { return _group; }
            set
            {
                if (_group == value)
                    return;
                _group = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Group"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
