/*
 * Static helpers for a WPF application. They check e-mail and phone strings with precompiled
 * regexes and read a file's version resource. They also show a file-open dialog, produce an
 * uppercase hex MD5 digest and give a millisecond timestamp string. The Windows version test runs
 * once, when the class initialises, and is cached in IsIsMoreThanWindows7. GetTimestamp measures
 * from the shared unixTime field, so changing that field shifts every timestamp produced
 * afterwards.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO.Compression;
using System.Security.Cryptography;

using MahApps.Metro.Controls;
using Ionic.Zlib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;


namespace SelvaVia
{
    public static class GeneralHelper
    {
        private static Regex emailRegex = new Regex(@"^\s*([A-Za-z0-9_-]+(\.\w+)*@(\w+\.)+\w{2,5})\s*$");

        /// <summary>
        /// 验证邮箱
        /// </summary>
        /// <param name="st"></param>
        /// <returns></returns>
        public static bool IsEmail(string st)
        {
            try
            {
                return emailRegex.IsMatch(st);
            }
            catch
            {
                // A null input makes IsMatch throw ArgumentNullException, so null gives false
                // instead of an exception.
                return false;
            }
        }

        /// <summary>
        /// A match is 7 to 11 characters in all: a leading 1, one character from the bracket set,
        /// one digit, then 4 to 8 digits; "13812345678" matches.
        /// </summary>
        private static Regex phoneRegex = new Regex(@"^1[3|4|5|8][0-9]\d{4,8}$");


        public static bool IsPhone(string st)
        {
            try
            {
                return phoneRegex.IsMatch(st);
            }
            catch
            {
                // As with IsEmail, a null input lands here and returns false.
                return false;
            }
        }

        /// <summary>
        /// 是否高于Windows7的版本
        /// </summary>
        public static readonly bool IsIsMoreThanWindows7 = IsMoreThanWindows7();
        /// <summary>
        /// Unix时间戳基础时间
        /// </summary>
        public static DateTime unixTime = new DateTime(1970, 1, 1, 8, 0, 0);

        /// <summary>
        /// 是否高于Windows7的版本
        /// </summary>
        /// <returns></returns>
        public static bool IsMoreThanWindows7()
        {
            OperatingSystem os = Environment.OSVersion;
            // Any major version above 6, or 6 with minor 2 or more, returns true; 6.1 gives false,
            // while 6.2 and 10.0 give true.
            if (os.Version.Major > 6 || (os.Version.Major == 6 && os.Version.Minor >= 2))
            {
                return true;
            }
            return false;
        }






        /// <summary>
        /// 获取.NET组件版本号
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Version GetEXEVersion(String path)
        {

            // A missing file throws from GetVersionInfo here, outside the try; only parsing
            // failures are caught below.
            string version = System.Diagnostics.FileVersionInfo.GetVersionInfo(path).FileVersion;
            try
            {
                return Version.Parse(version);

            }
            catch
            {
                // A null FileVersion, or text that is not dotted numbers (for example "1, 2, 3,
                // 4"), falls back to 0.1.0.
                return new Version("0.1.0");
            }
        }




        /// <summary>
        /// 文件选择器
        /// </summary>
        /// <returns></returns>
        public static string PickFile(string filter)
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Multiselect = true;
            ofd.Title = "请选择文件";
            ofd.Filter = filter;
            if (ofd.ShowDialog() == true)
            {
                // With several files selected, FileName holds only the first one; cancelling or
                // closing the dialog returns null.
                return ofd.FileName;
            }
            else
            {
                return null;
            }

        }




        /// <summary>
        /// 创建MD5
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string CreateMD5(string input)
        {
            // Use input string to calculate MD5 hash
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                // ASCII encoding turns each non-ASCII character into '?', so such inputs are
                // hashed as if they held question marks.
                byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                // Convert the byte array to hexadecimal string
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // X2 writes two uppercase hex digits per byte, so the 16-byte digest becomes a
                    // 32-character string.
                    sb.Append(hashBytes[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 获取Unix时间表
        /// </summary>
        /// <returns></returns>
        public static string GetTimestamp()
        {
            // Counts from unixTime, a local 1970-01-01 08:00 value, to the local current time;
            // Convert.ToInt64 rounds away the fractional milliseconds.
            long ms = Convert.ToInt64((DateTime.Now - unixTime).TotalMilliseconds);
            return ms.ToString();
        }


    }
}
