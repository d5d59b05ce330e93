/*
 * Procedure variant with fixed state. It always reports not forbidden and ready and ignores writes
 * to either. Its user data returns an empty array for every key and discards writes.
 */
using VM.PlatformSDKCS;

namespace VM.Core
{
    class VmIndependentUserData : UserData
    {
        public override byte[] this[string key] { get => new byte[0]; set { } }
    }

    class VmIndependentProcedure : VmProcedure
    {
        public override UserData UserData { get; } = new VmIndependentUserData();

        public override bool IsForbidden { get => false; set { } }

        public override bool? IsReady { get => true; set { } }

        internal VmIndependentProcedure(uint id, string str) : base(id, str)
        {
        }
        
    }
}
