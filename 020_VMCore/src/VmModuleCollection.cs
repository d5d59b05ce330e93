/*
 * Observable module collection that, on every Add and after subscribers are notified, clears
 * canModuleSelfExecute on the root of its first VmModule. It also offers lookup by a string key,
 * matched first against module IDs and then against names.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.DataAnnotations;
using VM.PlatformSDKCS;
using VMControls.Interface;
using VM.Core;
using static VM.PlatformSDKCS.ImvsSdkDefine;

namespace VM.Core
{
    public class VmModuleCollection<T> : ObservableCollection<T>
    {
        public VmModuleCollection()
        {

        }
        public VmModuleCollection(List<T> list) : base(list)
        {

        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            //Since InsertItem defines protected methods, we can only override the base class and extend the method
            base.OnCollectionChanged(e);
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    //If a VmProcedure is modified, the Modified READY flag is removed
                    var firstModule = this.OfType<VmModule>().FirstOrDefault() as VmModule;
                    // Nothing changes if the collection holds no VmModule or that module has no
                    // Root.
                    if (firstModule != null && firstModule.Root != null) firstModule.Root.canModuleSelfExecute = false;
                    break;
                default:
                    break;
            }
        }

        public T this[string key]
        {
            get
            {
                T t = this.FirstOrDefault(p => (p as VmModule)?.ID.ToString() == key);
                // An ID match wins, so key "3" finds the module with ID 3 before one named "3".
                // Elements that are not VmModule never match, and default(T) is returned when
                // nothing matches.
                if (t == null) t = this.FirstOrDefault(p => (p as VmModule)?.Name == key);
                return t;
            }
        }
    }
}
