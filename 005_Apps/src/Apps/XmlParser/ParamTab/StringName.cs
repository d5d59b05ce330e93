/*
 * Holds a saved-image naming mode and builds a preview name for it. The persisted Value is only
 * the mode number as text, and setting Value parses that text into NameTypeA. Each mode change
 * raises a notification for ImgName. The preview is built from a localized prefix, an optional
 * OK/NG infix read from the SaveTrigger and SaveCondition nodes of the Tab two levels up, and an
 * index or timestamp suffix, all wrapped in percent signs. InniterBusiness sets up the file-name
 * selector, and ValueChangedCommand calls SetParamUnit only when Value has changed since the last
 * send.
 */
using System;
using Apps.Localization;
using VM.Utility;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    ///     命名参数
    /// </summary>
    public class StringName : NameValueItem
    {
        public int NameType;// 记录编码模式
        public ButtonSelecter FileName; // 储存的文件名
        private string imgName = null;
        public ObservableCollection<object> EnumEntrys;// 新增保存方式
        public string DefaultValue;

        // 命名字符串校验属性
        public int Length;
        public bool IgnoreInfix;

        
        /// <summary>
        /// Mode codes kept in NameType: 0 adds an index suffix, 1 adds a timestamp, and 2 adds no
        /// suffix. Mode 2 is also the fallback when Value text cannot be parsed.
        /// </summary>
        private const int NAME_TYPE_INDEX = 0;
        private const int NAME_TYPE_TIME = 1;
        private const int NAME_TYPE_NONE = 2;




        public int NameTypeA
        {
            get
            {
                return NameType;
            }
            set
            {
                // Returning early skips a redundant notification and a rebuild of ImgName when the
                // mode is unchanged.
                if (NameType == value)
                    return;
                NameType = value;
                OnPropertyChanged("NameTypeA");
                // Assigning ImgName raises its notification, but the getter rebuilds the string on
                // every read, so the stored text only serves as the trigger.
                ImgName = "%" + GenerateImgName() + "%"; // 用于发送给相机端
            }
        }

        public int TriggerCondition { get; set; }

        public override void InniterBusiness()
        {
            base.InniterBusiness();
            // The selector is initialized after the base, and if its current value is null or
            // empty it is seeded with DefaultValueA.
            if(FileName != null)
            {
                FileName.InniterBusiness();
                if (string.IsNullOrEmpty(FileName.CurValueA))
                    FileName.CurValueA = DefaultValueA;
            }
            
        }
        public ButtonSelecter FileNameA
        {
            get
            {
                return FileName;
            }
            set
            {
                FileName = value;
                OnPropertyChanged("FileNameA");
            }
        }

        public string ImgName
        {
            get
            {
                // Because the name is rebuilt on every read, a time-mode name carries the moment
                // of reading, and the infix reflects the current trigger nodes.
                imgName = "%" + GenerateImgName() + "%";
                return imgName;
            }
            set
            {
                imgName = value;
                OnPropertyChanged("ImgName"); // 用于发送给相机端
            }
        }

        public ObservableCollection<object> EnumEntrysA
        {
            get
            {
                return EnumEntrys;
            }
            set
            {
                if (EnumEntrys != value)
                {
                    EnumEntrys = value;
                }
            }
        }

        public string DefaultValueA
        {
            get
            {
                return DefaultValue;
            }
            set
            {
                DefaultValue = value;
            }
        }


        public int LengthA
        {
            get
            {
                return Length;
            }
            set
            {
                Length = value;
            }
        }
        // index:0
        // time:1
        public override string Value
        {
            get
            {
                return GenerateNameRule();
            }
            set
            {
                AnalyseNameRule(value);
            }
        }

        // 第一次解析规则内容，用于界面显示，save
        private void AnalyseNameRule(string value)
        {

            // Null, empty or whitespace text leaves the current mode untouched.
            if (!string.IsNullOrWhiteSpace(value))
            {
                try
                {
                    // Convert.ToInt32 throws on text like "abc" or on values beyond int range, so
                    // such text falls through to mode 2.
                    NameTypeA = Convert.ToInt32(value);
                }
                catch
                {
                    NameTypeA = NAME_TYPE_NONE;
                }
            }
        }

        // 生成对应的命名规则，用于save
        private string GenerateNameRule()
        {
            // This forms a round trip with AnalyseNameRule: mode 1 is saved as "1" and parsed back
            // to 1.
            return NameTypeA.ToString();
        }


        public bool IsSaveTrigger { get; set; }

        #region 生成对应的命名图像信息
        private string GenerateImgName()
        {
            // Trace: with IgnoreInfix false, SaveTrigger true, SaveCondition 0 and mode 2, the
            // result is the prefix plus "xxx_OK_".
            string imgName = AppLocalizationService.GetLang("Lang_Eg");// 例:
            imgName += "xxx";
            if (!IgnoreInfix)
            {
                getSaveTriggerConditon();
                if (IsSaveTrigger)
                {
                    // Conditions 0 and 1 both give _OK_, and 2 gives _NG_. Any other condition, or
                    // a trigger that is off, adds no infix.
                    if (TriggerCondition == 0 || 1 == TriggerCondition)
                        imgName += "_OK_";
                    else if (2 == TriggerCondition)
                        imgName += "_NG_";
                }
            }
            else
            {
                // When IgnoreInfix is set, the trigger lookup is skipped entirely and a localized
                // module label is appended instead.
                imgName = imgName + "_" + AppLocalizationService.GetLang("Module ID");
            }

            if (NameTypeA == NAME_TYPE_INDEX)
                imgName += "_01";
            else if (NameTypeA == NAME_TYPE_TIME)
                imgName = imgName + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
            return imgName;
        }
        private void getSaveTriggerConditon()
        {
            // The sibling nodes are looked up by name. If one is missing, IsSaveTrigger or
            // TriggerCondition keeps its previous value.
            Tab parent = GetParentNode(2) as Tab;
            var node = parent.FindBaseNodeByName("SaveTrigger");
            if (node != null)
            {
                IsSaveTrigger = (node as Boolean).CurValueA;
            }
            node = parent.FindBaseNodeByName("SaveCondition");
            if (node != null)
            {
                TriggerCondition = (node as Enumeration).CurValueA;
            }
        }
        #endregion
        // 点击弹出菜单命名项命令
        private DelegateCommand _ValueChangedCommand = null;
        public ICommand ValueChangedCommand
        {
            get
            {
                // The command is created on first access and reused after that.
                if (_ValueChangedCommand == null)
                    _ValueChangedCommand = new DelegateCommand(this.ValueChangedCmdExecute);
                return _ValueChangedCommand;
            }
        }
        // 自定义Image 命名信息更新命令
        private void ValueChangedCmdExecute()
        {
            // When IsUnConnect reports true, nothing is sent and OldValue stays as it was.
            if (IsUnConnect()) return;
            string newValue = this.Value;
            if (this.OldValue != newValue)
            {
                // OldValue is updated only after SetParamUnit, so a later identical value is not
                // sent again.
                SetParamUnit();
                this.OldValue = newValue;
            }
        }

    }
}
