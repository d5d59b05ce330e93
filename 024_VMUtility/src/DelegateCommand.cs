using System;

namespace VM.Utility
{
    /// <summary>
    /// The Mvvm command under this namespace's name (run commands of a tool's data sources).
    /// </summary>
    public class DelegateCommand : Mvvm.Commands.DelegateCommand
    {
        public DelegateCommand(Action execute) : base(execute)
        {
        }
    }
}
