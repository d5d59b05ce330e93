/*
 * Holder is a node in a tree of output items that shows which outputs are switched on. A node with
 * no entries is a leaf and keeps its own flags. A node with entries works out its state from its
 * children. Setting a flag on a node pushes it down to the children, and each change raises
 * PropertyChanged on the node and sends the same name up through the ParentTree chain. While
 * DynamicIO.overRun is set, attempts to enable DynamicIO children show a warning and stop the
 * walk.
 */
using Apps.Localization;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using VM.Controls;


namespace Apps.XmlParser.ParamTab
{
    public class Holder : IOutputTree
    {
        private string _DisplayName;
        private object _HolderTarget;
        private IOutputTree _parentTree;
        /// <summary>
        /// Child nodes. When the list is empty, this holder acts as a leaf and uses outputEnabled
        /// and checkEnabled.
        /// </summary>
        private ObservableCollection<object> EnumEntrys = new ObservableCollection<object>();
        private bool outputEnabled;
        /// <summary>
        /// Leaf check state. It starts as false and is only reported while a parent is set.
        /// </summary>
        private bool? checkEnabled = false;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke((object)this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        public string DisplayNameA
        {
            get
            {
                return this._DisplayName;
            }
            set
            {
                this._DisplayName = value;
            }
        }

        public string Name
        {
            get
            {
                return this.DisplayNameA;
            }
        }

        public static string NullName = "RunParam_None";

        public object HolderTarget
        {
            get
            {
                return this._HolderTarget;
            }
            set
            {
                this._HolderTarget = value;
            }
        }

        public IOutputTree ParentTree
        {
            get
            {
                return this._parentTree;
            }
            set
            {
                this._parentTree = value;
            }
        }

        public ObservableCollection<object> EnumEntrysA
        {
            get
            {
                return this.EnumEntrys;
            }
            set
            {
                // Compares by reference and raises no notification, so bound views are not told
                // the list was replaced.
                if ((ObservableCollection<object>)this.EnumEntrys == value)
                    return;
                this.EnumEntrys = value;
            }
        }

        /// <summary>
        /// Asks the parent to raise the event and also to forward it to its own parent, so the name
        /// climbs the whole ancestor chain.
        /// </summary>
        public void OnPropertyChangedParentTree(string name)
        {
            this.ParentTree?.OnPropertyChanged(name);
            this.ParentTree?.OnPropertyChangedParentTree(name);
        }

        /// <summary>
        /// Returns true only when every item, and every entry nested under Holder items, is
        /// output-enabled. An empty collection gives true. Every item must implement IOutputTree.
        /// </summary>
        public bool OutputNeedAdd(ObservableCollection<object> collection)
        {
            foreach (object obj in collection)
            {
                if (!((IOutputTree)obj).OutputEnabled)
                    return false;
                if (obj is Holder && !this.OutputNeedAdd((obj as Holder).EnumEntrysA))
                    return false;
            }
            return true;
        }

        public bool OutputEnabled
        {
            get
            {
                // A leaf counts as enabled only when it has a parent and its stored flag is true.
                if (this.EnumEntrysA.Count == 0)
                    return this.ParentTree != null && this.outputEnabled;
                // A node is enabled if any child is. For example, three children with one enabled
                // gives true.
                return EnumEntrysA.Any(p => (p as IOutputTree).OutputEnabled);
            }
            set
            {
                if (this.EnumEntrysA.Count == 0)
                {
                    this.outputEnabled = value;
                    this.OnPropertyChanged("OutputEnabled");
                    this.OnPropertyChangedParentTree("OutputEnabled");
                }

                // The loop stops at the first DynamicIO child, or Holder child directly holding
                // one, while overRun is set and enabling. Children before it keep the new value
                // and children after it keep the old one. Disabling is never stopped.
                foreach (IOutputTree outputTree in this.EnumEntrysA.OfType<IOutputTree>())
                {
                    if (outputTree is DynamicIO)
                    {
                        if (DynamicIO.overRun && value)
                        {
                            DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_SetCnfg"), AppLocalizationService.GetLang("超限"), MessageIcons.Exclamation, false);
                            break;
                        }
                    }
                    else if(outputTree is Holder)
                    {
                        if ((outputTree as Holder).EnumEntrysA.FirstOrDefault(p => p is DynamicIO) != null)
                        {
                            if (DynamicIO.overRun && value)
                            {
                                DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_SetCnfg"), AppLocalizationService.GetLang("超限"), MessageIcons.Exclamation, false);
                                break;
                            }
                        }
                    }
                    // Notifications fire once for each child that is updated.
                    outputTree.OutputEnabled = value;
                    this.OnPropertyChanged("OutputEnabled");
                    this.OnPropertyChangedParentTree("OutputEnabled");
                }
            }
        }

        public bool? CheckEnabled
        {
            get
            {
                // A leaf without a parent always reads false, whatever is stored.
                if (this.EnumEntrysA.Count == 0)
                    return this.ParentTree == null ? new bool?(false) : this.checkEnabled;
                // Gives three states. All children false gives false, all true gives true, and
                // anything else gives null. For example, children true and false give null, and so
                // does any child that is itself null.
                if (this.EnumEntrysA.All<object>((Func<object, bool>)(p => (p as IOutputTree).CheckEnabled == false)))
                    return new bool?(false);
                if (this.EnumEntrysA.All<object>((Func<object, bool>)(p => (p as IOutputTree).CheckEnabled == true)))
                    return new bool?(true);
                return new bool?();
            }
            set
            {
                if (this.EnumEntrysA.Count == 0)
                {
                    this.checkEnabled = value;
                    // A null value switches output off.
                    this.OutputEnabled = value.HasValue && value.Value;
                    this.OnPropertyChanged("CheckEnabled");
                    this.OnPropertyChangedParentTree("CheckEnabled");
                }
                foreach (IOutputTree outputTree in this.EnumEntrysA.OfType<IOutputTree>())
                {
                    if (outputTree is DynamicIO)
                    {
                        // Blocks when value is true or null. For example, value null with overRun
                        // set shows the warning and ends the loop.
                        if (DynamicIO.overRun && !object.Equals((object)false, (object)value))
                        {
                            DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_SetCnfg"), AppLocalizationService.GetLang("超限"), MessageIcons.Exclamation,false);
                            break;
                        }
                        // DynamicIO children get only OutputEnabled and keep their own
                        // CheckEnabled.
                        outputTree.OutputEnabled = value.HasValue && value.Value;
                        this.OnPropertyChanged("CheckEnabled");
                        this.OnPropertyChangedParentTree("CheckEnabled");
                    }
                    else
                    {
                        // Other children get both flags. Holder children repeat this walk down
                        // their own entries.
                        outputTree.CheckEnabled = value;
                        outputTree.OutputEnabled = value.HasValue && value.Value;
                        this.OnPropertyChanged("CheckEnabled");
                        this.OnPropertyChangedParentTree("CheckEnabled");
                    }
                }


            }
        }
    }
}
