namespace SelvaVia.UserInfo
{
    /// <summary>
    /// The signed-in user, kept in Settings.json as AppSettings.CurrentUser.
    /// </summary>
    public class UserInfo
    {
        public string userID { get; set; }
        public string userName { get; set; }
        public string name { get; set; }
        public string mobile { get; set; }
        public string email { get; set; }
        public string ticket { get; set; }
    }
}
