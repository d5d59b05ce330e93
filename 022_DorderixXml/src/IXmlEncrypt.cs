namespace Dorderix.Xml
{
    /// <summary>
    /// Xml 加密：加密文件的根节点名为 NodeNameplate，其文本由 Decrypt 还原
    /// </summary>
    public interface IXmlEncrypt
    {
        string NodeNameplate { get; }

        string Decrypt(string cipherText);
    }
}
