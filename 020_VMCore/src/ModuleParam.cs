using System;
using System.Runtime.InteropServices;
using VM.PlatformSDKCS;
using VMControls.Interface;

namespace VM.Core
{
    /// <summary>
    /// A module's parameters on the server: text values by name, binary values by name
    /// (IUserBytesData), and Data, the parameter page root the front end built for the module.
    /// </summary>
    public class ModuleParam : IUserStringData, IUserBytesData, IParent, Apps.Interface.IParamsConfig
    {
        private readonly VmModule owner;

        public ModuleParam(VmModule owner)
        {
            this.owner = owner;
        }

        object IParent.Parent { get => owner; set { } }

        /// <summary>Timeout of the binary data calls, in ms.</summary>
        public int TimeOut { get; set; } = 3000;

        /// <summary>The module's parameter page XML: &lt;Type&gt;.xml in its plug-in folder.</summary>
        public string XmlPath => owner.ModuleDir == null ? null : string.Format("{0}\\{1}.xml", owner.ModuleDir, owner.StrModuleName);

        /// <summary>The parameter page root of the module (built by the parameter pages).</summary>
        public object Data { get; set; }

        public string this[string key]
        {
            get
            {
                string value = null;
                ServerSDKManager.serverSDKManager.mModuleManager.GetParamValue(owner.ID, key, ref value, false);
                return value;
            }
            set
            {
                int nRet = ServerSDKAPI.IMVS_SetParamValue(CVmObjectBase.mhandle, owner.ID, key, value);
                if (nRet != 0)
                    throw new VmException(nRet);
                owner.OnModuleParamChanged(key);
            }
        }

        byte[] IUserBytesData.this[string key]
        {
            get
            {
                IntPtr data;
                int length = ServerSDKManager.serverSDKManager.mModuleManager.GetBinaryData(owner.ID, key, out data, (uint)TimeOut);
                if (length <= 0 || data == IntPtr.Zero) return null;
                var bytes = new byte[length];
                Marshal.Copy(data, bytes, 0, length);
                Marshal.FreeHGlobal(data);
                return bytes;
            }
            set
            {
                int nRet = ServerSDKManager.serverSDKManager.mModuleManager.SetBinaryData(owner.ID, key, value, (uint)TimeOut);
                if (nRet != 0)
                    throw new VmException(nRet);
                owner.OnModuleParamChanged(key);
            }
        }
    }
}
