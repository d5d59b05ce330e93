/*
 * Checks the Frontend.Base access layer against the platform server. The first test loads two
 * procedures from process XML files and expects ServerManager to list their modules, and the
 * second sets global variables through GrobalVariableHelper and reads them back. A one-time SetUp
 * installs the procedure plug-in and initialises the solution before any procedure is loaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Frontend.Base;
using Frontend.Base.Utility;
using VM.Core;
using VM.PlatformSDKCS;
using VM.Utility.SingleInstance;
using Xunit;

namespace Tests.Frontend
{
    /// <summary>Frontend.Base's server access on the platform server stand-in.</summary>
    [Collection("VmCoreServer")]
    public class ServerManagerTests
    {
        /// <summary>
        /// Guards the one-time SetUp, which installs the plug-in and initialises the solution, for
        /// every test of this class in the process.
        /// </summary>
        private static readonly object setupLock = new object();
        private static bool isSetUp;

        /// <summary>Installs the procedure plug-in (the VM.Core tests' one) where the solution looks for it.</summary>
        private static void SetUp()
        {
            lock (setupLock)
            {
                // The flag is set only after every step has finished, so if the copy or Init
                // throws, the next caller tries again.
                if (isSetUp) return;
                // The plug-in folder is built from the current path plus "\Module(sp)\x64" and the
                // vendor folder "Tests".
                string vendor = Path.Combine(CurrentPathHelper.Instance.GetCurrentPath() + "\\Module(sp)\\x64", "Tests");
                Directory.CreateDirectory(Path.Combine(vendor, "ProcedureModule"));
                // The built plug-in is found three folders above the test assembly's own folder.
                string plugin = Path.Combine(Path.GetDirectoryName(typeof(ServerManagerTests).Assembly.Location), "..", "..", "..", "stubs", "ProcedureModule", "bin", "Debug", "ProcedureModuleCs.dll");
                // Overwrite is allowed, so a DLL left by an earlier run is replaced instead of
                // making File.Copy throw.
                File.Copy(plugin, vendor + "\\ProcedureModule\\ProcedureModuleCs.dll", true);
                TempVmSolution.Init();
                isSetUp = true;
            }
        }

        /// <summary>
        /// Builds one Module element of a process file: Type 0 and Enabled true are fixed, and
        /// content holds the child modules.
        /// </summary>
        private static XElement Module(uint id, string typeName, string displayName, params object[] content)
        {
            return new XElement("Module", new XAttribute("Id", id), new XAttribute("Name", typeName),
                new XAttribute("DisplayName", displayName), new XAttribute("Type", 0), new XAttribute("Enabled", true), content);
        }

        /// <summary>
        /// Saves the element to a temporary process file, loads it as a VmProcedure, and deletes
        /// the file whether Load returns or throws.
        /// </summary>
        private static VmProcedure LoadProcedure(XElement process)
        {
            SetUp();
            using (var sha = SHA256.Create())
            {
                process.SetAttributeValue("Password", Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(""))));
            }
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prcx");
            process.Save(path);
            try
            {
                return VmProcedure.Load(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ModulesOfTheProceduresAreListedByIdWithTheirProcedureName()
        {
            string a = "FlowA" + Guid.NewGuid().ToString("N").Substring(0, 8), b = "FlowB" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The file's IDs 30001 and 30000 do not fix the order of the list: the test expects
            // Blob1 before Line1.
            VmProcedure first = LoadProcedure(Module(10000, a, a, Module(30001, "Blob", "Blob1"), Module(30000, "Line", "Line1")));
            VmProcedure second = LoadProcedure(Module(10001, b, b, Module(30000, "Circle", "Circle1")));
            Assert.NotNull(first);
            Assert.NotNull(second);

            // Procedures loaded by other tests can stay in the shared solution, so only the two
            // randomly named groups are kept.
            var infos = ServerManager.Instance.GetAllModulesForAccess().Where(p => p.Group == a || p.Group == b).ToList();
            // Each display name comes back as the procedure name, a dot, then the module's display
            // name: for example a + ".Blob1".
            Assert.Equal(new[] { a + ".Blob1", a + ".Line1", b + ".Circle1" }, infos.Select(p => p.DisplayName).ToArray());
            Assert.Equal(new[] { a, a, b }, infos.Select(p => p.Group).ToArray());
            // The list is expected in ascending order of ModuleTagInfo.ID.
            Assert.Equal(infos.Select(p => p.ModuleTagInfo.ID).OrderBy(id => id), infos.Select(p => p.ModuleTagInfo.ID));
            Assert.True(infos.All(p => p.ConfigAvailable));
        }

        [Fact]
        public void GlobalVariablesAreSetAndReadShortAndLong()
        {
            string name = "Var" + Guid.NewGuid().ToString("N").Substring(0, 8);
            GrobalVariableHelper.SetGlobalVar(name, "42");
            Assert.Equal("42", GrobalVariableHelper.GetGlobalVar(name));

            // Over 256 UTF-8 bytes the value goes through the binary data path.
            string text = new string('数', 100);
            // The character '数' takes 3 UTF-8 bytes, so 100 of them make 300 bytes, which is above
            // the 256-byte limit.
            GrobalVariableHelper.SetGlobalVar(name, text);
            Assert.Equal(text, GrobalVariableHelper.GetGlobalVar(name));

            // A variable that was never set reads as an empty string, not null.
            Assert.Equal("", GrobalVariableHelper.GetGlobalVar("Never" + name));
        }
    }
}
