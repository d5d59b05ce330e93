/*
 * Static name registry that gates two broadcast events: parameter updates and display changes are
 * raised only for names registered beforehand. They are dropped silently for unknown names or when
 * no handler is subscribed.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Apps.Data
{
    public static class PropertyManager
    {
        static Hashtable __RegisterParam = new Hashtable();
        /// <summary>
        /// 更新参数事件
        /// </summary>
        public static event Action<string> UpdataParams;
        /// <summary>
        /// 更新显示切换事件
        /// </summary>
        public static  event Action<string,string> UpdateDisplayStatus;
        /// <summary>
        /// 注册参数
        /// </summary>
        /// <param name="name">参数名称</param>
        public static void Register(string name)
        {
                if (!__RegisterParam.ContainsKey(name))
                {
                    // Only the key matters; the stored value is always null, and registering the
                    // same name twice leaves one entry.
                    __RegisterParam.Add(name, null);
                }
          
        }
     
        /// <summary>
        /// 注销参数
        /// </summary>
        /// <param name="name">参数名称</param>
        public static void UnRegister(string name)
        {
            if (__RegisterParam.ContainsKey(name))
            {
                __RegisterParam.Remove(name);
            }
        }

        /// <summary>
        /// 触发参数更新
        /// </summary>
        /// <param name="name">参数名称</param>
        public static void Execute(string name)
        {
   
                // Handlers run synchronously on the caller's thread, in the order they subscribed.
                if (__RegisterParam.ContainsKey(name))
                {
                    UpdataParams?.Invoke(name);
                }

            
        }

        /// <summary>
        /// Passes both the name and the new display value to UpdateDisplayStatus handlers, under
        /// the same registration check as Execute.
        /// </summary>
        public static void DisplayExecute(string name,string value)
        {
            if (__RegisterParam.ContainsKey(name))
            {
                UpdateDisplayStatus?.Invoke(name,value);
            }
        }

    }
}
