using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Dorderix.Util
{
    public static class CompressUtil
    {
        /// <summary>
        /// 解压 zip 中的 xml 文件（没有 .xml 项时取第一项）到内存流
        /// </summary>
        public static Stream DecompressToStream(string zipFile)
        {
            using (ZipArchive zip = ZipFile.OpenRead(zipFile))
            {
                ZipArchiveEntry entry = zip.Entries.FirstOrDefault(p => p.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                    ?? zip.Entries.FirstOrDefault();
                if (entry == null)
                    throw new InvalidDataException(zipFile + " is empty.");

                MemoryStream ms = new MemoryStream();
                using (Stream s = entry.Open())
                {
                    s.CopyTo(ms);
                }
                ms.Position = 0;
                return ms;
            }
        }
    }
}
