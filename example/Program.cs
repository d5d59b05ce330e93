using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using VM.Core;
using VM.PlatformSDKCS;

namespace Example
{
    /// <summary>
    /// Loads a procedure with one module on the server stand-in, sets a module parameter, runs the
    /// procedure once and prints the module's typed results.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // A process file as the server stand-in keeps it: one procedure holding a "Blob" module
            // whose inputs become its results when it runs.
            string file = Path.Combine(Path.GetTempPath(), "example.prcx");
            new XElement("Module", new XAttribute("Id", 10000), new XAttribute("Name", "Flow1"), new XAttribute("DisplayName", "Flow1"),
                new XAttribute("Type", 0), new XAttribute("Enabled", true),
                // The stand-in keeps the SHA-256 digest of the process password (here the empty one).
                new XAttribute("Password", "47DEQpj8HBSa+/TImW+5JCeuQeRkm5NMpJWZG3hSuFU="),
                new XElement("Module", new XAttribute("Id", 30000), new XAttribute("Name", "Blob"), new XAttribute("DisplayName", "Blob1"),
                    new XAttribute("Type", 0), new XAttribute("Enabled", true),
                    new XElement("Input", new XAttribute("Name", "Count"), new XAttribute("Type", (int)ImvsSdkDefine.IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_INT),
                        new XAttribute("Ints", "3 4"), new XAttribute("Floats", ""), new XAttribute("Bytes", "")),
                    new XElement("Input", new XAttribute("Name", "Label"), new XAttribute("Type", (int)ImvsSdkDefine.IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_STRING),
                        new XAttribute("Ints", ""), new XAttribute("Floats", ""), new XAttribute("Bytes", ""), new XElement("String", "ok")))).Save(file);

            VmProcedure procedure = VmProcedure.Load(file);
            VmModule blob = procedure.Modules.Single();
            new VmParamSubManager(blob).SetModuleParamBinding("Threshold", "float",
                ImvsSdkDefine.IMVS_ENUM_SUBSCRIBE_VAR_TYPE.IMVS_ENUM_SUBSCRIBE_VAR_TYPE_CONSTANT, "0.5");

            procedure.Run();

            var output = new DynamicOutput(blob);
            Console.WriteLine("{0} run {1}", procedure.Name, procedure.ExecuteCount);
            Console.WriteLine("Count = {0}", string.Join(", ", output.GetOutputInt("Count").pIntVal));
            Console.WriteLine("Threshold = {0}", string.Join(", ", output.GetOutputFloat("Threshold").pFloatVal));
            Console.WriteLine("Label = {0}", output.GetOutputString("Label").astStringVal[0].strValue);
            File.Delete(file);
        }
    }
}
