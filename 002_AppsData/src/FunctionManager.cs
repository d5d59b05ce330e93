using System; 
using System.Collections;

namespace Apps.Data
{
    /// <summary>
    /// 执行器
    /// </summary>
    public static class FunctionManager
    {
        /// <summary>
        /// Keys map to Action or Action&lt;T&gt;; the table is a plain Hashtable with no locking.
        /// </summary>
        static Hashtable _RegisterFunction = new Hashtable();

        /// <summary>
        /// 注册执行器
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="act">注册体</param>
        public static void Register(string key , Action act)
        {
            // The first registration wins, and a later one under the same key is ignored.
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
        /// 注册执行器
        /// </summary>
        /// <typeparam name="T">数据类型</typeparam>
        /// <param name="key">键</param>
        /// <param name="act">注册体</param>
        public static void Register<T>(string key, Action<T> act)
        {
            // Shares the key space with the non-generic Register, so one key holds only one
            // delegate of either kind.
            if (!_RegisterFunction.ContainsKey(key))
            {
                _RegisterFunction.Add(key, act);
            }
        }

        /// <summary>
        /// 执行执行器
        /// </summary>
        /// <param name="key">键</param>
        /// <exception cref="Exception">执行异常</exception>
        public static void Execute(string key)
        {
            // An unknown key throws here, whereas FunctionCameraManager.Execute ignores it.
            if (!_RegisterFunction.ContainsKey(key))
            {
                throw new Exception("没有注册此键！");
            }
            // A key registered through Register<T> runs with the default value of T.
            if (_RegisterFunction[key] is Action act)
                act.Invoke();
            else
                (_RegisterFunction[key] as Delegate).DynamicInvoke(new object[] { null });
        }
    }
}
