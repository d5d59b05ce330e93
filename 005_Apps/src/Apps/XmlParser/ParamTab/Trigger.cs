using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dorderix.Xml;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// Runs its setters when the watched property of its owner changes. Each setter gets the owner
    /// and the property's new value.
    /// </summary>
    public class Trigger : BaseNode, ITrigger
    {
        [XmlMark(true)]
        public string Property;

        public ObservableCollection<object> Setters;

        private object lastSender;

        public bool CheckProperty(string proName)
        {
            return Property == proName;
        }

        public void OnTrigger(object obj)
        {
            lastSender = obj;
            object value = (obj as BaseParamNode)?.GetPropertyValueByName(Property + "A");
            foreach (var setter in GetSetters().OfType<Setter>())
            {
                if (setter.Operation == null)
                    setter.CreatOperateInstance();
                setter.Operate(new object[] { obj, value });
            }
        }

        /// <summary>Runs the setters again for the last owner that fired.</summary>
        public void ReOnTrigger()
        {
            if (lastSender != null)
                OnTrigger(lastSender);
        }

        public List<object> GetSetters()
        {
            return Setters?.ToList() ?? new List<object>();
        }
    }
}
