/*
 * Keeps one shared instance that holds the tool function source hosts, which come from a factory
 * delegate given to InitServer. InitServer stores the first non-null factory and calls
 * InitiSources. InitiSources reloads the host list and clears DataSourceHelper's lookup caches, so
 * later lookups search the new hosts. Readers get a copied array taken under a lock. The class
 * also gathers the modules of every procedure in the current VM solution and wraps each one in a
 * ModuleTagInfoProxy, grouped by its parent's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Frontend.Base.Interface;
using Frontend.Base.Utility;

namespace Frontend.Base
{
    /// <summary>
    /// 算法服务模块访问器
    /// </summary>
    public class ServerManager
    {
        /// <summary>
        /// While this is null, InitiSources keeps the current list and only clears the caches.
        /// </summary>
        private Func<List<ToolFunctionSourceModle>> _getToolFunctionSourcesFunc;

        #region Propertys
        private List<ToolFunctionSourceModle> _toolFunctionSources = new List<ToolFunctionSourceModle>();
        /// <summary>
        /// Guards the copy made in GetToolFunctionSources.
        /// </summary>
        private readonly object _toolFuncLock = new object();

        private static ServerManager _instance;
        public bool Refresh { get; set; }

        public static ServerManager Instance
        {
            get
            {
                // The instance is created on first access, and the private constructor makes this
                // property the only way to get one.
                return _instance ?? (_instance = new ServerManager());
            }
        }

        #endregion

        private ServerManager()
        {
        }

        public void InitiSources()
        {
            if (_getToolFunctionSourcesFunc!=null)
            {
                // The whole list is replaced by the factory's result, not merged with the old one.
                _toolFunctionSources =_getToolFunctionSourcesFunc.Invoke();
            }
            // Cleared after reloading so cached lookups cannot return entries from the previous
            // hosts.
            DataSourceHelper.ClearCache();
        }

        public void InitServer(Func<List<ToolFunctionSourceModle>> tfunc = null)
        {
            // Only the first non-null factory is kept; a later call with another factory still
            // reloads, but with the stored one.
            if (_getToolFunctionSourcesFunc == null && tfunc != null)
                _getToolFunctionSourcesFunc = tfunc;

            InitiSources();
        }

        public IDataSourceHost[] GetDataSources()
        {
            // The hosts are the tool function sources gathered by InitServer's factory.
            return GetToolFunctionSources();
        }

        public ToolFunctionSourceModle[] GetToolFunctionSources()
        {
            ToolFunctionSourceModle[] sources;
            lock (_toolFuncLock)
            {
                // Copying under the lock gives the caller a snapshot that later reloads do not
                // change.
                sources = _toolFunctionSources.ToArray();
            }
            return sources;
        }


        /// <summary>
        /// 获得加载的所有模块列表，
        /// </summary>
        /// <returns></returns>
        public List<VM.Core.VmModule> GetAllModules()
        {
            var list = new List<VM.Core.VmModule>();
            // Only top-level entries that are VmProcedure are walked, and GetAllModule fills the
            // list passed to it with that procedure's modules.
            var processes = VM.Core.VmSolution.Instance.Modules.OfType<VM.Core.VmProcedure>();
            foreach (var process in processes)
            {
                var mlists = new List<VM.Core.VmModule>();

                process.GetAllModule(mlists);

                list.AddRange(mlists);
            }

            return list;
        }
        /// <summary>
        /// 获得所有模块的访问代理列表
        /// </summary>
        /// <returns></returns>
        public List<ModuleTagInfoProxy> GetAllModulesForAccess()
        {
            // 先获得所有模块
            var list = GetAllModules();

            //先根据ID 排序，然后创建一个ModuleTagInfoProxy 放置 对应的 模块，并初始化  它的Group 属性。
            var infos = list.OrderBy(p => p.ID).
                Select(p => new ModuleTagInfoProxy(p)
                {
                    Group = FindProcessName(p)
                }).ToList();
            // Proxies come out in ascending module ID order, each with Group set to its parent's
            // full name.
            return infos;
        }

        /// <summary>
        /// 获得模块所在流程的名称
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public  string FindProcessName(VM.Core.VmModule m)
        {
            // A module without a parent gets an empty group name rather than null.
            return m.Parent?.FullName ?? string.Empty;
        }
    }
}
