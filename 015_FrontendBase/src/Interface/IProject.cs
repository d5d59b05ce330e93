/*
 * Contract for a project that raises pre-save, pre-load, load result and save-finished events and
 * holds the current solution file name.
 */
using System;
using Apps.Interface;

namespace Frontend.Base.Interface
{
    public interface IProject
    {
        event EventHandler OnPreSaveProject;
        event EventHandler OnPreLoadProject;

        event EventHandler OnLoadSucceed;
        event EventHandler OnLoadFailed;

        event SolutionEventHandler OnSaveFinish;

        string strCurrentSolutionFileName { get; set; }
        bool NeedShowSaveNotice { get; set; }
        bool GetRunnable();

        bool IsSingleRunEnable { get; }
    }
}
