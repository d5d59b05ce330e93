/*
 * A named display object that keeps its state in its owner VmModule's UserData as zero-padded
 * UTF-8 bytes under string keys. KeyName holds the semicolon-separated names of the DynamicObject
 * entries in the parent collection, DynamicObject_name_[Child] holds this object's feature names,
 * and an ObjectExternInfos_name index lists extra keys whose values are stored as key_name. Adding
 * to or removing from a collection writes or clears these entries, and a rename moves them all to
 * keys under the new name. RelateIO is saved and restored through the extra-key mechanism.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using Apps.Interface;
using Apps.Localization;
using VM.Core;
using VM.PlatformSDKCS;

namespace Apps.XmlParser
{
    public class DynamicObject : Object, IObjectCollection
    {
        public const string PrefixKeyName = "DynamicObject_";

        public const string KeyName = "DynamicObject";

        private const string ExternInfoKeyName = "ObjectExternInfos";

        public const string SuffixKeyName = "_[Child]";

        private bool isLoadedRelateIO = false;

        public override string NameA
        {
            get
            {
                // Reading NameA also normalizes the stored Name: a non-empty name not starting
                // with '%' is replaced by its untranslated form, so the getter can change Name.
                if (!string.IsNullOrEmpty(Name))
                {
                    if (Name.First() != '%')
                    {
                        Name = AppLocalizationService.UnDoTranslate(Name);
                    }
                }
                return Name;
            }
            set
            {
                // The comparison uses the untranslated value, so setting a translated form of the
                // current name does nothing; oldName is captured before Name changes so the rename
                // can move UserData keys away from it.
                if (Name != AppLocalizationService.UnDoTranslate(value))
                {
                    var oldName = NameA;
                    Name = AppLocalizationService.UnDoTranslate(value);
                    OnPropertyChanged("NameA");
                    OnNameChanged(oldName);
                }
            }
        }

        protected override void OnNameChanged(string oldName)
        {
            base.OnNameChanged(oldName);
            if (Owner is VmModule vmModule)
            {
                //重新设置各项信息
                ReNameInfo(vmModule, oldName, NameA);
            }
        }

        private IList CollectionParent { get; set; }

        /// <summary>
        /// IsLoading makes the next OnAddCollection skip its UserData writes and resets itself to
        /// false.
        /// </summary>
        internal bool IsLoading { get; set; }

        private VmIO relateIO;
        public VmIO RelateIO
        {
            get
            {
                // The stored IO name is resolved once, on the first read; LoadExternInfo returns
                // null unless Owner is a VmModule, so the cast to VmModule is reached only with
                // such an owner.
                if (!isLoadedRelateIO)
                {
                    isLoadedRelateIO = true;
                    //初始化IO
                    var name = LoadExternInfo("RelateIO");
                    if (name != null)
                    {
                        relateIO = (Owner as VmModule).GetIO(name);
                        // The Name-change handler keeps the saved RelateIO entry in step when the
                        // IO is renamed.
                        PropertyChangedEventManager.AddHandler(relateIO, RelateIO_PropertyChanged, "Name");
                    }
                }
                return relateIO;
            }
            set
            {
                if (value != relateIO)
                {
                    // Detaches from the old IO before switching; passing null to SaveExternInfo
                    // removes the RelateIO key and drops it from the extern index.
                    PropertyChangedEventManager.RemoveHandler(relateIO, RelateIO_PropertyChanged, "Name");
                    relateIO = value;
                    SaveExternInfo("RelateIO", relateIO?.Name);
                    if (relateIO != null)
                    {
                        PropertyChangedEventManager.AddHandler(relateIO, RelateIO_PropertyChanged, "Name");
                    }
                }
            }
        }

        private void RelateIO_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SaveExternInfo("RelateIO", (sender as VmIO).Name);
        }

        void IObjectCollection.OnAddCollection(IList ls)
        {
            // Features are subscribed here so mapping changes on any of them raise MappingChanged.
            foreach (var item in FeaturesB)
            {
                item.PropertyChanged += Feature_PropertyChanged;
            }
            CollectionParent = ls;

            if (IsLoading)
            {
                IsLoading = false;
            }
            else if (Owner is VmModule module)
            {
                // Rewrites the full name list from the collection, e.g. objects named A and B give
                // "A;B", then records this object's feature names under
                // DynamicObject_name_[Child].
                module.UserData[KeyName] = StringUtil.UTF8GetBytesPadZero(string.Join(";", ls.OfType<DynamicObject>().Select(p => p.NameA)));
                //保存所有Feature信息
                var featureNames = string.Join(";", FeaturesB.Select(p => p.NameA));
                module.UserData[PrefixKeyName + NameA + SuffixKeyName] = StringUtil.UTF8GetBytesPadZero(featureNames);
            }
        }

        public void RemoveSelf()
        {
            CollectionParent.Remove(this);
            ClearPropertyInfo();
            ClearExternInfo();
        }

        private void ClearPropertyInfo()
        {
            foreach (var item in FeaturesB)
            {
                item.ClearPropertyInfo();
            }
            okcolorA = null;
            ngcolorA = null;
            SaveOpacity(null, NameA);
            SaveIsDisplay(null, NameA);
            SaveIsFill(null, NameA);
            SaveStrokeThickness(null, NameA);
            TypeA = null;
        }

        public event System.EventHandler MappingChanged;

        private void Feature_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var feature = sender as Feature;
            if (Owner is VmModule module)
            {
                // MappingChanged is raised with null event args, and only for MappingA changes
                // while the owner is a VmModule.
                if (e.PropertyName == "MappingA")
                {
                    MappingChanged?.Invoke(this, null);
                }
            }
        }

        void IObjectCollection.OnRemoveCollection()
        {
            var list = CollectionParent;
            if (Owner is VmModule module)
            {
                // Nulls this object's own key, its feature keys and its feature list, and rebuilds
                // the name list from whatever CollectionParent holds at this point.
                module.UserData[PrefixKeyName + NameA] = null;
                module.UserData[KeyName] = StringUtil.UTF8GetBytesPadZero(string.Join(";", CollectionParent.OfType<DynamicObject>().Select(p => p.Name)));

                //删除所有Feature信息
                foreach (var item in FeaturesB)
                {
                    module.UserData[PrefixKeyName + NameA + "_" + item.NameA] = null;
                    //清除端口筛选信息
                    item.RemoveOutputFilter();
                }
                module.UserData[PrefixKeyName + NameA + SuffixKeyName] = null;
            }
        }

        //在这里，把Feature也重命名
        private void ReNameInfo(VmModule vmModule, string oldName, string newName)
        {
            // The entry under DynamicObject_oldName is moved to DynamicObject_newName by copying
            // it and then clearing the old key.
            var bytes = vmModule.UserData[PrefixKeyName + oldName];
            vmModule.UserData[PrefixKeyName + oldName] = null;
            vmModule.UserData[PrefixKeyName + newName] = bytes;

            //修改KeyName
            vmModule.UserData[KeyName] = StringUtil.UTF8GetBytesPadZero(string.Join(";", CollectionParent.OfType<DynamicObject>().Select(p => p.Name)));

            //实现Feature重命名
            foreach (var item in FeaturesB)
            {
                item.ReNameInfo(oldName, newName);
            }
            //重置Feature名字
            var featureNames = string.Join(";", FeaturesB.Select(p => p.NameA));
            vmModule.UserData[PrefixKeyName + NameA + SuffixKeyName] = StringUtil.UTF8GetBytesPadZero(featureNames);

            List<string> paramNames = new List<string>();
            var keyOld = string.Format("{0}_{1}", ExternInfoKeyName, oldName);
            var keyNew = string.Format("{0}_{1}", ExternInfoKeyName, newName);
            var relationExt = vmModule.UserData[keyOld];
            vmModule.UserData[keyNew] = relationExt;
            if (relationExt != null)
            {
                paramNames = StringUtil.UTF8GetString(relationExt).Split(new char[] { ';' }).ToList();
                // Each extra key listed in the index moves with the rename: with index "RelateIO"
                // and a rename from A to B, the value under RelateIO_A is copied to RelateIO_B and
                // RelateIO_A is cleared.
                paramNames.ForEach(p =>
                {
                    vmModule.UserData[string.Format("{0}_{1}", p, newName)] = vmModule.UserData[string.Format("{0}_{1}", p, oldName)];
                    vmModule.UserData[string.Format("{0}_{1}", p, oldName)] = null;
                });
            }
            //解决busy的问题
            vmModule.InvokeOnModuleDisplayParamNameChanged(oldName, newName);
        }

        private void ClearExternInfo()
        {
            if (Owner is VmModule vmModule)
            {
                List<string> paramNames = new List<string>();
                var keyOld = string.Format("{0}_{1}", ExternInfoKeyName, Name);
                var relationExt = vmModule.UserData[keyOld];
                if (relationExt != null)
                {
                    // Empty entries are dropped first, since splitting the index can yield empty
                    // strings.
                    paramNames = StringUtil.UTF8GetString(relationExt).Split(new char[] { ';' }).Where(p => !string.IsNullOrEmpty(p)).ToList();
                    paramNames.ForEach(p =>
                    {
                        vmModule.UserData[string.Format("{0}_{1}", p, Name)] = null;
                    });
                    vmModule.UserData[keyOld] = null;
                }
            }
        }

        public void SaveExternInfo(string key, string value)
        {
            if (Owner is VmModule vmModule)
            {
                // Values live under key_Name, and the key itself is listed in
                // ObjectExternInfos_Name, which ClearExternInfo and ReNameInfo read to find every
                // extra entry.
                var keyPrefix = string.Format("{0}_{1}", key, Name);
                List<string> paramNames = new List<string>();
                var keyOld = string.Format("{0}_{1}", ExternInfoKeyName, Name);
                var relationExt = vmModule.UserData[keyOld];
                if (relationExt != null)
                {
                    paramNames = StringUtil.UTF8GetString(relationExt).Split(new char[] { ';' }).ToList();
                }
                vmModule.UserData[keyPrefix] = value == null ? null : StringUtil.UTF8GetBytesPadZero(value);
                // The index is rewritten only when membership changes: saving Color with index
                // "RelateIO" gives "RelateIO;Color", and then saving null for RelateIO leaves
                // "Color".
                if (value == null)
                {
                    if (paramNames.Contains(key))
                    {
                        paramNames.Remove(key);
                        vmModule.UserData[keyOld] = StringUtil.UTF8GetBytesPadZero(string.Join(";", paramNames));
                    }
                }
                else
                {
                    if (!paramNames.Contains(key))
                    {
                        paramNames.Add(key);
                        vmModule.UserData[keyOld] = StringUtil.UTF8GetBytesPadZero(string.Join(";", paramNames));
                    }
                }
            }
        }

        public string LoadExternInfo(string key)
        {
            if (Owner is VmModule vmModule)
            {
                // Returns null when Owner is not a VmModule or nothing is stored under key_Name.
                var keyPrefix = string.Format("{0}_{1}", key, Name);
                var relationExt = vmModule.UserData[keyPrefix];
                if (relationExt != null)
                {
                    return StringUtil.UTF8GetString(relationExt);
                }
            }
            return null;
        }
    }
}
