using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Tests.VMCore;
using VM.Core;
using VM.Utility.SingleInstance;
using Xunit;

namespace Tests.SaveImage
{
    /// <summary>
    /// The save-image plug-in (SaveImageCs.dll, SaveImageControl.dll) installed beside its page in
    /// Module(sp)\x64\Basic\SaveImage, as the build installs it.
    /// </summary>
    internal static class SaveImagePlugin
    {
        private static readonly object installLock = new object();
        private static bool isInstalled;

        /// <summary>
        /// Copies the plug-in from the test folder and loads it from the plug-in folder, as the module
        /// set does. No SaveImageCs type may be named before this has run: Mono would load the test
        /// folder's copy, and the module set would not find its plug-in by path.
        /// </summary>
        internal static void Install()
        {
            lock (installLock)
            {
                if (isInstalled) return;
                // The same path expressions as VmModuleSet.CreateModuleToolRe uses.
                string folder = CurrentPathHelper.Instance.GetCurrentPath() + "\\Module(sp)\\x64\\Basic\\SaveImage";
                string bin = Path.GetDirectoryName(typeof(SaveImagePlugin).Assembly.Location);
                Directory.CreateDirectory(folder);
                foreach (string dll in new[] { "SaveImageCs.dll", "SaveImageControl.dll" })
                {
                    File.Copy(Path.Combine(bin, dll), folder + "\\" + dll, true);
                    Assembly.LoadFrom(Path.GetFullPath(folder + "\\" + dll));
                }
                isInstalled = true;
            }
        }
    }

    /// <summary>
    /// A procedure holding a SaveImage module, loaded as the program loads it, builds the module
    /// as the save-image tool from its plug-in, with its page beside it.
    /// </summary>
    [Collection("VmSolution")]
    public class SaveImagePluginTests
    {
        [Fact]
        public void ProcedureLoadsTheSaveImageModuleAsThePlugInWithItsPage()
        {
            SaveImagePlugin.Install();
            string flow = "Flow" + Guid.NewGuid().ToString("N").Substring(0, 8);

            var procedure = VmCoreTests.LoadProcedure(new XElement("Module", new XAttribute("Id", 10000), new XAttribute("Name", flow),
                new XAttribute("DisplayName", flow), new XAttribute("Type", 0), new XAttribute("Enabled", true),
                new XElement("Module", new XAttribute("Id", 30000), new XAttribute("Name", "SaveImage"),
                    new XAttribute("DisplayName", "SaveImage1"), new XAttribute("Type", 0), new XAttribute("Enabled", true))));

            VmModule module = procedure.Modules.Single();
            Assert.Equal("SaveImageCs.SaveImageTool", module.GetType().FullName);
            // The page is built on BaseNode (WPF), so its file and the items the code reads are checked.
            Assert.True(File.Exists(module.Params.XmlPath));
            var items = XDocument.Load(module.Params.XmlPath).Descendants("Items").Elements().ToList();
            Assert.Contains(items, p => p.Name == "AddList_SaveImage" && (string)p.Attribute("Name") == "InfoConfig");
            Assert.Contains(items, p => p.Name == "Boolean" && (string)p.Attribute("Name") == "SaveImageEnable");
        }
    }
}
