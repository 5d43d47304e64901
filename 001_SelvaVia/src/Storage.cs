/*
 * Persists app data as JSON under a SelvaVia folder in the user's Personal (documents) folder,
 * protected with DPAPI. Store and StoreTheas serialize an object, encrypt it with Crypt and write
 * the Base64 text. Get reads, decrypts and deserializes, returning default(T) on any failure, so a
 * missing file looks the same as an unreadable one. The byte[] overload instead writes raw,
 * unencrypted bytes into the Thesaurus subfolder. The writers report failure by returning false
 * rather than throwing.
 */
using Newtonsoft.Json;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.IO;

namespace SelvaVia
{
    public static class Storage
    {
        /// <summary>
        /// Must stay above the path fields that call GetFileDirectory: static initializers run in
        /// textual order, and Path.Combine would throw on a still-null SettingsPath.
        /// </summary>
        public static readonly string SettingsPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SelvaVia");
        public static readonly string ThesaurusPath = GetFileDirectory(FolderNameThesaurus);
        public static readonly string CategorisImagePath = GetFileDirectory(FolderNameThesaurusCategoryImg);
        /// <summary>
        /// Despite the name, this holds the full path of the updater executable inside
        /// SettingsPath.
        /// </summary>
        public static readonly string Update_File = GetFileDirectory(FileNameLatestVerion);
        public static readonly string UserImagePath = GetFileDirectory("userimage.png");
        public const string FileNameTextReplaceDict = "TextReplaceDict.json";
        public const string FileNameRecentlyInputDict = "RecentlyInputDic.json";
        public const string FileNameSettings = "Settings.json";
        public const string FileNameThesaurusCategories = "ThesaurusCategories.json";
        public const string FolderNameThesaurusCategoryImg = "CategoryImage";

        public const string FolderNameThesaurus = "Thesaurus";
        public const string FileNameSysTheas = "SysThesa";

        public const string FileNameUserThesaurusCategories = "UserThesaurusCategories.json";

        
        public const string FileNameLatestVerion = "SelvaVia_Updater.exe";
        public static string GetFileDirectory(string fn)
        {
            return System.IO.Path.Combine(SettingsPath, fn);
        }

        public static string GetThesaurusPath(string fn)
        {
            return System.IO.Path.Combine(ThesaurusPath, fn);
        }
        /// <summary>
        /// filename is joined to SettingsPath, and an existing file with that name is replaced.
        /// </summary>
        public static bool Store(string filename, object data)
        {
            try
            {
                App.CreateFolder(SettingsPath);
                string path = System.IO.Path.Combine(SettingsPath, filename);
                string json = JsonConvert.SerializeObject(data);
                System.IO.File.WriteAllText(path, Crypt(json));
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Unlike Store, path is written exactly as given and not joined to SettingsPath; both
        /// folders are created first so that a path inside ThesaurusPath has an existing parent.
        /// </summary>
        public static bool StoreTheas(string path, object data)
        {
            try
            {
                App.CreateFolder(SettingsPath);
                App.CreateFolder(ThesaurusPath);
                string json = JsonConvert.SerializeObject(data);
                System.IO.File.WriteAllText(path, Crypt(json));
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static void CopyImage(string img)
        {
            CopyFile(img, UserImagePath);
        }
        public static void CopyFile(string srcPath, string desPath)
        {
            try
            {
                // The destination is overwritten, and any copy error, such as a missing source, is
                // swallowed, so the caller gets no sign of failure.
                File.Copy(srcPath, desPath, true);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Bytes are written as they are, with no JSON or encryption step, so Get cannot read these
        /// files back.
        /// </summary>
        public static bool Store(string filename, byte[] b)
        {
            try
            {
                App.CreateFolder(SettingsPath);
                App.CreateFolder(ThesaurusPath);
                string path = System.IO.Path.Combine(ThesaurusPath, filename);
                System.IO.File.WriteAllBytes(path, b);
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static T Get<T>(string fileName)
        {
            string path = System.IO.Path.Combine(SettingsPath, fileName);
            try
            {
                string data = System.IO.File.ReadAllText(path);
                data = Decrypt(data);
                return JsonConvert.DeserializeObject<T>(data);
            }
            catch
            {
                // Covers a missing file, a decryption failure and bad JSON alike; for reference
                // types the caller receives null.
                return default(T);
            }
        }
        /// <summary>
        /// Text is encoded as UTF-16 before protection; with LocalMachine scope the data is tied to
        /// this machine rather than to the user, so a file copied to another machine cannot be
        /// decrypted.
        /// </summary>
        public static string Crypt(string text)
        {
            UnicodeEncoding bs = new UnicodeEncoding();
            var tt = ProtectedData.Protect(bs.GetBytes(text), null, DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(tt);
        }
        /// <summary>
        /// Inverse of Crypt: it throws on text that is not Base64 or was not protected on this
        /// machine, and Get turns that into default(T).
        /// </summary>
        public static string Decrypt(string text)
        {
            UnicodeEncoding bs = new UnicodeEncoding();
            var tt = Convert.FromBase64String(text);
            var tt1 = ProtectedData.Unprotect(tt, null, DataProtectionScope.LocalMachine);
            return bs.GetString(tt1);
        }
    }
}
