/*
 * Dynamic object whose members live in a thread-safe name-to-value dictionary: AddProperty creates
 * or overwrites entries, while dynamic assignment can only change entries that already exist.
 * Dynamic reads, GetValue and the live dictionary returned by GetProperties all see the same
 * store, and Init empties it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace Apps.Data
{
    /// <summary>
    /// 工具动态对象
    /// </summary>
    public class DefaultDynamicObject : DynamicObject
    {
        /// <summary>
        /// 默认输出属性
        /// </summary>
        private ConcurrentDictionary<string, object> Properties = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// 添加属性
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        /// <param name="value">属性值</param>
        public void AddProperty(string propertyName, object value = null)
        {
            if (!Properties.Keys.Contains(propertyName))
            {
                _ = Properties.TryAdd(propertyName, value);
            }
            else
            {
                Properties[propertyName] = value;
            }

        }
        /// <summary>
        /// 移除属性
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        public void RemoveProperty(string propertyName)
        {
            if (Properties.Keys.Contains(propertyName))
            {
                _ = Properties.TryRemove(propertyName, out _);
            }
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return Properties?.Select(p => p.Key);
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="binder">绑定器</param>
        /// <param name="value">属性值</param>
        /// <returns></returns>
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // Assigning an unknown name is ignored yet still reports success, so no binder error
            // is raised and no member is created.
            if (Properties.Keys.Contains(binder.Name))
            {
                Properties[binder.Name] = value;
            }

            return true;
        }


        /// <summary>
        /// 获取属性值
        /// </summary>
        /// <param name="binder">绑定器</param>
        /// <param name="result">输出值</param>
        /// <returns></returns>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Returns false for an unknown name, which makes a dynamic read of that name fail at
            // run time.
            return Properties.TryGetValue(binder.Name,out result);
        }

        /// <summary>
        /// 获取动态对象的属性集合
        /// </summary>
        /// <returns></returns>
        public ConcurrentDictionary<string, object> GetProperties()
        {
            return Properties;
        }

        public override string ToString()
        {
            // Each value is followed by a space, and IFormattable values use "f3", so 1.23456 and
            // 2 give "1.235 2.000 "; order follows dictionary enumeration, not insertion.
            return Properties.Values.Aggregate("", (current, value) => current + $"{value:f3} ");
        }

        public void Init()
        {
            Properties.Clear();
        }

        public object GetValue(string key)
        {
            // A missing key gives null, which cannot be told apart from a property stored as null.
            Properties.TryGetValue(key, out var value);
            return value;
        }
    }
}
