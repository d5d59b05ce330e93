/*
 * Selector item for a global variable that can be removed from its Category. Deleting it hides it,
 * marks it not added and clears its value. ModifyDeleteBtnVisibility keeps the last visible item
 * of this kind in the Category from being deletable.
 */
using Apps.Data;
using Apps.Localization;
using GateWayServer;
using Dorderix.Util;
using Mvvm.Commands;
using DelegateCommand = Mvvm.Commands.DelegateCommand;
using System.ComponentModel;
using System.Linq;

using VM.Controls;
using VM.Core;
using VM.PcUI.Checker;
using VM.Utility;
using VM.PlatformSDKCS;
using Apps.Log;
using VMControls.Interface;
using Apps.ErrorCode;

namespace Apps.XmlParser.ParamTab
{
    public class GlobalVarItemBase : ButtonSelecter
    {
        #region 
        public virtual bool IsAddedA
        {
            get { return IsAdded; }
            set
            {
                IsAdded = value;
                OnPropertyChanged("IsAddedA");
            }
        }
        public bool IsAdded = false;

        public virtual bool CanDeleteA
        {
            get { return CanDelete; }
            set
            {
                CanDelete = value;
                OnPropertyChanged("CanDeleteA");
            }
        }
        public bool CanDelete = true;

        /// <summary>
        /// Looks at the visible GlobalVarItemBase siblings in the parent Category. With two or
        /// more, all of them become deletable; with exactly one, that item is locked. With none, or
        /// without a Category parent, nothing changes.
        /// </summary>
        public void ModifyDeleteBtnVisibility()
        {
            var parentNode = this.GetParentNode() as Category;
            if (parentNode == null)
                return;

            var visibleItems = parentNode.ItemsA
                .Where(p => p is GlobalVarItemBase)
                .Cast<GlobalVarItemBase>()
                .Where(p => p.CustomVisibleA)
                .ToArray();

            if (visibleItems.Length > 1)
            {
                for (int i = 0; i < visibleItems.Length; i++)
                {
                    visibleItems[i].CanDeleteA = true;
                }
            }
            else if (visibleItems.Length == 1)
            {
                visibleItems[0].CanDeleteA = false;
            }
        }

        #endregion

        #region Command
        private DelegateCommand _DeleteCommand = null;

        public virtual System.Windows.Input.ICommand DeleteCommand
        {
            get
            {
                if (_DeleteCommand == null)
                    _DeleteCommand = new DelegateCommand(DeleteCommandCmdExecute);
                return _DeleteCommand;
            }
        }

        public virtual void DeleteCommandCmdExecute()
        {
            CustomVisibleA = false;
            IsAddedA = false;
            CurValueA = null;
        }
        #endregion
    }
}
