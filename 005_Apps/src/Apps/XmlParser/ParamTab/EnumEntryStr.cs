/*
 * Wraps an enum entry node for data binding. Plain public fields hold the entry's name, namespace,
 * value, display name, description, visibility and child entries. Properties with an "A" suffix
 * expose those fields to bindings. Only NameA, IsVisibleA, NameSpaceA and ValueA raise
 * PropertyChanged. DisplayNameALang looks up localized text on each read.
 */
using Apps.Localization;
using Dorderix.Xml;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Apps.XmlParser.ParamTab
{
    #region  EnumEntryStr相关类

    /// <summary>
    /// EnumEntryStr是把一些通用字段地址转换成字符串 可以进行数据绑定
    /// </summary>
    public class EnumEntryStr : BaseNode, INotifyPropertyChanged
    {
        public ObservableCollection<object> EnumEntrysA
        {
            get { return EnumEntrys; }
            set
            {
                // The field is only replaced when a different instance is passed, and no change
                // notification is raised, so a bound view is not told about the swap.
                if (!ReferenceEquals(EnumEntrys, value))
                {
                    EnumEntrys = value;
                }
            }
        }

        public string NameA
        {
            get { return Name; }
            set
            {
                Name = value; OnPropertyChanged("NameA");
            }
        }

        public bool IsVisibleA
        {
            get { return IsVisible; }
            set
            {
                IsVisible = value; OnPropertyChanged("IsVisibleA");
            }
        }

        public string NameSpaceA
        {
            get { return NameSpace; }
            set
            {
                NameSpace = value; OnPropertyChanged("NameSpaceA");
            }
        }

        /// <summary>
        /// DescriptionA and DisplayNameA set their fields without notifying, so bindings keep
        /// showing the old text until refreshed some other way.
        /// </summary>
        public string DescriptionA
        {
            get { return Description; }
            set
            { Description = value; }
        }

        public string DisplayNameA
        {
            get { return DisplayName; }
            set
            {
                DisplayName = value;
            }
        }
        public string DisplayNameALang
        {
            // Computed on every read from DisplayName, and no PropertyChanged is raised for it, so
            // changing DisplayName does not refresh it.
            get { return AppLocalizationService.GetLang(DisplayName); }
        }

        public string ValueA
        {
            get { return Value; }
            set
            {
                Value = value;
                OnPropertyChanged("ValueA");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers pass the A-suffixed property name, so bindings match the wrapper property, not
        /// the field.
        /// </summary>
        protected virtual void OnPropertyChanged(string proName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(proName));
            }
        }

        public object ReservedProperty { get; set; }

        #region EnumEntry字段

        public string Description;
        public string DisplayName;
        /// <summary>
        /// 是否标记隐藏
        /// </summary>
        public bool IsVisible = true;
        /// <summary>
        /// 枚举项名
        /// </summary>
        [XmlMarkAttribute(true)]
        public string Name;
        /// <summary>
        /// 命名空间
        /// </summary>
        [XmlMarkAttribute(true)]
        public string NameSpace;
        public String Value;
        public ObservableCollection<object> EnumEntrys;
        #endregion

        #region 方法
        public override string ToString()
        {
            // Returns the raw DisplayName, not the localized text, and null if it was never set.
            return DisplayName;
        }
        #endregion
    }
    #endregion
}
