using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dorderix.Util;
using Dorderix.Xml;
using VM.Core;

namespace Apps.XmlParser
{
    /// <summary>
    /// One value of a display object (a centre, a radius, an image...). It is either fixed, Value
    /// itself, or mapped to module IOs: Mapping lists their names, separated by ','; "NULL" or an
    /// empty text means no mapping. The mapped
    /// IOs are looked up in the owner module; while the output filter is set, each new IO value
    /// is handed to the parent Object.
    /// </summary>
    public class FeatureBase : BaseParamNode
    {
        [XmlMark(true)]
        public string Value;

        [XmlMark(true)]
        public string Mapping;

        [XmlMark(true)]
        public string Type;

        /// <summary>The IO names, separated by ',', used when Mapping is empty or "NULL".</summary>
        [XmlMark(true)]
        public string MapValue;

        private List<VmIO> _vmIOs;

        private bool isListening;

        private object lastValue;

        /// <summary>A feature without mapping has the fixed value Value.</summary>
        public bool isFixedValue
        {
            get { return string.IsNullOrEmpty(Mapping) || Mapping == "NULL"; }
        }

        public string[] MappingArray
        {
            get { return isFixedValue ? null : Mapping.Split(','); }
        }

        public string MapValueA
        {
            get { return MapValue; }
        }

        /// <summary>The module IOs the mapping names, in mapping order.</summary>
        public List<VmIO> vmIOs
        {
            get
            {
                if (_vmIOs == null)
                    InitVmIOs();
                return _vmIOs;
            }
        }

        public string ValueA
        {
            get { return Value; }
            set
            {
                Value = value;
                SaveUserData("Value", value);
                OnPropertyChanged("ValueA");
            }
        }

        public string MappingA
        {
            get { return Mapping; }
            set
            {
                bool listening = isListening;
                if (listening)
                    RemoveOutputFilter();
                Mapping = value;
                _vmIOs = null;
                SaveUserData("Mapping", value);
                if (listening)
                    SetOutputFilter();
                OnPropertyChanged("MappingA");
            }
        }

        public string TypeA
        {
            get { return Type; }
            set
            {
                Type = value;
                OnPropertyChanged("TypeA");
            }
        }

        private Object ParentObject
        {
            get { return GetParentNode() as Object; }
        }

        private VmModule OwnerModule
        {
            get { return ParentObject?.Owner as VmModule; }
        }

        /// <summary>Runs once Value, Mapping and Type are restored: the IOs are looked up again.</summary>
        public void Initializer()
        {
            _vmIOs = null;
            lastValue = null;
        }

        public void InitVmIOs()
        {
            var owner = ParentObject?.Owner;
            _vmIOs = (MappingArray ?? new string[0]).Select(p => GetOutputFilter(owner, p)).Where(p => p != null).ToList();
        }

        /// <summary>
        /// The IO of the owner module with that name: an input or output, or a leaf inside one,
        /// or, for an "ID Name.IO" path, the IO it names.
        /// </summary>
        public VmIO GetOutputFilter(object owner, string name)
        {
            var module = owner as VmModule;
            if (module == null || string.IsNullOrEmpty(name))
                return null;
            return module.Outputs.GetAllIO().FirstOrDefault(p => p.Name == name)
                ?? module.Inputs.GetAllIO().FirstOrDefault(p => p.Name == name)
                ?? ParamTab.VmModuleExtern.GetIoByPathFromAround(module, name);
        }

        /// <summary>Starts handing the mapped IOs' new values to the parent object.</summary>
        public void SetOutputFilter()
        {
            if (isListening)
                return;
            InitVmIOs();
            foreach (var io in _vmIOs)
            {
                io.PropertyChanged += VmIO_PropertyChanged;
            }
            isListening = true;
        }

        public void RemoveOutputFilter()
        {
            if (!isListening)
                return;
            foreach (var io in _vmIOs ?? new List<VmIO>())
            {
                io.PropertyChanged -= VmIO_PropertyChanged;
            }
            isListening = false;
        }

        private void VmIO_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
                return;
            var io = sender as VmIO;
            lastValue = io.Value;
            int length = (lastValue as Array)?.Length ?? 1;
            ParentObject?.FeatureNotifyValueChanged(this, io.ExecuteCount, lastValue, length);
        }

        /// <summary>
        /// The value at one execution: the fixed value, or the first mapped IO's value at that
        /// execution; with an index, that element of an array value.
        /// </summary>
        public object GetValue(uint excuteCount, int index = -1)
        {
            if (isFixedValue)
                return Value;
            var io = vmIOs.FirstOrDefault();
            if (io == null)
                return null;
            object value = io.GetValue(excuteCount);
            if (index >= 0 && value is Array array)
                return index < array.Length ? array.GetValue(index) : null;
            return value;
        }

        /// <summary>The values read for the mapped names, in mapping order.</summary>
        public object GetValue(object[] values)
        {
            return values;
        }

        /// <summary>How many values the feature has now: the length of an array value.</summary>
        public int GetValueCount()
        {
            if (isFixedValue)
                return string.IsNullOrEmpty(Value) ? 0 : 1;
            object value = lastValue ?? vmIOs.FirstOrDefault()?.Value;
            if (value == null)
                return 0;
            return (value as Array)?.Length ?? 1;
        }

        /// <summary>Drops the feature's stored value and mapping from the module.</summary>
        public void ClearPropertyInfo()
        {
            ValueA = null;
            MappingA = null;
        }

        public void ClearValueStore()
        {
            lastValue = null;
        }

        /// <summary>Moves the feature's stored settings from the object's old name to its new one.</summary>
        public void ReNameInfo(string oldName, string newName)
        {
            var module = OwnerModule;
            if (module == null)
                return;
            foreach (var key in new[] { "Value", "Mapping" })
            {
                string oldKey = "[ParamRoot]_" + oldName + "." + NameA + "." + key;
                var bytes = module.UserData[oldKey];
                module.UserData[oldKey] = null;
                module.UserData["[ParamRoot]_" + newName + "." + NameA + "." + key] = bytes;
            }
        }

        private void SaveUserData(string key, string value)
        {
            var module = OwnerModule;
            var parent = ParentObject;
            if (module == null || parent == null)
                return;
            module.UserData["[ParamRoot]_" + parent.NameA + "." + NameA + "." + key] = value == null ? null : StringUtil.UTF8GetBytesPadZero(value);
        }
    }
}
