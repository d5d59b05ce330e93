using System;

namespace Apps.Interface
{
    /// <summary>
    /// Handler of a solution event, such as the end of a project save (IProject.OnSaveFinish).
    /// </summary>
    public delegate void SolutionEventHandler(object sender, EventArgs e);
}
