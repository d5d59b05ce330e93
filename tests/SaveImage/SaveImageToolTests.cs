/*
 * Checks SaveImageTool and SaveImageHelper on module records imported from the server. Import
 * writes a process file with one module of the given type and optional string inputs, imports it,
 * and returns the server's record of that module. The tests build the tool from that record, then
 * run it or read its result, parameters and stored flags. The constructor installs the plug-in
 * before any SaveImageCs type is used, and Dispose deletes the process file.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using SaveImageCs;
using VM.Core;
using VM.PlatformSDKCS;
using Xunit;

namespace Tests.SaveImage
{
    /// <summary>
    /// The save-image module on the stand-in server: a process with one SaveImage module is
    /// imported from a process file, and the module proxy is built from the server's record, as
    /// the module set does when it loads the module.
    /// </summary>
    public class SaveImageToolTests : IDisposable
    {
        /// <summary>
        /// One process file per test instance; Import rewrites it on each call, and Dispose deletes
        /// it.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".prcx");

        public SaveImageToolTests()
        {
            // Runs before any test body names a SaveImageCs type.
            SaveImagePlugin.Install();
        }

        public void Dispose()
        {
            File.Delete(file);
        }

        /// <summary>
        /// Builds a string-typed Input element; its Ints, Floats and Bytes attributes stay empty
        /// and the value goes in a String child.
        /// </summary>
        private static XElement Input(string name, string text)
        {
            return new XElement("Input", new XAttribute("Name", name), new XAttribute("Type", (int)ImvsSdkDefine.IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_STRING),
                new XAttribute("Ints", ""), new XAttribute("Floats", ""), new XAttribute("Bytes", ""), new XElement("String", text));
        }

        /// <summary>
        /// The display name is the type name with "1" appended, as in "SaveImage1".
        /// </summary>
        private static XElement Module(uint id, string name, params object[] content)
        {
            return new XElement("Module", new XAttribute("Id", id), new XAttribute("Name", name), new XAttribute("DisplayName", name + "1"),
                new XAttribute("Type", 0), new XAttribute("Enabled", true), content);
        }

        /// <summary>The server's record of a module of that type, with the given inputs.</summary>
        private ImvsSdkDefine.IMVS_MODULE_INFO Import(string moduleName, params XElement[] inputs)
        {
            string digest;
            using (var sha = SHA256.Create())
                digest = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes("")));
            // The Password digest is passed as extra content of the Process element, next to the
            // module element.
            Module(10000, "Process", new XAttribute("Password", digest), Module(30000, moduleName, inputs)).Save(file);
            var server = ServerSDKManager.serverSDKManager;
            // The process is imported from the file just written, and only its process ID is kept.
            uint process = server.mProcessManager.SyncImportProcess(file, "").Value.nProcID;
            // The process holds exactly one first-layer module, so Single returns its record and
            // throws if there is any other count.
            return server.mModuleManager.GetFirstLayerModuleTree(process, 0).Value.astChildNodeInfo.Single();
        }

        [Fact]
        public void Run_ReturnsTheSavedImageResult()
        {
            // The tool is built from the record of a module whose two string inputs give the
            // values the result should echo.
            var tool = new SaveImageTool(Import("SaveImage", Input("RenderImageName", "render_1.jpg"), Input("OriginImageSavePath", "images/origin")));

            tool.Run();

            SaveImageResult result = tool.ModuResult;
            // A status of 1 after one run, with both strings taken from the inputs.
            Assert.Equal(1, result.ModuStatus);
            Assert.Equal("render_1.jpg", result.RenderImageName);
            Assert.Equal("images/origin", result.OriginImageSavePath);
        }

        [Fact]
        public void ModuResult_BeforeAnyRun_IsEmpty()
        {
            var tool = new SaveImageTool(Import("SaveImage", Input("RenderImageName", "render_1.jpg")));

            SaveImageResult result = tool.ModuResult;

            // Before any run the result has status 0 and empty strings, not null.
            Assert.Equal(0, result.ModuStatus);
            Assert.Equal("", result.RenderImageName);
        }

        /// <summary>
        /// Each address here is refused: too few parts, a part above 255, or no value at all.
        /// </summary>
        [Theory]
        [InlineData("1.2.3")]
        [InlineData("127.0.0.256")]
        [InlineData("300.1.2.3")]
        [InlineData(null)]
        public void ServerIP_RefusesWhatIsNoUnicastAddress(string address)
        {
            var tool = new SaveImageTool(Import("SaveImage"));

            // The refused value is not stored: the parameter stays an empty string.
            Assert.Throws<VmException>(() => tool.ModuParams.ServerIP = address);
            Assert.Equal("", tool.ModuParams.ServerIP);
        }

        [Fact]
        public void GetRelateModuleId_ReadsTheLinkedIdsOfASaveModuleOnly()
        {
            var tool = new SaveImageTool(Import("SaveImage"));
            // The tokens are read as IDs: "3 x 7" gives 3 and 7, and the token that is not a
            // number is dropped.
            tool.Params["InfoConfig"] = "3 x 7";
            // A plain VmModule built from a Blob record, holding the same kind of InfoConfig text.
            var other = new VmModule(Import("Blob"), "Blob");
            other.Params["InfoConfig"] = "3 7";

            Assert.Equal(new uint[] { 3, 7 }, SaveImageHelper.GetRelateModuleId(tool));
            // A module that is not a save module yields no IDs even with a readable InfoConfig.
            Assert.Empty(SaveImageHelper.GetRelateModuleId(other));
        }

        [Fact]
        public void CheckObjectIsDisplay_ReadsTheFlagTheDisplayObjectStores()
        {
            var tool = new SaveImageTool(Import("SaveImage"));
            // A display object stores its flag as "[ParamRoot]_" + its name + "IsDisplay".
            tool.UserData["[ParamRoot]_Circle1IsDisplay"] = StringUtil.UTF8GetBytesPadZero(false.ToString());
            // A value that does not parse as a boolean is stored for Text1.
            tool.UserData["[ParamRoot]_Text1IsDisplay"] = StringUtil.UTF8GetBytesPadZero("maybe");

            // The stored "False" reads as false.
            Assert.False(SaveImageHelper.CheckObjectIsDisplay(tool, "Circle1"));
            // Line1 has no stored flag, and a missing flag reads as true.
            Assert.True(SaveImageHelper.CheckObjectIsDisplay(tool, "Line1"));
            // The value that does not parse as a boolean reads as false.
            Assert.False(SaveImageHelper.CheckObjectIsDisplay(tool, "Text1"));
        }
    }
}
