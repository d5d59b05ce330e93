/*
 * Provides a base XML node with a Name field, change notification for renames through NameA, and
 * reflection helpers that read or write public members by name. NameA assigns and raises
 * PropertyChanged only when the value differs and CheckName accepts it, so subclasses can override
 * CheckName to veto names. The ISaveNode members return null and an empty string. The explicit
 * IName.Name getter exposes the Name field, and its setter discards assignments.
 */
using Apps.Interface;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Apps.XmlParser
{
    public class BaseParamNode : Dorderix.Xml.BaseNode, Dorderix.Xml.IName, INotifyPropertyChanged, ISaveNode
    {
        [Dorderix.Xml.XmlMarkAttribute(true)]
        public string Name;

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string proName)
        {
            // With no subscribers the event field is null, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(proName));
            }
        }

        public virtual string NameA
        {
            get
            {
                return Name;
            }
            set
            {
                // Setting "A" when Name is already "A" skips CheckName and raises no event.
                if (this.Name != value && CheckName(value))
                {
                    this.Name = value;
                    OnPropertyChanged("NameA");
                }
            }
        }

        public virtual bool CheckName(string newName)
        {
            return true;
        }

        /// <summary>
        /// Scans public properties for an exact, case-sensitive name match; null comes back both
        /// for an unknown name and for a matching property whose value is null.
        /// </summary>
        public object GetPropertyValueByName(string Name)
        {
            PropertyInfo[] propertyInfo = this.GetType().GetProperties();
            foreach (PropertyInfo info in propertyInfo)
            {
                if (info.Name == Name)
                {
                    return info.GetValue(this, null);
                }
            }
            return null;
        }

        /// <summary>
        /// An unmatched name changes nothing; the loop stops at the first match.
        /// </summary>
        public void SetPropertyValueByName(string Name, object value)
        {
            PropertyInfo[] propertyInfo = this.GetType().GetProperties();
            foreach (PropertyInfo info in propertyInfo)
            {
                if (info.Name == Name)
                {
                    info.SetValue(this, value);
                    break;
                }
            }
        }

        public void SetFiledValueByName(string Name, object value)
        {
            FieldInfo filedInfo = this.GetType().GetFields().FirstOrDefault(x => x.Name == Name);
            filedInfo.SetValue(this, value);
        }

        /// <summary>
        /// The field is looked up on sourceObject's own type, so the two objects may be of
        /// different classes sharing a field name.
        /// </summary>
        public void SetFiledValueByObject(string Name, object sourceObject)
        {
            FieldInfo sourceFieldInfo = sourceObject.GetType().GetFields().FirstOrDefault(x => x.Name == Name);
            object value = sourceFieldInfo.GetValue(sourceObject);
            FieldInfo filedInfo = this.GetType().GetFields().FirstOrDefault(x => x.Name == Name);
            filedInfo.SetValue(this, (object)value);
        }

        #region ISaveNode 成员

        public List<object> EnumEntrysA
        {
            get { return null; }
        }

        public string GetSaveString(NodePathType mode)
        {
            return "";
        }
        #endregion
        string Dorderix.Xml.IName.Name
        {
            get
            {
                return Name;
            }
            set
            {

            }
        }
    }
}
