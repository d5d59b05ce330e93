// Stand-in for the vision platform server SDK (VM.PlatformSDKCS): the base classes of a module's
// parameter and result objects, and of its user data. Parameters, inputs and user data are kept by
// the in-memory Host under the module's ID.
using System;
using System.Globalization;
using static VM.PlatformSDKCS.ImvsSdkDefine;

namespace VM.PlatformSDKCS
{
    public class CModuleParamBase
    {
        public CModuleParamBase(uint moduleID)
        {
            ModuleID = moduleID;
        }

        public uint ModuleID { get; protected set; }

        /// <summary>Gives an image (with its width, height and pixel format) to the module's inputs.</summary>
        public virtual void SetInputImage(InputImageData stImageData)
        {
            if (stImageData == null || stImageData.stImage == null) throw new VmException(ErrorCodes.Params);
            InputItem.SetImage(this, new[] { stImageData.strParamName, stImageData.strParamName + "Width", stImageData.strParamName + "Height", stImageData.strParamName + "PixelFormat" }, stImageData.stImage);
        }
    }

    /// <summary>One named parameter of a module, kept by the server as text.</summary>
    public class ParamItem
    {
        private readonly CModuleParamBase owner;
        private readonly string name;
        private readonly double defaultValue;

        /// <param name="valueKind">1 for numeric parameters whose default is defaultValue, 0 otherwise.</param>
        public ParamItem(CModuleParamBase owner, string name, double defaultValue, int valueKind)
        {
            this.owner = owner;
            this.name = name;
            this.defaultValue = defaultValue;
        }

        private string Get()
        {
            byte[] value = ServerSDKManager.Host.GetParam(owner.ModuleID, name);
            return value == null ? null : StringUtil.UTF8GetString(value);
        }

        private void Set(string value)
        {
            ServerSDKManager.Host.SetParam(owner.ModuleID, name, StringUtil.UTF8GetBytesPadZero(value));
        }

        public bool GetBoolValue()
        {
            string value = Get();
            return value == null ? defaultValue != 0 : value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public void SetBoolValue(bool value)
        {
            // As the front end writes and reads them (bool.Parse).
            Set(value.ToString());
        }

        public int GetIntValue()
        {
            string value = Get();
            int result;
            return value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : (int)defaultValue;
        }

        public void SetIntValue(int value)
        {
            Set(value.ToString(CultureInfo.InvariantCulture));
        }

        public int GetEnumValue()
        {
            return GetIntValue();
        }

        public void SetEnumValue(int value)
        {
            SetIntValue(value);
        }

        public string GetStringValue()
        {
            return Get() ?? "";
        }

        public void SetStringValue(string value)
        {
            Set(value ?? "");
        }
    }

    /// <summary>A module input made of several named sub-inputs (an image with its size and format).</summary>
    public class InputItem
    {
        public enum InputType
        {
            Img,
        }

        private readonly CModuleParamBase owner;
        private readonly InputType type;
        private readonly string[] names;

        public InputItem(CModuleParamBase owner, InputType type, string[] names)
        {
            this.owner = owner;
            this.type = type;
            this.names = names;
        }

        public void SetInputValue(ImageBaseData value)
        {
            if (value == null) throw new VmException(ErrorCodes.Params);
            SetImage(owner, names, value);
        }

        /// <summary>names: image, width, height, pixel format.</summary>
        internal static void SetImage(CModuleParamBase owner, string[] names, ImageBaseData image)
        {
            var host = ServerSDKManager.Host;
            byte[] bytes = image.ImageData ?? new byte[0];
            if (image.DataLen < bytes.Length) Array.Resize(ref bytes, (int)image.DataLen);
            host.SetInput(owner.ModuleID, names[0], new HostValue { Type = IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_IMAGE, Bytes = bytes });
            int[] numbers = { image.Width, image.Height, image.Pixelformat };
            for (int i = 1; i < names.Length && i <= numbers.Length; i++)
            {
                host.SetInput(owner.ModuleID, names[i], new HostValue { Type = IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_INT, Ints = new[] { numbers[i - 1] } });
            }
        }
    }

    /// <summary>The base of a module's result object (filled by ModuleResultManager.SetModuleResult).</summary>
    public class CModuleResultBase
    {
    }

    /// <summary>Named blobs a module keeps on the server for the front end.</summary>
    public class UserData
    {
        private readonly uint moduleId;

        protected UserData()
        {
        }

        public UserData(uint moduleId)
        {
            this.moduleId = moduleId;
        }

        /// <summary>The stored bytes, or null when nothing is stored under key.</summary>
        public virtual byte[] this[string key]
        {
            get
            {
                var module = ServerSDKManager.Host.Get(moduleId);
                lock (ServerSDKManager.Host.Sync)
                {
                    byte[] value;
                    return module.UserData.TryGetValue(key, out value) ? value : null;
                }
            }
            set
            {
                var module = ServerSDKManager.Host.Get(moduleId);
                lock (ServerSDKManager.Host.Sync)
                {
                    module.UserData[key] = value ?? new byte[0];
                }
            }
        }
    }
}
