/*
 * Pairs a module name with an untyped parameter payload.
 */
using VM.PlatformSDKCS;
using VMControls.Interface;

namespace VM.Core
{
    public class SubscribeParamData
    {
        public string ModuleName { get; set; }
        public object ParamData { get; set; }
    }
}
