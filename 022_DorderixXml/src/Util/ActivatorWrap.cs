using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Dorderix.Util
{
    /// <summary>
    /// 按类型全名创建实例。TypeTable（全名 -> Type）和 AssemblyTable（程序集全名 -> Assembly）
    /// 收录当前应用域已加载及之后加载的全部程序集。
    /// </summary>
    public static class ActivatorWrap
    {
        public static readonly Hashtable TypeTable = new Hashtable();

        public static readonly Hashtable AssemblyTable = new Hashtable();

        /// <summary>
        /// 是否忽略未知类型：为 true 时 CreateInstance(string) 对未知类型返回 null，否则抛出异常
        /// </summary>
        public static bool IgnoreUnknown;

        private static readonly object syncObj = new object();

        static ActivatorWrap()
        {
            AppDomain.CurrentDomain.AssemblyLoad += (s, e) => Register(e.LoadedAssembly);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Register(assembly);
            }
        }

        private static void Register(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(p => p != null).ToArray();
            }
            catch (Exception)
            {
                types = new Type[0];
            }

            lock (syncObj)
            {
                AssemblyTable[assembly.FullName] = assembly;
                foreach (Type type in types)
                {
                    if (type.FullName != null && !TypeTable.ContainsKey(type.FullName))
                    {
                        TypeTable[type.FullName] = type;
                    }
                }
            }
        }

        public static object CreateInstance(string typeName)
        {
            return CreateInstance(typeName, null);
        }

        public static object CreateInstance(string typeName, object[] args)
        {
            Type type = TypeTable[typeName] as Type;
            if (type == null)
            {
                if (IgnoreUnknown) return null;
                throw new TypeLoadException("未知类型:" + typeName);
            }
            return CreateInstance(type, args);
        }

        public static object CreateInstance(Type type)
        {
            return Activator.CreateInstance(type, true);
        }

        public static object CreateInstance(Type type, object[] args)
        {
            return args == null ? CreateInstance(type) : Activator.CreateInstance(type, args);
        }

        /// <summary>
        /// 加载程序集文件并收录其类型；loadFrom 为 true 时按加载上下文加载（同目录的依赖可被找到）
        /// </summary>
        public static Assembly LoadAssembly(string fileName, bool loadFrom)
        {
            Assembly assembly = loadFrom ? Assembly.LoadFrom(fileName) : Assembly.LoadFile(Path.GetFullPath(fileName));
            Register(assembly);
            return assembly;
        }

        /// <summary>
        /// 按文件路径查找已收录的程序集，没有则返回 null
        /// </summary>
        public static Assembly GetAssemblyByFileName(string fileName)
        {
            string fullName = Path.GetFullPath(fileName);
            lock (syncObj)
            {
                return AssemblyTable.Values.OfType<Assembly>().FirstOrDefault(p =>
                    !p.IsDynamic && p.Location.Length > 0 && string.Equals(Path.GetFullPath(p.Location), fullName, StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
