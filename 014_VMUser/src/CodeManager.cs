/*
 * Keeps one shared record of which role is logged in, plus an enable flag and a code for each of
 * the admin, tech and operator roles, and can store it in the configuration. To store it, the
 * record is marshalled into a fixed-size byte block, Base64-encoded and saved under the
 * "AccessInfo" key through ConfigurationHelper. Each setter and ResetAccess changes the in-memory
 * record first and then calls SaveAccessInfo, so every change is written straight away.
 * BytesToStruct turns a stored block back into the struct. When the "AccessCheckDisk" setting is
 * "1", the admin setter also binds the record to a volume identifier read through WMI. Registered
 * callbacks and property-change notifications tell listeners about resets and about the current
 * login.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using VM.Utility;
using Apps.Log;
using Apps.Data;

namespace VM.User
{
    /// <summary>
    /// 用户类型:
    /// None:没有登录，但可自由使用
    /// Admin:管理员
    /// Tech:工程师
    /// Operator:操作员
    /// </summary>
    public enum AccessUser
    {
        /// <summary>
        /// Zero is the default for a fresh struct, so until a role is set curLoginUser is None.
        /// IsAllAccessUser treats None as full access, and IsAccessEnable reports false for it.
        /// </summary>
        None = 0,
        Admin,
        Tech,
        Operator
    };

    /// <summary>
    /// 用户相关信息结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AccessUserInfo
    {
        /// <summary>
        /// 当前登录用户
        /// </summary>
        public AccessUser curLoginUser;

        //admin相关
        public bool adminEnable;
        /// <summary>
        /// With the default Ansi character set and Pack = 1, each code takes 32 bytes including its
        /// terminator, so at most 31 characters survive a save. The 3–15 limit in CheckCodeFormat
        /// fits inside that. The whole struct marshals to 176 bytes: three 4-byte bools, a 4-byte
        /// enum, three 32-byte codes and the 64-byte IDInfo.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string adminCode;

        //tech相关
        public bool techEnable;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string techCode;

        //operator相关
        public bool operatorEnable;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string operatorCode;

        /// <summary>
        /// 硬盘标识
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string IDInfo;
    };

    /// <summary>
    /// 用户管理类
    /// </summary>
    public class CodeManager : NotifyPropertyChangedBase
    {
        //回调
        public delegate bool AccessEnableCallBack(bool bEnable, AccessUser curLoginUser);

        /// <summary>
        /// ResetAccess calls this with (false, None), and RefreshTitleShowUserName calls it with
        /// (true, current user). Its return value is ignored in both places.
        /// </summary>
        public AccessEnableCallBack OnAccessEnableCallBack;

        //回调，所有权限的使用
        public delegate bool IsAllAccessCallBack(bool bEnable);

        /// <summary>
        /// ResetAccess calls this with IsAdmin, which it has just set to true.
        /// </summary>
        public IsAllAccessCallBack OnAllAccessCallBack;

        //权限结构体实例对象
        public AccessUserInfo _accessCurUserInfo;

        //用户信息配置文件结点名
        public string accessInfoNodeName = "AccessInfo";

        //软硬加密结点名
        private string SoftEncryptNodeName = "IsSoftEncrypt";

        //当前用户是否admin
        private bool _isAdmin = true;

        #region 单例模式

        private static object syncObj = new object();
        public static CodeManager instance = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        private CodeManager()
        {
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~CodeManager()
        {

        }

        /// <summary>
        /// 获取单例
        /// </summary>
        /// <returns></returns>
        public static CodeManager GetInstance()
        {
            // The lock makes the null check and the creation one atomic step, so threads that call
            // at the same time all get the same instance.
            lock (syncObj)
            {
                if (instance == null)
                {
                    instance = new CodeManager();
                }
                return instance;
            }
        }

        public static CodeManager Instance
        {
            get
            {
                return GetInstance();
            }
        }
        #endregion

        /// <summary>
        /// 是否启用软加密
        /// </summary>
        /// <returns></returns>
        public bool IsUseSoftEncrypt()
        {
            try
            {
                // The setting text goes through Convert.ToBoolean, so "True" or "false" work in
                // any letter case. Any other text throws; the error is logged and thrown again to
                // the caller.
                return Convert.ToBoolean(ConfigurationHelper.GetConfig(SoftEncryptNodeName));
            }
            catch (Exception e)
            {
                LogHelper.Info("读取软加密信息失败:" + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// 是否是管理员账户
        /// </summary>
        /// <returns></returns>
        public bool IsAllAccessUser()
        {
            // None counts as full access here, in line with the enum's meaning of free use without
            // a login.
            if (_accessCurUserInfo.curLoginUser == AccessUser.Admin || _accessCurUserInfo.curLoginUser == AccessUser.None)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 只要是登录账户就需要使用权限
        /// </summary>
        public bool IsAccessEnable
        {
            get
            {
                return _accessCurUserInfo.curLoginUser != AccessUser.None;
            }
        }

        /// <summary>
        /// 当前账户是否是管理员账户
        /// </summary>
        public bool IsAdmin
        {
            get
            {
                return _isAdmin;
            }
            set
            {
                // The notification lets any UI bound to IsAdmin refresh when the value is set.
                _isAdmin = value;
                OnPropertyChanged("IsAdmin");
            }
        }

        /// <summary>
        /// 保存权限信息
        /// </summary>
        /// <returns></returns>
        public bool SaveAccessInfo()
        {
            try
            {
                // The struct is converted to its 176-byte block, which Base64 turns into 236
                // characters (59 groups of 3 bytes, 4 characters each).
                string accessByte = Convert.ToBase64String(StructTOBytes(_accessCurUserInfo));
                ConfigurationHelper.SaveConfig(accessInfoNodeName, accessByte);

                // These notifications fire only after the save succeeds. If saving throws, a
                // message box is shown and false is returned, and no notification is sent.
                OnPropertyChanged("IsAccessEnable");
                OnPropertyChanged("IsAdmin");
            }
            catch (System.Exception exception)
            {
                VM.Controls.DorderixMessageBox.Show("Lang_CfgSaveErr", exception.Message, VM.Controls.MessageIcons.Error, false);
                return false;
            }
            return true;
        }

        public AccessUser GetLoginUser()
        {
            return _accessCurUserInfo.curLoginUser;
        }

		/// <summary>
		/// The bounds are inclusive: "ab" fails and "abc" passes, and 15 characters is the longest
		/// accepted. Callers must pass a non-null string.
		/// </summary>
		public static bool CheckCodeFormat(string tempCode)
		{
			if (tempCode.Length < 3 || tempCode.Length > 15)
			{
				return false;
			}
			return true;
		}

        /// <summary>
        /// 清除该用户权限使用密码
        /// </summary>
        /// <returns></returns>
        public bool ResetAccess()
        {
            // The record is cleared in memory before the callbacks run, so handlers already see
            // the reset state.
            _accessCurUserInfo.curLoginUser = AccessUser.None;
            _accessCurUserInfo.adminEnable = false;
            _accessCurUserInfo.adminCode = null;
            _accessCurUserInfo.techEnable = false;
            _accessCurUserInfo.techCode = null;
            _accessCurUserInfo.operatorEnable = false;
            _accessCurUserInfo.operatorCode = null;

            OnPropertyChanged("LoginUser");
            // Going through the property rather than the field also raises the IsAdmin change
            // notification.
            IsAdmin = true;
            if (OnAllAccessCallBack != null)
            {
                OnAllAccessCallBack(IsAdmin);
            }
            if (OnAccessEnableCallBack != null)
            {
                OnAccessEnableCallBack(false, AccessUser.None);
            }
            // Saving is the last step, and its success decides the return value. The callbacks
            // have already run even if the save fails.
            return SaveAccessInfo();
        }

        /// <summary>
        /// 设置当前admin的密码
        /// </summary>
        /// <param name="bEnable">配置所需的密码开关</param>
        /// <param name="adminCode">配置所需的密码</param>
        /// <returns></returns>
        public bool SetAdminEnable(bool bEnable, string adminCode)
        {
            _accessCurUserInfo.adminEnable = bEnable;
            _accessCurUserInfo.adminCode = adminCode;
            // The volume identifier is stored only when the setting is exactly "1"; in any other
            // case IDInfo is emptied. Of the setters, only this one writes IDInfo.
            if (ConfigurationHelper.GetConfig("AccessCheckDisk") == "1")
            {
                _accessCurUserInfo.IDInfo = GetDiskID();
            }
            else
            {
                _accessCurUserInfo.IDInfo = "";
            }
            return SaveAccessInfo();
        }

        /// <summary>
        /// 设置当前tech的密码
        /// </summary>
        /// <param name="bEnable">配置所需的密码开关</param>
        /// <param name="techCode">配置所需的密码</param>
        /// <returns></returns>
        public bool SetTechEnable(bool bEnable, string techCode)
        {
            // Unlike the admin setter, this leaves IDInfo unchanged.
            _accessCurUserInfo.techEnable = bEnable;
            _accessCurUserInfo.techCode = techCode;
            return SaveAccessInfo();
        }

        /// <summary>
        /// 设置当前operator的密码
        /// </summary>
        /// <param name="bEnable">配置所需的密码开关</param>
        /// <param name="operatorCode">配置所需的密码</param>
        /// <returns></returns>
        public bool SetOperatorEnable(bool bEnable, string operatorCode)
        {
            _accessCurUserInfo.operatorEnable = bEnable;
            _accessCurUserInfo.operatorCode = operatorCode;
            return SaveAccessInfo();
        }

        /// <summary>
        /// 当前admin获取原密码
        /// </summary>
        /// <param name="bEnable"></param>
        /// <param name="adminCode"></param>
        /// <returns></returns>
        public bool GetAdminCode(out bool bEnable, out string adminCode)
        {
            // This copies the stored flag and code as they are and always returns true. The tech
            // and operator getters below work the same way.
            bEnable = _accessCurUserInfo.adminEnable;
            adminCode = _accessCurUserInfo.adminCode;
            return true;
        }

        /// <summary>
        /// 当前tech获取原密码
        /// </summary>
        /// <param name="bEnable"></param>
        /// <param name="techCode"></param>
        /// <returns></returns>
        public bool GetTechCode(out bool bEnable, out string techCode)
        {
            bEnable = _accessCurUserInfo.techEnable;
            techCode = _accessCurUserInfo.techCode;
            return true;
        }

        /// <summary>
        /// 当前operator获取原密码
        /// </summary>
        /// <param name="bEnable"></param>
        /// <param name="operatorCode"></param>
        /// <returns></returns>
        public bool GetOperatorCode(out bool bEnable, out string operatorCode)
        {
            bEnable = _accessCurUserInfo.operatorEnable;
            operatorCode = _accessCurUserInfo.operatorCode;
            return true;
        }

        /// <summary>
        /// 刷新当前用户名,调用此接口后会更改窗体标题为当前的用户名
        /// </summary>
        public void RefreshTitleShowUserName()
        {
            // The code reads through the singleton rather than this. Nothing happens when no role
            // is logged in.
            AccessUser curLogin = GetInstance()._accessCurUserInfo.curLoginUser;
            if(AccessUser.None != curLogin ) 
            {
                if (GetInstance().OnAccessEnableCallBack != null)
                {
                    GetInstance().OnAccessEnableCallBack(true, curLogin);
                }
            }
        }

        /// <summary>
        /// 获取当前硬盘的信息
        /// </summary>
        /// <returns></returns>
        public static string GetDiskID()
        {
            string diskId = "";
            try
            {
                // Takes the first character of the application's base directory, for example "C"
                // from "C:\App\", to pick out its volume.
                string appDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase.Substring(0, 1);
                // Every Win32_Volume whose Caption starts with that same character, compared
                // case-sensitively, adds its Caption followed by its DeviceID to the identifier.
                foreach (ManagementObject mo in new ManagementObjectSearcher(new SelectQuery("Win32_Volume")).Get())
                {
                    string caption = mo.Properties["Caption"].Value.ToString();
                    string deviceID = mo.Properties["DeviceID"].Value.ToString();
                    if (caption.Substring(0, 1) == appDir)
                    {
                        diskId += caption;
                        diskId += deviceID;
                    }
                }

                LogHelper.Info("获取本机硬盘标识:" + diskId);
                // The identifier is cut to 63 characters so it fits the 64-byte IDInfo field
                // together with the terminator.
                if (diskId.Length > 63)
                {
                    diskId = diskId.Substring(0, 63);
                }
                LogHelper.Info("截断本机硬盘标识:" + diskId);        
            }
            catch (Exception e)
            {
                LogHelper.Info("获取本机硬盘标识失败:" + e.Message);
                // Any exception, whether from WMI or from a missing property value, gives the
                // fixed text "unknow" instead.
                diskId = "unknow";
            }
            return diskId;
        }

        /// <summary>
        /// SHA256加密
        /// </summary>
        /// <param name="originCode"></param>
        /// <returns></returns>
        private static string GetUserHash(string originCode)
        {
            string cl = originCode;
            string pwd = "";
            // A SHA-256 digest is 32 bytes, and formatting each byte with X2 gives a 64-character
            // uppercase hex string.
            SHA256 sha = SHA256.Create();//实例化一个SHA256对像
            // 加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　
            byte[] s = sha.ComputeHash(Encoding.UTF8.GetBytes(cl));
            for (int i = 0; i < s.Length; i++)
            {
                // 将得到的字节格式化为两位大写十六进制字符
                pwd = pwd + s[i].ToString("X2");
            }
            return pwd;
        }

        /// <summary>
        /// 获取节点
        /// </summary>
        /// <param name="xDoc"></param>
        /// <param name="nodename"></param>
        /// <returns></returns>
        private XElement GetElement(XDocument xDoc, string nodename)
        {
            if (xDoc.Root == null)
            {
                return null;
            }
            // Only direct children of the root are searched. This returns null when the document
            // has no root or no matching child, and throws when more than one child has that name.
            return xDoc.Root.Elements().SingleOrDefault(p => p.Name == nodename);
        }

        /// <summary>
        /// bytes转struct结构
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public object BytesToStruct(byte[] bytes, Type type)
        {
            // This is the size of the type's unmanaged layout, 176 bytes for AccessUserInfo.
            int size = Marshal.SizeOf(type);
            Math.Log(size, 1);

            //byte数组长度小于结构体的size，肯定是错误的
            if (size > bytes.Length)
            {
                // A shorter array returns null. Bytes past the struct size are ignored, because
                // only the first size bytes are copied.
                return null;
            }

            //分配结构体大小的内存空间
            IntPtr structPtr = Marshal.AllocHGlobal(size);

            //将byte数组拷到分配好的内存空间
            Marshal.Copy(bytes, 0, structPtr, size);

            //将内存空间转换为目标结构体
            object obj = Marshal.PtrToStructure(structPtr, type);

            //释放内存空间
            Marshal.FreeHGlobal(structPtr);

            //返回结构体
            return obj;
        }

        /// <summary>
        /// struct转bytes
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public byte[] StructTOBytes(object obj)
        {
            //得到结构体的大小
            int size = Marshal.SizeOf(obj);

            //byte数组
            byte[] bytes = new byte[size];

            //分配结构体大小的内存空间  
            IntPtr structPtr = Marshal.AllocHGlobal(size);

            //将结构体拷到分配好的内存空间  
            Marshal.StructureToPtr(obj, structPtr, false);

            //从内存空间拷到byte数组  
            Marshal.Copy(structPtr, bytes, 0, size);

            //释放内存空间  
            Marshal.FreeHGlobal(structPtr);

            //返回byte数组  
            return bytes;
        }
    }
}
