/*
 * Checks the VM.Core flow model against the platform server. Each test writes a process XML file
 * and loads it through VmProcedure.Load after a one-time SetUp installs the procedure plug-in and
 * initialises the solution. The test then changes inputs, outputs, bindings or run settings and
 * checks them on the objects or directly through the server's native API. Dynamic IO edits go
 * through WithoutUndoRecording, and InputNames reads back the input list the server holds. All
 * procedures share one process-wide solution, so each test names its flow with a random suffix and
 * finds its objects by that name or by ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using VM.Core;
using VM.PlatformSDKCS;
using VM.Utility.SingleInstance;
using VMControls.Interface;
using Xunit;
using static VM.PlatformSDKCS.ImvsSdkDefine;

namespace Tests.VMCore
{
    /// <summary>
    /// Tests on the one platform server stand-in and the one solution of the process; they run
    /// apart from the other tests (plug-in loading in parallel can dead-lock Mono's loader).
    /// </summary>
    [CollectionDefinition("VmSolution", DisableParallelization = true)]
    public class VmSolutionCollection
    {
    }

    /// <summary>
    /// The flow and module model (VM.Core) on the platform server stand-in: procedures are loaded
    /// from process files through the procedure plug-in, as the program loads them.
    /// </summary>
    [Collection("VmSolution")]
    public class VmCoreTests
    {
        /// <summary>
        /// Guards SetUp, which is reached from this class's tests and from LoadProcedure callers in
        /// other classes.
        /// </summary>
        private static readonly object setupLock = new object();
        private static bool isSetUp;

        /// <summary>Installs the procedure plug-in where the solution looks for it, and hooks the server's notifications.</summary>
        private static void SetUp()
        {
            lock (setupLock)
            {
                // The flag is set last, so if any step throws, the next caller repeats the whole
                // install.
                if (isSetUp) return;
                // The same path expressions as VmModuleSet.CreateModuleToolRe uses.
                string x64 = CurrentPathHelper.Instance.GetCurrentPath() + "\\Module(sp)\\x64";
                // The plug-in goes into a ProcedureModule subfolder of the "Tests" vendor folder;
                // that subfolder is created first so the copy has a target.
                string vendor = Path.Combine(x64, "Tests");
                Directory.CreateDirectory(Path.Combine(vendor, "ProcedureModule"));
                // The built plug-in is found three folders above the test assembly's own folder.
                string plugin = Path.Combine(Path.GetDirectoryName(typeof(VmCoreTests).Assembly.Location), "..", "..", "..", "stubs", "ProcedureModule", "bin", "Debug", "ProcedureModuleCs.dll");
                string target = vendor + "\\ProcedureModule\\ProcedureModuleCs.dll";
                // Overwrite is allowed, so a DLL left by an earlier run is replaced instead of
                // making File.Copy throw.
                File.Copy(plugin, target, true);
                // With MONO_IOMAP the plug-in's Location keeps the backslashes LoadFrom is given
                // while the lookup maps them: loaded under the mapped path, it is found again.
                System.Reflection.Assembly.LoadFrom(Path.GetFullPath(target));
                // The solution is initialised once, after the plug-in has been copied and loaded.
                TempVmSolution.Init();
                isSetUp = true;
            }
        }

        /// <summary>
        /// Builds one Input element: Ints and Floats hold space-separated values such as "3 4",
        /// Bytes stays empty, and each string becomes its own String child.
        /// </summary>
        private static XElement Input(string name, IMVS_MODULE_BASE_DATA_TYPE type, string ints = "", string floats = "", params string[] strings)
        {
            return new XElement("Input", new XAttribute("Name", name), new XAttribute("Type", (int)type),
                new XAttribute("Ints", ints), new XAttribute("Floats", floats), new XAttribute("Bytes", ""),
                strings.Select(s => new XElement("String", s)));
        }

        /// <summary>
        /// Type 0 and Enabled true are fixed; content takes child modules, inputs or extra
        /// attributes.
        /// </summary>
        private static XElement Module(uint id, string typeName, string displayName, params object[] content)
        {
            return new XElement("Module", new XAttribute("Id", id), new XAttribute("Name", typeName),
                new XAttribute("DisplayName", displayName), new XAttribute("Type", 0), new XAttribute("Enabled", true), content);
        }

        /// <summary>Writes a process file (the server's format) and loads it as the program does.</summary>
        internal static VmProcedure LoadProcedure(XElement process)
        {
            // The plug-in that reads the process file must be installed before the first Load.
            SetUp();
            // A GUID file name keeps the files of separate calls apart in the shared temp folder.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prcx");
            using (var sha = SHA256.Create())
            {
                process.SetAttributeValue("Password", Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(""))));
            }
            process.Save(path);
            // The file is removed in every case, after Load has returned or thrown.
            try
            {
                return VmProcedure.Load(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Eight hex digits of a new GUID keep names apart in the shared solution, for example
        /// "Flow" + "3f2a9c01".
        /// </summary>
        private static string NewName(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// The native call fills ptr with a list whose pstModuIoInfo points at nNum entries stored
        /// back to back, so entry i is at pstModuIoInfo + i × the entry size.
        /// </summary>
        private static string[] InputNames(uint moduleId)
        {
            IntPtr ptr = IntPtr.Zero;
            // The call must return 0 before ptr is read.
            Assert.Equal(0, ServerSDKAPI.IMVS_GetModuInputIOInfo(CVmObjectBase.mhandle, moduleId, ref ptr));
            var list = (IMVS_MODULE_IO_INFO_LIST)Marshal.PtrToStructure(ptr, typeof(IMVS_MODULE_IO_INFO_LIST));
            int size = Marshal.SizeOf(typeof(IMVS_MODULE_IO_INFO));
            return Enumerable.Range(0, list.nNum)
                .Select(i => StringUtil.UTF8GetString(((IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(list.pstModuIoInfo + i * size, typeof(IMVS_MODULE_IO_INFO))).szParamName))
                .ToArray();
        }

        /// <summary>
        /// Runs an IO edit with the undo service not recording, as while a solution loads: an
        /// undo record names its step through the WPF language resources, which Mono lacks.
        /// </summary>
        private static void WithoutUndoRecording(Action edit)
        {
            // The finally block switches recording back on even when the edit throws, so later
            // tests record normally.
            Ioc.Get<IUnRedoService>().SetIsLaziLoading(true);
            try
            {
                edit();
            }
            finally
            {
                Ioc.Get<IUnRedoService>().SetIsLaziLoading(false);
            }
        }

        /// <summary>A dynamic IO of the procedure; its name and its fields' names are wrapped in percent signs.</summary>
        private static DynamicVmIO Io(VmProcedure procedure, string name, string typeName, params DynamicVmIO[] fields)
        {
            // The name is wrapped as the server lists it, for example "Pt" becomes "%Pt%"; Root
            // ties the IO to its procedure.
            var io = new DynamicVmIO { Name = "%" + name + "%", TypeName = typeName, Root = procedure };
            WithoutUndoRecording(() =>
            {
                // Adding child fields is an IO edit too, so it also runs without undo recording.
                foreach (var field in fields) io.Children.Add(field);
            });
            return io;
        }

        /// <summary>
        /// Adds an IO to a procedure's or module's collection without undo recording and returns it
        /// for later edits.
        /// </summary>
        private static DynamicVmIO Add(VmIOCollection collection, DynamicVmIO io)
        {
            WithoutUndoRecording(() => collection.Add(io));
            return io;
        }

        /// <summary>A POINT input (or output) of the procedure, with its two float fields.</summary>
        private static DynamicVmIO AddPointInput(VmProcedure procedure, string name, bool isOutput = false)
        {
            // isOutput picks Outputs or Inputs; the fields X and Y are the names the procedure's
            // result reports them under.
            return Add(isOutput ? procedure.Outputs : procedure.Inputs,
                Io(procedure, name, "POINT", Io(procedure, "X", "float"), Io(procedure, "Y", "float")));
        }

        /// <summary>
        /// One Blob module has int, float and string inputs; after one run each value is read back
        /// from the module by name with the getter of its type.
        /// </summary>
        [Fact]
        public void LoadedProcedureRunsOnceAndItsModulesGiveTypedOutputs()
        {
            string flow = NewName("Flow");
            var procedure = LoadProcedure(Module(10000, flow, flow,
                Module(30000, "Blob", "Blob1",
                    Input("Count", IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_INT, ints: "3 4"),
                    Input("Score", IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_FLOAT, floats: "0.5"),
                    Input("Label", IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_STRING, strings: "ok"))));

            Assert.NotNull(procedure);
            Assert.Equal(flow, procedure.Name);
            // The procedure holds exactly this one module.
            var blob = procedure.Modules.Single();
            Assert.Equal("Blob1", blob.Name);

            procedure.Run();

            // The work-status notification of the run reaches the procedure.
            Assert.Equal(1u, procedure.ExecuteCount);
            var output = new DynamicOutput(blob);
            // The Ints text "3 4" comes back as two ints.
            Assert.Equal(new[] { 3, 4 }, output.GetOutputInt("Count").pIntVal);
            Assert.Equal(new[] { 0.5f }, output.GetOutputFloat("Score").pFloatVal);
            Assert.Equal("ok", output.GetOutputString("Label").astStringVal[0].strValue);
            // A name of another type is not found.
            Assert.Throws<VmException>(() => output.GetOutputInt("Score"));
        }

        /// <summary>
        /// A POINT input is set through DynamicInput; a wrong type and an unknown name each throw
        /// with their own error code.
        /// </summary>
        [Fact]
        public void TypedInputsAreSetAndAWrongTypeIsRefused()
        {
            string flow = NewName("Flow");
            var procedure = LoadProcedure(Module(10000, flow, flow));
            AddPointInput(procedure, "Pt");
            var input = new DynamicInput(procedure.ID);

            // DynamicInput takes the name without percent signs: "Pt" for the input listed as
            // "%Pt%".
            input.SetInputPoint("Pt", new List<PointF> { new PointF(1.5f, 2.5f), new PointF(3f, 4f) });
            procedure.Run();

            // The procedure's result carries its inputs: the point's fields, by their names.
            Assert.Equal(new[] { 1.5f, 3f }, procedure.ModuResult.GetOutputFloat("X").pFloatVal);
            Assert.Equal(new[] { 2.5f, 4f }, procedure.ModuResult.GetOutputFloat("Y").pFloatVal);
            // A POINT output whose fields have those names reads them back as points.
            AddPointInput(procedure, "Pt", isOutput: true);
            // The procedure runs again after the output has been added, and the new result is
            // read.
            procedure.Run();
            var points = procedure.ModuResult.GetOutputPointArray("Pt");
            // The points are rebuilt by pairing the X and Y arrays index by index: (1.5, 2.5) and
            // (3, 4).
            Assert.Equal(new[] { 1.5f, 3f }, points.Select(p => p.X));
            Assert.Equal(new[] { 2.5f, 4f }, points.Select(p => p.Y));
            // A POINT input is no circle, and an unknown name matches nothing.
            var wrongType = Assert.Throws<VmException>(() => input.SetInputCircle("Pt", new List<Circle> { new Circle(new PointF(0, 0), 1) }));
            Assert.Equal(-536870129, wrongType.errorCode);
            var noName = Assert.Throws<VmException>(() => input.SetInputPoint("Nothing", new List<PointF> { new PointF(0, 0) }));
            Assert.Equal(-536870130, noName.errorCode);
        }

        /// <summary>
        /// A PIXELIMAGE input with an IMAGE field and a CLASSINFO field is accepted; one whose
        /// field is a FIXTURE is refused.
        /// </summary>
        [Fact]
        public void PixelImageInputTakesImageAndClassInfoFieldsOnly()
        {
            string flow = NewName("Flow");
            var procedure = LoadProcedure(Module(10000, flow, flow));
            // The IMAGE field holds the data and three ints, and the CLASSINFO field holds a name
            // and a gray value.
            Add(procedure.Inputs, Io(procedure, "Pix", "PIXELIMAGE",
                Io(procedure, "Img", "IMAGE", Io(procedure, "Data", "image"), Io(procedure, "W", "int"), Io(procedure, "H", "int"), Io(procedure, "F", "int")),
                Io(procedure, "Cls", "CLASSINFO", Io(procedure, "Name", "string"), Io(procedure, "Gray", "int"))));
            Add(procedure.Inputs, Io(procedure, "Bad", "PIXELIMAGE",
                Io(procedure, "Fx", "FIXTURE", Io(procedure, "A", "int"), Io(procedure, "B", "int"), Io(procedure, "C", "int"), Io(procedure, "D", "int"))));
            // Four bytes hold a 2 × 2 MONO8 image at one byte per pixel; the test owns the memory
            // and frees it in finally.
            IntPtr data = Marshal.AllocHGlobal(4);
            try
            {
                var image = new PixelImage
                {
                    Image = new ImageBaseData_V2(data, 4, 2, 2, VMPixelFormat.IMAGE_PIXEL_FORMAT_MONO8),
                    Info = new List<ClassInfo> { new ClassInfo { Name = "bg", GrayValue = 0 }, new ClassInfo { Name = "fg", GrayValue = 255 } },
                };
                var input = new DynamicInput(procedure.ID);

                input.SetInputPixelImage("Pix", image);
                procedure.Run();
                // W comes from the image width; Gray gets one value per ClassInfo in list order, 0
                // for "bg" and 255 for "fg".
                Assert.Equal(new[] { 2 }, procedure.ModuResult.GetOutputInt("W").pIntVal);
                Assert.Equal(new[] { 0, 255 }, procedure.ModuResult.GetOutputInt("Gray").pIntVal);

                // A field that is neither an IMAGE nor a CLASSINFO is a wrong layout.
                var wrong = Assert.Throws<VmException>(() => input.SetInputPixelImage("Bad", image));
                Assert.Equal(-536870129, wrong.errorCode);
            }
            finally
            {
                Marshal.FreeHGlobal(data);
            }
        }

        /// <summary>
        /// Renaming an input or removing it changes the input list the server holds for the
        /// procedure.
        /// </summary>
        [Fact]
        public void RenamingOrRemovingADynamicInputResendsTheInputList()
        {
            string flow = NewName("Flow");
            var procedure = LoadProcedure(Module(10000, flow, flow));
            var point = AddPointInput(procedure, "Pt");
            // A newly added input is listed on the server at once, under its wrapped name.
            Assert.Equal(new[] { "%Pt%" }, InputNames(procedure.ID));

            // Setting Name sends the list again, so the server shows "%Pos%" right away.
            WithoutUndoRecording(() => point.Name = "%Pos%");
            Assert.Equal(new[] { "%Pos%" }, InputNames(procedure.ID));
            // The resent list is the one the typed inputs are matched against.
            new DynamicInput(procedure.ID).SetInputPoint("Pos", new List<PointF> { new PointF(7, 8) });
            // A name with a path separator is refused and nothing is resent.
            WithoutUndoRecording(() => point.Name = "%A.B%");
            Assert.Equal("%Pos%", point.Name);
            Assert.Equal(new[] { "%Pos%" }, InputNames(procedure.ID));
            // A removed input leaves the list on the server.
            WithoutUndoRecording(() => procedure.Inputs.Remove(point));
            Assert.Empty(InputNames(procedure.ID));
        }

        /// <summary>
        /// SaveAs followed by Load gives a second procedure that keeps the procedure's input, the
        /// module's input and the module's constant binding.
        /// </summary>
        [Fact]
        public void SavedProcedureLoadsWithItsDynamicIOAndBindings()
        {
            string flow = NewName("Flow");
            var procedure = LoadProcedure(Module(10000, flow, flow, Module(30000, "Blob", "Blob1")));
            var blob = procedure.Modules.Single();
            AddPointInput(procedure, "Speed");
            // Root is the module, so this input is listed under the module's ID and not the
            // procedure's.
            Add(blob.Inputs, new DynamicVmIO { Name = "%Img%", TypeName = "int", Root = blob });
            // Threshold is bound to the constant "5", which the loaded copy must return.
            Assert.True(new VmParamSubManager(blob).SetModuleParamBinding("Threshold", "int", IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_ENUM_SUBSCRIBE_VAR_TYPE_CONSTANT, "5"));
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prcx");
            try
            {
                procedure.SaveAs(path, "");
                var loaded = VmProcedure.Load(path);

                // The original procedure stays loaded, so the loaded one gets a different ID.
                Assert.NotEqual(procedure.ID, loaded.ID);
                Assert.Equal(new[] { "%Speed%" }, InputNames(loaded.ID));
                var loadedBlob = loaded.Modules.Single();
                Assert.Equal(new[] { "%Img%" }, InputNames(loadedBlob.ID));
                Assert.Equal("5", new VmParamSubManager(loadedBlob).GetModuleParamBinding("Threshold"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void CopiedProcedureKeepsItsDynamicIO()
        {
            string flow = NewName("Flow");
            var procedure = LoadProcedure(Module(10000, flow, flow));
            AddPointInput(procedure, "Speed");
            Add(procedure.Outputs, Io(procedure, "Out", "int"));
            // The solution's modules are captured so the copy can be found afterwards as the one
            // new VmProcedure.
            var before = VmSolution.Instance.Modules.ToList();

            // Copying edits IO, so it runs without undo recording.
            WithoutUndoRecording(procedure.CopyProcedure);

            // Single throws unless the copy added exactly one procedure.
            var copy = VmSolution.Instance.Modules.Except(before).OfType<VmProcedure>().Single();
            // The copy's input is on the server under the copy's own ID, and both IOs are present
            // on the object.
            Assert.Equal(new[] { "%Speed%" }, InputNames(copy.ID));
            Assert.NotNull(copy.Inputs.GetIO("%Speed%"));
            Assert.NotNull(copy.Outputs.GetIO("%Out%"));
        }

        [Fact]
        public void GlobalVariableModuleIsInTheSolutionWithTheVariablesAsOutputs()
        {
            // SetUp is called directly, because the variables are set before any procedure is
            // loaded.
            SetUp();
            string first = NewName("Var"), second = NewName("Var");
            global::Frontend.Base.Utility.GrobalVariableHelper.SetGlobalVar(first, "1");
            global::Frontend.Base.Utility.GrobalVariableHelper.SetGlobalVar(second, "two");

            var globals = VmSolution.Instance.GetModuleByID(13000);
            // InitGlobalIo builds one output for each global variable, named after the variable.
            globals.InitGlobalIo();

            Assert.Contains(globals, VmSolution.Instance.Modules);
            Assert.NotNull(globals.Outputs.GetIO(first));
            Assert.NotNull(globals.Outputs.GetIO(second));

            // The server counts the bindings that write into each variable (the picker hides those).
            string flow = NewName("Flow");
            var procedure = LoadProcedure(Module(10000, flow, flow));
            var output = Add(procedure.Outputs, Io(procedure, "Out", "string"));
            // The procedure output is bound to the first variable only, so only that variable
            // should be counted.
            WithoutUndoRecording(() => global::Apps.XmlParser.ParamTab.VmModuleExtern.BindingGlobalVariable(output, first));
            // The raw bytes of an IMVS_GLOBALVALUE_LIST are pinned so their address can be
            // marshalled; the handle is freed right after, because PtrToStructure copies the data.
            byte[] bytes = ((IUserBytesData)globals.Params)["GlobalValueList"];
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            var list = (IMVS_GLOBALVALUE_LIST)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(IMVS_GLOBALVALUE_LIST));
            handle.Free();
            // Only the first nCount entries are valid; each UTF-8 name becomes the key for its
            // count.
            var counts = list.stGlobalValue.Take(list.nCount).ToDictionary(p => StringUtil.UTF8GetString(p.chszValueName), p => p.nCount);
            Assert.Equal(1, counts[first]);
            // The variable with no binding is listed with a count of 0.
            Assert.Equal(0, counts[second]);
        }

        [Fact]
        public void ModulesThatRunBeforeAModuleAreItsFrontModules()
        {
            string flow = NewName("Flow");
            // Three Blob modules in file order, so Blob1 comes before Blob2 and Blob3 after it.
            var procedure = LoadProcedure(Module(10000, flow, flow, Module(30000, "Blob", "Blob1"), Module(30001, "Blob", "Blob2"), Module(30002, "Blob", "Blob3")));
            var blob2 = procedure.Modules.Single(p => p.Name == "Blob2");

            // Blob2's front items are Blob1 and then the procedure itself; Blob3 is left out.
            Assert.Equal(new[] { "Blob1", flow }, blob2.GetFrontParamItems().Select(p => p.Name));
        }

        [Fact]
        public void ParameterBindingIsSetReadAndDeleted()
        {
            string flow = NewName("Flow");
            var procedure = LoadProcedure(Module(10000, flow, flow, Module(30000, "Blob", "Blob1")));
            var blob = procedure.Modules.Single();
            var manager = new VmParamSubManager(blob);

            // A constant binding of "5" to the int parameter Threshold.
            Assert.True(manager.SetModuleParamBinding("Threshold", "int", IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_ENUM_SUBSCRIBE_VAR_TYPE_CONSTANT, "5"));
            Assert.Equal("5", manager.GetModuleParamBinding("Threshold"));

            Assert.True(manager.DelModuleParamBinding("Threshold", "int"));
            // After deletion the binding reads as an empty string, not null.
            Assert.Equal("", manager.GetModuleParamBinding("Threshold"));
        }

        [Fact]
        public void ParameterBoundToAnIOReadsAsTheIOPathWithItsIndex()
        {
            string flow = NewName("Flow");
            var procedure = LoadProcedure(Module(10000, flow, flow, Module(30000, "Blob", "Blob1")));
            var blob = procedure.Modules.Single();
            AddPointInput(procedure, "Pt");

            // A SYS_VARIABLE binding names its target module and parameter, here the procedure's
            // "%Pt%" input, with the constant index "2".
            Assert.True(new VmParamSubManager(blob).SetModuleParamBinding("Center", "float", IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_ENUM_SUBSCRIBE_VAR_TYPE_SYS_VARIABLE,
                targetModuleId: procedure.ID, targetParamName: "%Pt%",
                indexType: IMVS_ENUM_SUBSCRIBE_INDEX_TYPE.IMVS_ENUM_SUBSCRIBE_INDEX_TYPE_CONSTANT, indexConstantValue: "2"));

            // The read-back form is the procedure name, a dot, the IO name, then the index in
            // brackets.
            Assert.Equal(flow + ".%Pt%[2]", new VmParamSubManager(blob).GetModuleParamBinding("Center"));
        }

        [Fact]
        public void ModuleIsFoundByPathAndById()
        {
            string flow = NewName("Flow");
            var procedure = LoadProcedure(Module(10000, flow, flow, Module(30000, "Blob", "Blob1"), Module(30001, "Blob", "Blob2")));
            var listed = procedure.GetAllModuleList();
            // Only the first nNum entries of astModuleInfo are filled, so the search is limited to
            // them.
            uint blob2Id = listed.astModuleInfo.Take((int)listed.nNum).Single(p => p.strDisplayName == "Blob2").nModuleID;

            // Found on the server before the procedure's modules were loaded: the procedure then
            // reuses the module built for the search.
            var byId = VmSolution.Instance.GetModuleByID(blob2Id);
            Assert.Equal("Blob2", byId.Name);
            // The procedure's module list holds the very object that the ID search returned.
            Assert.Same(byId, procedure.Modules.Single(p => p.Name == "Blob2"));

            // A path is the procedure name, a dot, then the module's name.
            var byPath = VmSolution.Instance[flow + ".Blob2"];
            Assert.Same(byId, byPath);
            Assert.Equal(flow + ".Blob2", byId.FullName);
            Assert.Same(procedure, VmSolution.Instance[flow]);
            // A name that matches no module gives null rather than throwing.
            Assert.Null(VmSolution.Instance[flow + ".Blob3"]);
            // An ID 1000 above Blob2's matches no module and gives null.
            Assert.Null(VmSolution.Instance.GetModuleByID(blob2Id + 1000));
        }

        [Fact]
        public void RunPolicyOfTheProcedureReachesTheServer()
        {
            string flow = NewName("Flow");
            var procedure = LoadProcedure(Module(10000, flow, flow));
            // The 64-byte core array has only entry 1 set, and the whole array must come back
            // unchanged.
            var cores = new byte[64];
            cores[1] = 1;

            procedure.SetProcedureRunPolicy(new ProcedureRunPolicy { nThreadNum = 3, chCpuCore = cores });

            // The server's custom policy list holds entries for several processes; the entry for
            // this procedure's ID is picked.
            var policy = ServerSDKManager.serverSDKManager.mVmInterfaceManager.GetProcedureRunPolicy().Value.stCustomRunPolicy.stPolicyList.Single(p => p.nProcessID == procedure.ID);
            Assert.Equal(3, policy.nThreadNum);
            Assert.Equal(cores, policy.chCpuCore);
        }

        [Fact]
        public void ContinuousRunStartsAndStops()
        {
            string flow = NewName("Flow");
            var procedure = LoadProcedure(Module(10000, flow, flow, Module(30000, "Blob", "Blob1")));
            // The run interval is set before continuous running is switched on.
            procedure.SetContinousRunInterval(5);

            procedure.ContinuousRunEnable = true;
            Assert.True(procedure.ContinuousRunEnable);
            // Polls every 10 ms for up to 200 rounds, about 2 seconds, until two executions have
            // been counted.
            for (int i = 0; i < 200 && procedure.ExecuteCount < 2; i++)
                Thread.Sleep(10);
            Assert.True(procedure.ExecuteCount >= 2);

            procedure.ContinuousRunEnable = false;
            Assert.False(procedure.ContinuousRunEnable);
            // The count is taken after stopping; 100 ms later it must not have grown.
            uint stoppedAt = procedure.ExecuteCount;
            Thread.Sleep(100);
            Assert.Equal(stoppedAt, procedure.ExecuteCount);
            // No run is still in progress after stopping.
            Assert.False(procedure.IsRunning);
        }
    }
}
