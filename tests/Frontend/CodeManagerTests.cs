using System;
using System.Linq;
using VM.User;
using Xunit;

namespace Tests.Frontend
{
    // SaveAccessInfo (and so Set*Enable and ResetAccess) names the WPF message box and cannot run
    // under Mono: these tests cover the code check, the stored form of the access info and the
    // disk id.
    public class CodeManagerTests
    {
        [Theory]
        [InlineData("abc", true)]
        [InlineData("123456789012345", true)]
        [InlineData("ab", false)]
        [InlineData("1234567890123456", false)]
        public void CodeMustHaveThreeToFifteenCharacters(string code, bool accepted)
        {
            Assert.Equal(accepted, CodeManager.CheckCodeFormat(code));
        }

        [Fact]
        public void AccessInfoIsStoredAsBase64OfTheStructAndReadBack()
        {
            CodeManager manager = CodeManager.Instance;
            var info = new AccessUserInfo
            {
                curLoginUser = AccessUser.Tech,
                adminEnable = true, adminCode = "admin1",
                techEnable = true, techCode = "tech22",
                operatorEnable = false, operatorCode = "op333",
                IDInfo = "C:\\\\?\\Volume{1}\\",
            };
            string stored = Convert.ToBase64String(manager.StructTOBytes(info));

            byte[] bytes = Convert.FromBase64String(stored);
            var read = (AccessUserInfo)manager.BytesToStruct(bytes, typeof(AccessUserInfo));
            Assert.Equal(AccessUser.Tech, read.curLoginUser);
            Assert.True(read.adminEnable && read.techEnable && !read.operatorEnable);
            Assert.Equal("admin1", read.adminCode);
            Assert.Equal("tech22", read.techCode);
            Assert.Equal("op333", read.operatorCode);
            Assert.Equal(info.IDInfo, read.IDInfo);

            // A shorter entry is refused.
            Assert.Null(manager.BytesToStruct(bytes.Take(bytes.Length - 1).ToArray(), typeof(AccessUserInfo)));
        }

        [Fact]
        public void DiskIdIsAtMost63CharactersAndNeverEmpty()
        {
            // Where WMI is missing (Mono) the id is "unknow".
            string id = CodeManager.GetDiskID();
            Assert.InRange(id.Length, 1, 63);
        }
    }
}
