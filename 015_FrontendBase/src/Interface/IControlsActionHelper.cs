/*
 * Contract that reports a control parameter change and exposes an event for it.
 */
using System;
namespace Frontend.Base.Interface
{
    public interface IControlsActionHelper
    {
        event EventHandler ControlsActionEvnetChangedCallBack;
        void OnControlsActionChanged(string controlName, string paramName, string paramValue);
    }
}
