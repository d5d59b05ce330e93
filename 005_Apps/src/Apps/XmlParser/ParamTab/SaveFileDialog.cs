using System.IO;
using Apps.Localization;
using Dorderix.Xml;
using VM.Controls;
using VM.Core;
using VM.Utility;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// A file path parameter chosen through a save dialog: the local dialog, or the remote
    /// browser's dialog in remote mode. The chosen path is written to the module, and its folder
    /// is remembered as the next starting folder.
    /// </summary>
    public class SaveFileDialog : NameValueItem
    {
        /// <summary>The dialog's file filter, such as "xml|*.xml".</summary>
        [XmlMark(true)]
        public string Filter;

        public string CurValue;

        public string CurValueA
        {
            get { return CurValue; }
            set
            {
                CurValue = value;
                OnPropertyChanged("CurValueA");
            }
        }

        public override string Value
        {
            get { return CurValueA; }
            set { CurValueA = value; }
        }

        public void DoSaveFile()
        {
            VmModule module = GetVmModule();
            // Without a module no dialog is shown.
            if (module == null)
                return;
            string fileName;
            string dir;
            if (VM.Utility.SingleInstance.RemoteOperate.IsRemoteMode)
            {
                var dialog = new DirectoryBrowser.SaveFileDialog { Filter = Filter };
                var path = ConfigurationHelper.INIGetDefaultOpenRemotePath(module.ModuleDir);
                // A null saved path leaves the dialog's own starting folder.
                if (path != null)
                    dialog.InitialDirectory = path;
                if (dialog.ShowDialog() != true)
                    return;
                fileName = dialog.FilePath;
                dir = dialog.GetDirectoryName();
            }
            else
            {
                // RestoreDirectory puts the process's current directory back after the dialog
                // closes.
                var dialog = new Microsoft.Win32.SaveFileDialog { Filter = Filter, RestoreDirectory = true };
                var path = ConfigurationHelper.INIGetDefaultOpenPath(module.ModuleDir);
                if (path != null)
                    dialog.InitialDirectory = path;
                if (dialog.ShowDialog() != true)
                    return;
                fileName = dialog.FileName;
                dir = Path.GetDirectoryName(fileName);
            }
            // CurValueA holds the new path before SetParamUnit runs; on failure it keeps that path
            // but the folder is not remembered.
            CurValueA = fileName;
            if (SetParamUnit() != 0)
            {
                DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_FileSaveFail"), MessageIcons.Error);
                return;
            }
            // Remote and local start folders are stored separately for each module directory, so
            // one never seeds the other's dialog.
            if (VM.Utility.SingleInstance.RemoteOperate.IsRemoteMode)
                ConfigurationHelper.INISetDefaultOpenRemotePath(dir, module.ModuleDir);
            else
                ConfigurationHelper.INISetDefaultOpenPath(dir, module.ModuleDir);
        }
    }
}
