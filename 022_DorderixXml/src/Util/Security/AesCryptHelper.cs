// Refusing stand-in: the product hides some of its own XML files under an AES-encrypted root.
// No key and no decrypter is written here; Decrypt always throws, so loading such a file fails
// as it would without the key.
using System;
using Dorderix.Xml;

namespace Dorderix.Util.Security
{
    public class AesCryptHelper : IXmlEncrypt
    {
        private static readonly AesCryptHelper instance = new AesCryptHelper();

        private AesCryptHelper()
        {
        }

        public static AesCryptHelper GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 加密文件的根节点名
        /// </summary>
        public string NodeNameplate
        {
            get { return "AesEncrypt"; }
        }

        public string Decrypt(string cipherText)
        {
            throw new NotSupportedException("加密的 Xml 无法解密：没有密钥。");
        }
    }
}
