/*
 * One row of a picked module's display-item list. GetModuleDisplayList_FrontDisplayOperation sets
 * Source to the display object, Owner to the module showing it and Requester to the module owning
 * the tab. IsDisplayA passes each toggle on to SaveImageHelper.SetSaveStatus.
 */
using Apps.Interface;
using Apps.XmlParser.ParamTab;
using Dorderix.Xml;
using System;
using System.ComponentModel;

namespace Apps.XmlParser.ParamTab
{
    public class FrontDisplayItem : BaseNode , INotifyPropertyChanged , IOwner
    {
        private object source;
        public object Source
        {
            get
            {
                return source;
            }
            set
            {
                if (source != value)
                {
                    source = value;
                    OnPropertyChanged("Source");
                }
            }
        }

        private object requester;
        public object Requester
        {
            get
            {
                return requester;
            }
            set
            {
                if (requester != value)
                {
                    requester = value;
                    OnPropertyChanged("Requester");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string proName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(proName));
            }
        }

        /// <summary>
        /// Initialisers set this field directly, which fixes the starting state without calling
        /// SaveImageHelper.
        /// </summary>
        public bool IsDisplay = true;
        public bool IsDisplayA
        {
            get
            {
                return IsDisplay;
            }

            set
            {
                if (IsDisplay != value)
                {
                    // Without Source or Requester, the flag is forced to false and no change
                    // notification is raised.
                    if (Source == null || Requester == null)
                    {
                        IsDisplay = false;
                    }
                    else
                    {
                        // SetSaveStatus runs before the field and the notification change, so if
                        // it throws, the flag keeps its old value.
                        if (value == true)
                        {
                           SaveImageCs.SaveImageHelper.SetSaveStatus( Source as Apps.XmlParser.Object, Requester as VM.Core.VmModule, Owner as VM.Core.VmModule, true);
                        }
                        else
                        {
                            SaveImageCs.SaveImageHelper.SetSaveStatus(Source as Apps.XmlParser.Object, Requester as VM.Core.VmModule, Owner as VM.Core.VmModule, false);
                        }
                        IsDisplay = value;
                        OnPropertyChanged("IsDisplayA");
                    }
                }
            }
        }

        private object _Owner;
        /// <summary>
        /// Unlike Source and Requester, Owner raises no change notification.
        /// </summary>
        public object Owner
        {
            get
            {
                return _Owner;
            }

            set
            {
                _Owner = value;
            }
        }
    }
}
