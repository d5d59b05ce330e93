/*
 * Static registry that maps string keys to callbacks in one shared Hashtable and runs the
 * parameterless ones on demand by key.
 */
using System;
using System.Collections;

namespace Apps.Data
{
    public  static  class FunctionCameraManager
    {
        /// <summary>
        /// One table holds both plain and generic callbacks, so a key names at most one entry of
        /// either kind.
        /// </summary>
        static Hashtable _RegisterFunction = new Hashtable();
        /// <summary>
        /// 注册执行器
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="act">注册体</param>
        public static void Register(string key, Action act)
        {
            // This plain Action overload replaces an existing entry, whereas the generic overload
            // below keeps the first registration for a key and ignores later ones.
            if (!_RegisterFunction.ContainsKey(key))
            {
                _RegisterFunction.Add(key, act);
            }
            else
            {
                _RegisterFunction[key] = act;
            }
        }
        /// <summary>
        /// 注册执行器
        /// </summary>
        /// <typeparam name="T">数据类型</typeparam>
        /// <param name="key">键</param>
        /// <param name="act">注册体</param>
        public static void Register<T>(string key, Action<T> act)
        {
            if (!_RegisterFunction.ContainsKey(key))
            {
                _RegisterFunction.Add(key, act);
            }
        }

        /// <summary>
        /// 注销执行器
        /// </summary>
        /// <param name="key"></param>
        public static void UnRegister(string key)
        {
            if (_RegisterFunction.ContainsKey(key))
            {
                _RegisterFunction.Remove(key);
            }
        }

        /// <summary>
        /// 执行执行器，未注册的键将被忽略
        /// </summary>
        /// <param name="key">键</param>
        public static void Execute(string key)
        {
            // Unregistered keys return silently here, unlike FunctionManager.Execute, which throws
            // for them.
            if (!_RegisterFunction.ContainsKey(key))
            {
                return;
            }

            (_RegisterFunction[key] as Action).Invoke();
        }
    }
}
