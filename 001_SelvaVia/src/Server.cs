/*
 * Checks a remote endpoint for a newer release and, on request, downloads and launches an
 * installer. GetUpdateData fetches JSON from update_url, whose query carries the running
 * App.version, and returns the data part of the envelope, or null when the download throws.
 * AutoUpdate calls update_app, which fetches that data again, saves the file named by UpdateFile
 * to UpdateFile.exe in the temp folder, starts it, and then ends this process. Any failure along
 * the way leaves the app running and puts a message in Update_Msg instead.
 */
using Newtonsoft.Json;
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Diagnostics;

namespace SelvaVia
{
    /// <summary>
    /// JSON envelope returned by the update endpoint; Server reads only its data member.
    /// </summary>
    public class latest_version
    {
        public bool status { get; set; }
        public string message { get; set; }
        public object code { get; set; }

        public update_data data { get; set; }
    }
    public class update_data
    {
        public string UpdateFile { get; set; }
        public Version Version { get; set; }
        public string Introduction { get; set; }
        public string InstallFile { get; set; }
    }
    class Server
    {
        /// <summary>
        /// The base address comes from the UpdateUri app setting, falling back to the built-in
        /// address when the key is absent; the version query is fixed once, when the type is
        /// initialized.
        /// </summary>
        static readonly string update_url = $"{System.Configuration.ConfigurationManager.AppSettings["UpdateUri"] ?? "http://www.update-server.example/api/input/update"}?version={App.version}";
        public static update_data GetUpdateData()
        {
            string data = null;
            try
            {
                data = get_data();
            }
            catch
            {
                // Only the download is guarded here; JSON that fails to parse is not caught and
                // propagates to the caller.
                return null;
            }
            var dict = JsonConvert.DeserializeObject<latest_version>(data);
            return dict.data;
        }

        static string get_data()
        {
            using (var wc = new WebClient())
            {
                wc.Encoding = System.Text.Encoding.UTF8;
                return wc.DownloadString(update_url);
            }
        }

        public static string Update_Msg { get; set; }
        static readonly string update_exe_path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "UpdateFile.exe");
        public static void AutoUpdate()
        {
            try
            {
                update_app();
                // Exit runs only after Process.Start returns, so the installer has already been
                // launched when this process ends.
                Environment.Exit(0);
            }
            catch (Exception err)
            {
                // Every exception from fetching, downloading or starting lands here, including a
                // null result from GetUpdateData, which fails when UpdateFile is read.
                Update_Msg = $"a new version is released,but Failed to update for {err.Message},you can update app yourself by rightclicking the Help Button";
            }
        }
        static void update_app()
        {
            var json_model = GetUpdateData();
            using (var wc = new WebClient())
            {
                // UpdateFile is used as a download address, and the file is saved to the fixed
                // temp path that is started next.
                wc.DownloadFile(json_model.UpdateFile, update_exe_path);
            }
            Process.Start(update_exe_path);
        }
    }
}
