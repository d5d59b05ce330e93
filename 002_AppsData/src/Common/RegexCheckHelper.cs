/*
 * Checks user-entered names and image file paths; each method returns true only when its single
 * rule holds.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Apps.Data.Common
{
    public static class RegexCheckHelper
    {
        static string NamePattern = "^[\\u4e00-\\u9fa5_a-zA-Z0-9]+$";
        static int NameMaxLength = 32;

        public static bool NameCharCheck(string name)
        {
            if (!Regex.IsMatch(name, NamePattern))
            {
                return false;
            }
            return true;
        }

        public static bool NameLengthCheck(string name)
        {
            // The limit is inclusive, so 32 characters pass and 33 fail. An empty string passes
            // this check.
            if (name.Length > NameMaxLength)
            {
                return false;
            }
            return true;
        }
        public static bool ImagePathCheck(string filePath)
        {
            try
            {
                string directoryPath = Path.GetDirectoryName(filePath);
                // A missing directory is created as a side effect, even if the extension check
                // then fails.
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                string ext = Path.GetExtension(filePath);
                // The extension comparison is case-sensitive, so "a.PNG" returns false.
                if (!Directory.Exists(directoryPath) || ext != ".jpg" && ext != ".bmp" && ext != ".png" && ext != ".jpeg")
                {
                    return false;
                }
                else
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
           
        }
    }
}
