/*
 * Turns text addresses into IDataSource entries taken from ServerManager's hosts. There are three
 * lookup forms: a module name plus filter name with a value type, a three-part '+'-separated
 * address, and a module address that yields all of its entries. Each form has its own dictionary
 * cache under its own lock. ClearCache empties all three and is called when ServerManager reloads
 * its hosts. Two small helpers strip one enclosing pair of % signs or parentheses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Frontend.Base.Interface;
using VM.PlatformSDKCS;

namespace Frontend.Base.Utility
{
    public static class DataSourceHelper
    {
        private static IDataSource p_FindDataSource(this string path,string valueType)
        {
            // The text before the last space is the module part, and the whole path is matched
            // later; no space (-1) or a leading space (0) gives null.
            var lastIndex = path.LastIndexOf(" ", StringComparison.Ordinal);
            if (lastIndex < 1)
                return null;

            var datasources = ServerManager.Instance.GetDataSources();
            if (datasources == null) return null;

            var modulename = path.Substring(0, lastIndex);

            // A host matches when the module part starts with the host's ToString() up to the
            // first '_'. Its entries are then matched by rebuilding "prefix + space + FilterName"
            // and comparing it with the full path and the value type. For example, a host text
            // "Mod1_7" gives the prefix "Mod1", and an entry whose text is "a b Width" rebuilds as
            // "Mod1 Width".
            var selected = from source in datasources
                           let mname = source.ToString().Split('_')[0]
                           where modulename.StartsWith(mname)
                           from filter in source.DataSources
                           let full = mname + " " + FilterName(filter)
                           where full == path && valueType == filter.Type
                           select filter;

            return selected.FirstOrDefault();
        }


        public static string FilterName(this IDataSource filter)
        {
            string s = filter.ToString();

            // Returns everything after the second space: "a b c d" gives first space at 1, second
            // at 3, so index 4 yields "c d". With fewer than two spaces, IndexOf returns -1, the
            // index becomes 0 and the whole string is returned.
            int index = s.IndexOf(' ', s.IndexOf(' ') + 1) + 1;

            return s.Substring(index);
        }

        /// <summary>
        /// 根据地址和要选择的数据类型选择对应的基础数据
        /// </summary>
        /// <param name="path"></param>
        /// <param name="valueType"></param>
        /// <returns></returns>
        public static IDataSource FindDataSource(this string path,string valueType)
        { //全局变量做特殊处理 ：假如全局变量有相同的名字那么我们肯定是根据全局变量选择的类型 来选择 ，否则会有时是int  有时是string

            if (string.IsNullOrWhiteSpace(path))
                return null;

            // Paths containing "13000 " followed by the resource text have their type normalized,
            // so the same variable resolves to one type whether the caller asked for integerparam
            // or int.
            if (path.Contains( "13000 "+VM.Utility.ResourceHelper.FindResoure("GlobalVariableModule")))
            {
                valueType = GetGlovalvariableSelectedType(valueType);
            }
            IDataSource sou;
            lock (_gcacheLock)
            {
                // The key joins path and type, so one path can hold separate cached entries per
                // value type.
                if (_gcache.TryGetValue(path+" "+ valueType, out sou))
                    return sou;
            }

            sou = p_FindDataSource(path, valueType);
            // Failed lookups are not cached, so they are searched again on every call.
            if (sou == null)
                return null;

            lock (_gcacheLock)
            {
                // Indexer assignment lets two threads that both missed the cache store the same
                // key without throwing.
                _gcache[path + " " + valueType] = sou;
            }


            return sou;
        }

        private static string GetGlovalvariableSelectedType(string valueType)
        {
            // Types other than the five listed become an empty string, which no entry type is
            // likely to equal.
            string type=string.Empty;
            switch (valueType)
            {
                case "integerparam":
                case "int":

                    type = "int";

                    break;
                case "floatparam":
                case "float":

                    type = "float";

                    break;
                case "string":

                    type = "string";

                    break;

            }

            return type;
        }

        /// <summary>
        /// 根据公开地址和内部模块ID地址获取数据源
        /// </summary>
        /// <param name="path"></param>
        /// <param name="valueType"></param>
        /// <returns></returns>
        public static IDataSource FindDataSource(this string path,IBinding pData )
        {
            return FindDataSource(path, pData.ValueType);
        }


        private static readonly Dictionary<string, IDataSource> _cache = new Dictionary<string, IDataSource>();
        private static readonly object _cacheLock = new object();
        public static IDataSource FindDataSource(this string path)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path))
                    return null;

                IDataSource sou;
                lock (_cacheLock)
                {
                    if (_cache.TryGetValue(path, out sou))
                        return sou;
                }


                // The address must split into exactly three parts on '+', for example
                // "addr+x+Width": part 0 is compared with strPubAddress and part 2 with
                // FilterName, and the middle part is not compared.
                var idata = path.Split('+');
                if (idata.Length != 3)
                    return null;

                var datasources = ServerManager.Instance.GetDataSources();
                if (datasources == null) return null;

                sou = (from source in datasources
                       from filter in source.DataSources
                       where filter.FilterName == idata[2] && (filter.strPubAddress == idata[0])
                       select filter).FirstOrDefault();

                if (sou == null)
                    return null;

                lock (_cacheLock)
                {
                    // The first entry stored for a path is kept if another thread added one
                    // meanwhile.
                    if (!_cache.ContainsKey(path))
                        _cache.Add(path, sou);
                }

                return sou;
            }
            catch
            {
                // Any exception during the lookup, including one from ServerManager, is reported
                // as not found.
                return null;
            }
        }

        private static readonly Dictionary<string, IDataSource[]> _caches = new Dictionary<string, IDataSource[]>();
        private static readonly object __cachesLock = new object();
        
        public static IDataSource[] FindDataSourceByModuleAddress(this string address)
        {
            if (string.IsNullOrWhiteSpace(address))
                return null;

            IDataSource[] sou;
            lock (__cachesLock)
            {
                if (_caches.TryGetValue(address, out sou))
                    return sou;
            }

            var datasources = ServerManager.Instance.GetDataSources();
            if (datasources == null)
                return null;

            // Empty results are cached too, so an address with no entries keeps returning an empty
            // array until ClearCache runs.
            sou = (from source in datasources
                   from filter in source.DataSources
                   where filter.strPubAddress == address
                   select filter).ToArray();

            lock (__cachesLock)
            {
                _caches[address] = sou;
            }

            return sou;
        }

        public static void ClearCache()
        {
            lock (__cachesLock)
            {
                _caches.Clear();
            }

            lock (_cacheLock)
            {
                _cache.Clear();
            }

            lock (_gcacheLock)
            {
                _gcache.Clear();
            }
        }

        public static string Convert100SignValue(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return value;

            var retString = value;
            // Only one enclosing pair of % signs is removed, and only when something lies between
            // them: "%x%" becomes "x", while "%%" is returned as it is.
            if (value.StartsWith("%") && value.EndsWith("%") && value.Length > 2)
            {
                retString = value.Substring(1, value.Length - 2);
            }
            return retString;
        }

        public static string RemoveExternParentheses(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return value;

            var retString = value;
            // Same rule for parentheses: "((a))" becomes "(a)" and "()" is unchanged.
            if (value.StartsWith("(") && value.EndsWith(")") && value.Length > 2)
            {
                retString = value.Substring(1, value.Length - 2);
            }
            return retString;
        }

        /// <summary>
        /// Backs the typed FindDataSource lookup; it is declared last but is initialized with the
        /// other static fields before any method runs.
        /// </summary>
        private static readonly Dictionary<string, IDataSource> _gcache = new Dictionary<string, IDataSource>();
        private static readonly object _gcacheLock = new object();
    }
}
