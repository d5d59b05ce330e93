/*
 * Keeps a save-image module's links in step with this selector. On each CurValueA change it
 * unlinks the module at OldCurValue, removes and clears the ids that the enclosing
 * AddList_SaveImage found unlinked, and then links the module at the new path.
 */
using System.Collections.Generic;
using Apps.Interface;
using Apps.UIHelper.Extern;
using Apps.XmlParser;
using VMControls.Interface;
using Apps.XmlParser.ParamTab;
using VM.Core;
using Dorderix.Xml;
using System.Windows.Controls;
using VMControls.BaseInterface;
using SaveImageCs;
using VM.Controls;
using Apps.Localization;

namespace Apps.XmlParser.ParamTab
{
    public class ButtonSelecter_SaveImageDisplayObject : ButtonSelecter_DisplayObject
    {
        public override void OnPropertyChanged(string proName)
        {
            base.OnPropertyChanged(proName);
            if (proName == "CurValueA")
            {
                var module = GetModule();
                if (module == null)
                    return;
                // A path that no longer resolves to a module is not removed.
                var oldModule = (module.Root as VmModuleSet).GetModuleByPath(OldCurValue);
                if(oldModule != null)
                {
                    SaveImageHelper.Remove(module, oldModule);
                }
                var tab = GetParentNode<AddList_SaveImage>();
                if(tab != null)
                {
                    foreach (var id in tab.ModuleIds)
                    {
                        SaveImageHelper.Remove(module, (uint)id);
                    }
                    tab.ModuleIds.Clear();
                }

                var newModule = (module.Root as VmModuleSet).GetModuleByPath(CurValueA);
                if(newModule != null)
                {
                    // When Add fails, the selection is reset to an empty string and a warning is
                    // shown that the module has no display items configured.
                    var result = SaveImageHelper.Add(module, newModule);
                    if (result == false)
                    {
                        CurValueA = "";
                        DorderixMessageBox.Show(AppLocalizationService.GetLang("该模块未配置显示项"), MessageIcons.Warning, false);
                    }
                }
            }
        }

        /// <summary>
        /// Null when the top node is not an AlgorithmTabRoot or has no module owner; the change
        /// handler then does nothing.
        /// </summary>
        private VmModule GetModule()
        {
            if (GetTopBaseNode() is AlgorithmTabRoot)
            {
                var tmp = (GetTopBaseNode() as AlgorithmTabRoot).Owner as VmModule;
                if (tmp != null)
                {
                    return tmp;
                }
            }
            return null;
        }
    }
}
