/*
 * Declares a callback signature that receives a ROI passed as a string.
 */
namespace BrivaVel.ParamTab
{
    public delegate void OnRoiChanged(string roi);
}
