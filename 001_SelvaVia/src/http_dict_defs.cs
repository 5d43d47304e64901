/*
 * Plain data classes with public get/set properties and no logic, for dictionary downloads, FTP
 * connection details, uploads, dictionary entry results, the latest version, and user-file
 * deletion.
 */
using System;
using System.Collections.Generic;

namespace SelvaVia
{
    public class http_download_dict
    {
        public string thesaInfo { get; set; }
        public string thesaAddress { get; set; }
    }

    /// <summary>
    /// The port is kept as a string, so any conversion to a number has to happen where it is used.
    /// </summary>
    public class http_ftp
    {
        public string ipAddress { get; set; }
        public string port { get; set; }
        public string userName { get; set; }
        public string password { get; set; }
    }

    public class http_upload
    {
        public string thesaName { get; set; }
        public string thesaInfo { get; set; }
    }

    public class http_dict_keys
    {
        public string dictName { get; set; }
        public string destinationEntry { get; set; }
        public string property { get; set; }
        public string explain { get; set; }
        public string originEntry { get; set; }
        public string style { get; set; }
    }

    public class http_dict_defs
    {
        public List<http_dict_keys> entryList { get; set; }
        public string dictName { get; set; }
        public string language { get; set; }
    }

    /// <summary>
    /// Results nest three levels deep: this object holds a code and message, dictList holds one
    /// definition per dictionary, and each definition's entryList holds its entries.
    /// </summary>
    public class http_dict_object
    {
        public string resultCode { get; set; }
        public string msg { get; set; }
        public List<http_dict_defs> dictList { get; set; }
    }

    // misc
    public class http_latest_verion
    {
        public string updateAddr { get; set; }
        public string downloadAddr { get; set; }
        /// <summary>
        /// Unlike the other fields, this is a System.Version, so it can be compared with another
        /// version directly.
        /// </summary>
        public System.Version version { get; set; }
    }

    public class http_delete_userfile
    {
        public string thesaName { get; set; }
    }
}
