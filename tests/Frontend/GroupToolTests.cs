using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using IMVSGroupCs;
using VM.Core;
using VM.Utility.SingleInstance;
using VMControls.Interface;
using Xunit;

namespace Tests.Frontend
{
    /// <summary>
    /// The group tool (IMVSGroupCs) as a plug-in of the solution, on the platform server stand-in.
    /// </summary>
    [Collection("VmCoreServer")]
    public class GroupToolTests
    {
        private static readonly object setupLock = new object();
        private static bool isSetUp;

        /// <summary>
        /// Installs IMVSGroupCs.dll in the plug-in folder (the path expressions of
        /// IMVSGroup.LoadAssemblies) and has the solution load it from there, as the program does
        /// before it touches a group. No IMVSGroupCs type may be named before this has run.
        /// </summary>
        private static void SetUp()
        {
            lock (setupLock)
            {
                if (isSetUp) return;
                string vendor = Path.Combine(CurrentPathHelper.Instance.GetCurrentPath() + "\\Module(sp)\\x64", "Tests");
                Directory.CreateDirectory(Path.Combine(vendor, "IMVSGroup"));
                File.Copy(Path.Combine(Path.GetDirectoryName(typeof(GroupToolTests).Assembly.Location), "IMVSGroupCs.dll"), vendor + "\\IMVSGroup\\IMVSGroupCs.dll", true);
                TempVmSolution.Init();
                IMVSGroup.LoadAssemblies();
                isSetUp = true;
            }
        }

        /// <summary>A group file (the server's format) holding one module with an int input.</summary>
        private static string WriteGroupFile()
        {
            string password;
            using (var sha = SHA256.Create())
            {
                password = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes("")));
            }
            var group = new XElement("Module", new XAttribute("Id", 20000), new XAttribute("Name", "IMVSGroup"),
                new XAttribute("DisplayName", "Group1"), new XAttribute("Type", 0), new XAttribute("Enabled", true), new XAttribute("Password", password),
                new XElement("Module", new XAttribute("Id", 30000), new XAttribute("Name", "Add"),
                    new XAttribute("DisplayName", "Add1"), new XAttribute("Type", 0), new XAttribute("Enabled", true),
                    new XElement("Input", new XAttribute("Name", "Width"), new XAttribute("Type", 1), new XAttribute("Ints", "7"),
                        new XAttribute("Floats", ""), new XAttribute("Bytes", ""))));
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".grox");
            group.Save(path);
            return path;
        }

        /// <summary>Runs a check on a new group file once set up; the check, not the test, names IMVSGroupCs types.</summary>
        private static void WithGroupFile(Action<string> check)
        {
            SetUp();
            string path = WriteGroupFile();
            try
            {
                check(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LoadedGroupRunsListsItsMarkedParametersWithTypesAndKeepsItsLoopSetting()
        {
            WithGroupFile(CheckGroup);
        }

        [Fact]
        public void SavedGroupLoadsWithItsIO()
        {
            WithGroupFile(CheckSavedGroup);
        }

        private static DynamicVmIO Io(VmModule root, string name, string typeName, params VmIO[] fields)
        {
            var io = new DynamicVmIO { Name = name, TypeName = typeName, Root = root };
            foreach (var field in fields) io.Children.Add(field);
            return io;
        }

        /// <summary>Each parameter and field as "name:type number", for comparison.</summary>
        private static string[] Describe(List<AllInOutParamList> list)
        {
            return list.SelectMany(p => new[] { p.strParamName + ":" + (int)p.eDataType }
                .Concat(p.listAllParam.Select(c => p.strParamName + "." + c.strParamName + ":" + (int)c.eDataType))).ToArray();
        }

        private static string D(string name, DataType type) => name + ":" + (int)type;

        private static void CheckSavedGroup(string path)
        {
            IMVSGroupTool group = IMVSGroupTool.LoadIndependentGroup(path);
            Ioc.Get<IUnRedoService>().SetIsLaziLoading(true);
            try
            {
                group.Inputs.Add(Io(group, "%Count%", "int"));
                group.Outputs.Add(Io(group, "%Total%", "float"));
            }
            finally
            {
                Ioc.Get<IUnRedoService>().SetIsLaziLoading(false);
            }
            group.ExportGroup(path);

            IMVSGroupTool loaded = IMVSGroupTool.LoadIndependentGroup(path);
            Assert.Equal(new[] { D("Count", DataType.INT) }, Describe(loaded.GetInputParamList()));
            Assert.Equal(new[] { D("Total", DataType.FLOAT) }, Describe(loaded.GetOutputParamList()));
        }

        private static void CheckGroup(string path)
        {
            IMVSGroupTool group = IMVSGroupTool.LoadIndependentGroup(path);
            Assert.NotNull(group);
            Assert.InRange(group.ID, 20000u, 29999u);

            group.Run();
            Assert.Equal(1, group.ModuResult.ModuStatus);
            GroupModuInfoList children = group.GetAllModuleList();
            Assert.Equal(1u, children.nNum);
            Assert.Equal("Add1", children.astModuleInfo[0].strDisplayName);

            // Parameters are listed when their names are marked with '%' (dynamic IOs always are; the
            // tool's own loop and status IOs are not).
            Ioc.Get<IUnRedoService>().SetIsLaziLoading(true);
            try
            {
                group.Inputs.Add(Io(group, "%Count%", "int"));
                group.Inputs.Add(Io(group, "%Box%", "ROIBOX", Io(group, "%Width%", "float"), Io(group, "%Angle%", "float")));
                group.Outputs.Add(Io(group, "%Score%", "float"));
                group.Outputs.Add(Io(group, "%Pos%", "POINT", Io(group, "%X%", "float"), new VmIO { Name = "Y", TypeName = "float", Root = group }));
            }
            finally
            {
                Ioc.Get<IUnRedoService>().SetIsLaziLoading(false);
            }
            Assert.Equal(new[] { D("Count", DataType.INT), D("Box", DataType.ROIBOX), D("Box.Width", DataType.FLOAT), D("Box.Angle", DataType.FLOAT) },
                Describe(group.GetInputParamList()));
            Assert.Equal(new[] { D("Score", DataType.FLOAT), D("Pos", DataType.POINT2D), D("Pos.X", DataType.FLOAT) },
                Describe(group.GetOutputParamList()));

            // The loop settings are the group's parameters on the server.
            Assert.Equal(10000, group.ModuParams.LoopTimeGap);
            Assert.False(group.IsEnableLoop);
            group.ModuParams.EnableLoop = true;
            Assert.True(group.IsEnableLoop);
            group.ModuParams.LoopTimeGap = 250;
            var again = new GroupParam(group.ID, group);
            Assert.True(again.EnableLoop);
            Assert.Equal(250, again.LoopTimeGap);

            // A tool made without the server's record reads them once its ID is set.
            var later = new IMVSGroupTool();
            later.ID = group.ID;
            Assert.True(later.ModuParams.EnableLoop);
        }
    }
}
