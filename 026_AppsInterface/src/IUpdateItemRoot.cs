/*
 * Declares how a parameter page root refreshes items by key and dynamic IO by name, and how it
 * updates, lists or removes run-parameter bindings per module.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Apps.Interface
{
    /// <summary>A parameter page root that refreshes its items and parameter subscriptions.</summary>
    public interface IUpdateItemRoot
    {
        void UpdateRootItem(string key);

        void UpdatDynamicIO(string name);

        /// <summary>
        /// Takes an expression tree rather than a delegate, so an implementer can inspect it.
        /// </summary>
        void DeleteRunParamBind(object module, object curModule, Expression<Action<object>> expression);

        void UpdateSingleParamBind(object oldModule, object newModule);

        void UpdateRunParamStatus(IList<string> comNames);

        void UpdateRunParamBind(string moduleName, Dictionary<object, object> moduleMap);

        IList<ISubParam> GetAllRunParamBind(string moduleName);
    }
}
