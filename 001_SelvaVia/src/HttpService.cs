/*
 * Wraps the calls this client makes to a remote HTTP API, plus one FTP upload and one file
 * download, in a single class whose static HttpClient, token and parameter dictionaries are shared
 * by all instances. Older endpoints go through Get<T>, which adds form-encoded parameters to the
 * URL and decodes a JSON envelope, retrying once after GetToken when the body carries status 403.
 * Newer endpoints go through Post<T>, which sends a JSON body and, on a signature-error reply,
 * calls UpdateToken, rebuilds the headers and resends once. Both turn any exception into null or
 * default, so callers test for null instead of catching. Many methods read
 * App.settings.CurrentUser and show System.Windows message boxes, so they expect the running
 * application around them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Net;
using SelvaVia.UserInfo;
using System.Windows;

namespace SelvaVia
{
    /// <summary>
    /// Instances differ only in the test counter and the lazily fetched FTP info; the client,
    /// token, headers and parameter tables are static, so every instance shares them.
    /// </summary>
    public class HttpService
    {

        /// <summary>
        /// Counter read and bumped by isReged on each call.
        /// </summary>
        int test = 1;
        /// <summary>
        /// Read once from the ApiBaseUri app setting, with the built-in address used when the key
        /// is absent; each request URL is this value followed by a path that starts with "/".
        /// </summary>
        private static readonly String baseUri = System.Configuration.ConfigurationManager.AppSettings["ApiBaseUri"] ?? "https://203.0.113.10:443/api";
        /// <summary>
        /// One client for the whole process, so default headers set by updateHeader apply to every
        /// Get and Post. HttpClient accepts a Timeout change only before its first request is sent,
        /// which matters for the constructor's assignment.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        private Dictionary<string, string> baseDict = new Dictionary<string, string>() {
            {"timestamp","" },
            {"token","" }
        };
        /// <summary>
        /// Shared defaults: the constructor overwrites device_id and updateToken overwrites token,
        /// and RefreshToken sends every entry as a query parameter.
        /// </summary>
        public static Dictionary<string, string> baseHttpParams = new Dictionary<string, string>()
        {
            {"client_key","api_sanskrit_pc" },
            {"device_id","PC001"},
            {"client_type","PC" },
            {"token","token"},
            {"identifies","identifies"},
            {"certificate","certificate"},
        };
        static string refresh_token
        {
            get;
            set;
        }
        public static List<string> UrlToken = new List<string>()
        {
            "/oauth/token",
            "/oauth/tefreshtoken",
        };
        public static List<string> UrlUser = new List<string>()
        {
            "/user/saveinformation",
            "/user/login",
            "/user/logout",
            "/user/getinformation",
            "/userkeyboardhabit/update",
        };
        /// <summary>
        /// Get&lt;T&gt; looks up the Status of each decoded envelope here and shows the mapped
        /// message in a box; codes not listed produce no dialog.
        /// </summary>
        public static Dictionary<int, string> error_code_dict = new Dictionary<int, string>()
        {
            {500,"服务器内部错误" },
            {1006,"短信发送失败" },
            {1007,"验证码无效" },
            {1008,"账号无效" },
            {1010,"账号已经存在" },
            {1011,"注册失败" },
            {1009,"账号已禁用" },
        };
        public static List<string> UrlNormal = new List<string>()
        {
             "/thesaurus/gettag",
             "/thesaurus/getlanguage",
             "/thesaurus/getfont",
             "/thesaurus/get",
             "/keyboard/get",
             "/font/get",
             "/sms/sendlogincode",
        };


        /// <summary>
        /// 与UserAPI交互的URL列表
        /// </summary>
        public static List<string> urlLogin = new List<string>()
        {
            "/UserApi/loginCheck",
            "/UserApi/userRegister",
            "/UserApi/sendVerifyCode",
            "/UserApi/resetPassword",
            "/UserApi/changePassword",
            "", // 手机登录
        };

        /// <summary>
        /// Sent as deviceType by Logout, UpdateToken and the password Login.
        /// </summary>
        private const String dev_type = "winform";
        /// <summary>
        /// Raw value placed in the authorization header by updateHeader. Login and UpdateToken
        /// assign it without rebuilding the headers; Post calls updateHeader before each send so
        /// the new value reaches Post requests, while Get sends whatever headers were built last.
        /// </summary>
        private static String token = "";
        public static bool IsUserLogin = false;
        /// <summary>
        /// 手机验证码
        /// </summary>
        public static string VerifyCode = null;



        /// <summary>
        /// Each construction rewrites the shared device_id, timeout and headers.
        /// </summary>
        public HttpService()
        {
            // getPCid returns a fixed string, so every instance writes the same device_id.
            baseHttpParams["device_id"] = getPCid();
            // Ten-second limit per request; a timeout makes Get or Post fall into its catch and
            // return null or default.
            client.Timeout = new TimeSpan(0, 0, 10);
            // Does nothing while App.settings is still null, in which case requests go out without
            // authorization or ts headers until a later rebuild.
            updateHeader();
        }

        public bool isReged(string param)
        {
            test++;
            if (test % 2 == 0)
            {
                return false;
            }
            return true;
        }

        public bool UserEditPassWord(string password)
        {
            return true;
        }

        /// <summary>
        /// A null envelope or null Data leaves the previous token in place; otherwise the new token
        /// goes into both the static field and baseHttpParams before the headers are rebuilt.
        /// </summary>
        private void updateToken(FBHttp<HttpTokenClass> o)
        {
            if(o != null && o.Data != null)
            {
                baseHttpParams["token"] = token = o.Data.token;
                updateHeader();
            }
        }

        /// <summary>
        /// Shape of Data in replies from the token endpoints; only token is read by updateToken.
        /// </summary>
        public class HttpTokenClass
        {
            public string token { get; set; }
            public string expires_in { get; set; }
            public string refresh_token { get; set; }
        }

        /// <summary>
        /// Clears every default header and adds exactly two: authorization with the bare token and
        /// no scheme, and ts with the current timestamp. TryAddWithoutValidation skips
        /// header-format checks. Because ts is fixed here, Get requests carry the timestamp of the
        /// last rebuild, whereas Post refreshes it on every send.
        /// </summary>
        public void updateHeader()
        {
            if (App.settings == null)
            {
                return;
            }
            client.DefaultRequestHeaders.Clear();
            client.DefaultRequestHeaders.TryAddWithoutValidation("authorization", token);
            client.DefaultRequestHeaders.TryAddWithoutValidation("ts", GeneralHelper.GetTimestamp());

        }

        /// <summary>
        /// Sends no parameters. Get skips its 403 retry for any URL containing "token", so this
        /// call cannot trigger itself again.
        /// </summary>
        public async Task GetToken()
        {
            var dict = await Get<FBHttp<HttpTokenClass>>("/oauth/token", null);

            updateToken(dict);
        }
        /// <summary>
        /// Sends the shared parameters, including the current token, as the query string. Being
        /// async void, callers cannot await it or know when the new token is in place.
        /// </summary>
        public async void RefreshToken()
        {
            var paramList = baseHttpParams.ToList();
            var dict = await Get<FBHttp<HttpTokenClass>>("/oauth/tefreshtoken", paramList);

            updateToken(dict);
        }






        /// <summary>
        /// 用户登录
        /// </summary>
        /// <returns></returns>
        public async Task<User> Login(string phone_number,string code)
        {
            // Phone login sends phone_number and code in the query string. A null code throws
            // NullReferenceException here, before Get's try, so it reaches the caller instead of
            // becoming null.
            var paramList = new List<KeyValuePair<string, string>>();
            paramList.Add(new KeyValuePair<string, string>("phone_number", phone_number));
            paramList.Add(new KeyValuePair<string, string>("code", code.ToString()));
             var dict = await Get<FBHttp<User>>("/user/login", paramList);

            // Null when the request, the decoding or the envelope failed.
            return dict?.Data;

        }

        /// <summary>
        /// Same query layout as the phone Login, aimed at the registration path; the result is the
        /// envelope's Data or null.
        /// </summary>
        public async Task<User> UserReg(string phone_number, string code)
        {
            var paramList = new List<KeyValuePair<string, string>>();
            paramList.Add(new KeyValuePair<string, string>("phone_number", phone_number));
            paramList.Add(new KeyValuePair<string, string>("code", code.ToString()));
            var dict = await Get<FBHttp<User>>("/user/register", paramList);

            return dict?.Data;
        }
        public async void GetThesaurusBaseInfo()
        {
            var dict = await Get<FBHttp<Dictionary<int, string>>>("/thesaurus/getlanguage", null);
        }


        /// <summary>
        /// Returns the decoded category list, or null when Get failed.
        /// </summary>
        public async Task<List<ThesaurusCategory>> GetThesaurusTags()
        {
            var dict = await Get<FBHttp<List<ThesaurusCategory>>>("/thesaurus/gettag", null);
            return dict?.Data;

        }
        public async Task<List<ThesaurusLanguage>> GetThesaurusLanguage()
        {
            var dict = await Get<FBHttp<List<ThesaurusLanguage>>>("/thesaurus/getlanguage", null);
            return dict?.Data;
        }

        /// <summary>
        /// Example: lanId 3 and tagId 7 give baseUri + "/thesaurus/get/?language=3&amp;tag=7".
        /// Json.NET decodes a base64 string in Data into the byte array.
        /// </summary>
        public async Task<byte[]> GetThesaurus(int lanId, int tagId)
        {
            var paramList = new List<KeyValuePair<string, string>>();
            paramList.Add(new KeyValuePair<string, string>("language", lanId.ToString()));
            paramList.Add(new KeyValuePair<string, string>("tag", tagId.ToString()));
            var dict = await Get<FBHttp<byte[]>>("/thesaurus/get", paramList);

            return dict?.Data;
        }


        /// <summary>
        /// The u argument is not sent; only the shared headers identify the request.
        /// </summary>
        public async Task<User> GetUserInformation(User u)
        {
            var dict = await Get<FBHttp<User>>("/user/getinformation", null);

            return dict?.Data;
        }

        public async void GetTextFace()
        {
            var dict = await Get<FBHttp<User>>("/yantext/get", null);

        }

        public async void UpdateUserInput()
        {
            var paramList = new List<KeyValuePair<string, string>>();
            paramList.Add(new KeyValuePair<string, string>("key", "a"));
            paramList.Add(new KeyValuePair<string, string>("value", "a"));
            paramList.Add(new KeyValuePair<string, string>("inputmode", "1"));
            paramList.Add(new KeyValuePair<string, string>("index", "1"));
            var dict = await Get<FBHttp<Object>>("/userkeyboardhabit/update", paramList);
        }

        /// <summary>
        /// The whole JSON text travels as one query parameter, URL-encoded by
        /// FormUrlEncodedContent.
        /// </summary>
        public async void SaveUserInformation(string json)
        {
            var paramList = new List<KeyValuePair<string, string>>();
            paramList.Add(new KeyValuePair<string, string>("information", json));
            var dict = await Get<FBHttp<Object>> ("/user/saveinformation", paramList);
        }

        /// <summary>
        /// Async void: the caller cannot await the send or see its outcome, apart from any
        /// error-code dialog Get shows.
        /// </summary>
        public async void SendLoginCode(string mp)
        {
            var paramList = new List<KeyValuePair<string, string>>();
            paramList.Add(new KeyValuePair<string, string>("phone_number", mp));
            var dict = await Get<FBHttp<Object>>("/sms/sendlogincode", paramList);
        }

        /// <summary>
        /// Same as SendLoginCode, aimed at the registration-code path.
        /// </summary>
        public async void Sendregistercode(string mp)
        {
            var paramList = new List<KeyValuePair<string, string>>();
            paramList.Add(new KeyValuePair<string, string>("phone_number", mp));
            var dict = await Get<FBHttp<Object>>("/sms/sendregistercode", paramList);
        }

        /// <summary>
        /// Builds a GET URL, decodes the reply as T, retries once after a token fetch on a 403
        /// body, and shows a dialog for known error codes. Any exception along the way yields null.
        /// </summary>
        public async Task<T> Get<T>(String url, List<KeyValuePair<string, string>> paramList) where T : class
        {
            try
            {
                var responseString = "";
                // A null list means no query string at all.
                if (paramList != null)
                {
                    // FormUrlEncodedContent encodes the pairs; reading it back as a string gives
                    // the query text. Example: [("phone_number","123"),("code","9")] becomes
                    // "phone_number=123&code=9".
                    var content = new FormUrlEncodedContent(paramList);
                    responseString = await content.ReadAsStringAsync();
                }
                var request = string.Format("{0}{1}", baseUri, url);
                // An empty list encodes to an empty string, so no "?" is added.
                if (!string.IsNullOrWhiteSpace(responseString))
                {
                    // The query is attached after an extra slash, e.g. baseUri +
                    // "/user/login/?phone_number=123&code=9".
                    request += "/?" + responseString;
                }
                // GetStringAsync throws on a non-success HTTP status, which sends control to the
                // catch and a null result.
                responseString = await client.GetStringAsync(request);
                // Decoding runs on a thread-pool task so large bodies do not hold the calling
                // context.
                var data = await Task.Factory.StartNew(() =>
                {
                    return JsonConvert.DeserializeObject<T>(responseString);
                });
                // The 403 test is a text match on the raw body, not on the decoded Status. Token
                // URLs are excluded so GetToken's own request cannot recurse. The retry reuses the
                // same URL once, with the headers updateToken rebuilt.
                if (!url.Contains("token")
                    && responseString.Contains("\"Status\":403"))
                {
                    await GetToken();
                    responseString = await client.GetStringAsync(request);
                    data = JsonConvert.DeserializeObject<T>(responseString);
                }
                // The decoded object is treated as FBHttpIF to read Status; a status listed in
                // error_code_dict produces a dialog, but data is still returned.
                if(data != null)
                {
                    var temp = data as FBHttpIF;
                    if (error_code_dict.ContainsKey(temp.Status))
                    {
                        MessageBox.Show(error_code_dict[temp.Status]);
                    }
                }

                return data;
            }
            catch (Exception e)
            {
                // Network errors, timeouts, non-success statuses and JSON errors all end here as
                // null.
                return null;
            }

        }

        /// <summary>
        /// Sends paramDict as a JSON body. A failed network check, an exception or a
        /// signature-error reply without a logged-in user gives default(T), which is null for the
        /// reference types used here.
        /// </summary>
        public async Task<T> Post<T>(String url, Dictionary<string, object> paramDict) where T : class
        {
            try
            {
                // IsNetworkAvailable enumerates the adapters on every call, so each Post pays for
                // that check.
                if (!IsNetworkAvailable)
                {
                    return default(T);
                }

                var request = string.Format("{0}{1}", baseUri, url);
                // Rebuilding the headers before every send picks up any token set since the last
                // request and gives a fresh ts.
                updateHeader();

                // A null paramDict serializes to the JSON literal null, which is what
                // GetLatestVersionInfo sends.
                var jsonParam = await Task.Run(() =>
            {
                return JsonConvert.SerializeObject(paramDict);
            });


                var data = new StringContent(jsonParam, Encoding.UTF8, "application/json");

                // PostAsync does not throw on error statuses, so an error body is decoded just
                // like a success body.
                HttpResponseMessage response = await client.PostAsync(request, data);

                string responseString = await response.Content.ReadAsStringAsync();
                // A signature failure is recognised by the body containing both "202" and the
                // error text. The retry is made only when a user is logged in, because UpdateToken
                // needs that user's id and ticket.
                if (responseString != null && responseString.Contains("202") && responseString.Contains("签名错误"))
                {
                    if (App.settings.CurrentUser == null)
                    {
                        return default(T);
                    }
                    // UpdateToken runs inside this try, so a failure there also ends in
                    // default(T). A fresh StringContent is built for the resend rather than
                    // reusing the one already sent.
                    await UpdateToken();
                    updateHeader();
                    data = new StringContent(jsonParam, Encoding.UTF8, "application/json");

                    response = await client.PostAsync(request, data);
                    responseString = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<T>(responseString);
                }

                return JsonConvert.DeserializeObject<T>(responseString);
            }
            catch (Exception e)
            {
                return default(T);
            }

        }

        private KeyValuePair<string, string> generateKeyValue(string key, string val)
        {
            return new KeyValuePair<string, string>(key, val);
        }


        /// <summary>
        /// Tests only for null. An empty dictionary passes, so callers that index keys afterwards
        /// can still throw KeyNotFoundException.
        /// </summary>
        private bool checkResult(Dictionary<string, string> dict)
        {
            if (dict == null) return false;

            return true;
        }

        /// <summary>
        /// Writes the value under "mobile" when isPhone is true, otherwise under "email"; an
        /// existing entry under that key is replaced.
        /// </summary>
        private void setDictPhoneOrEmailValue(string val, bool isPhone, Dictionary<string, object> dict)
        {
            string key = "email";
            if (isPhone)
            {
                key = "mobile";
            }
            dict[key] = val;
        }

        /// <summary>
        /// Reads CurrentUser without a null check, so calling it with no user throws before any
        /// request is sent. The reply is not used.
        /// </summary>
        public async Task Logout()
        {
            string url = "/UserApi/logout";
            var dict = new Dictionary<string, object>();
            dict["userID"] = App.settings.CurrentUser.userID;
            dict["deviceType"] = dev_type;
            var result = await Post<Dictionary<string, string>>(url, dict);
            checkResult(result);
        }

        /// <summary>
        /// Trades the stored userID and ticket for a new token. The headers are not rebuilt here;
        /// Post does that before its next send.
        /// </summary>
        public async Task UpdateToken()
        {
            string url = "/UserApi/updateToken";

            var dict = new Dictionary<string, object>();

            dict["userID"] = App.settings.CurrentUser.userID;
            dict["deviceType"] = dev_type;
            dict["ticket"] = App.settings.CurrentUser.ticket;
            var result = await Post<Dictionary<string, string>>(url, dict);
            if (!checkResult(result)) return;
            token = result["token"];
        }

        /// <summary>
        /// Password login. Returns null on success and an error text otherwise. The password is
        /// sent as its MD5 hash via GeneralHelper.CreateMD5, and the request goes to urlLogin[0].
        /// </summary>
        public async Task<string> Login(string userinput, string password, bool isPhone)
        {
            var md5Password = GeneralHelper.CreateMD5(password);

            var dict = new Dictionary<string, object>();
            dict["userName"] = userinput;
            dict["deviceType"] = dev_type;
            dict["password"] = md5Password;
            var result = await Post<Dictionary<string, string>>(urlLogin[0], dict);

            // A failed Post produces a fixed message string instead of null, because null here
            // means success.
            if (!checkResult(result))
            {
                return "HTTP Post return null value";
            }
            // A reply without a token is taken as a refusal and its msg is returned; a reply
            // lacking msg as well throws KeyNotFoundException to the caller.
            if (!result.ContainsKey("token"))
            {
                return result["msg"];
            }

            // Only the static field changes here; Post rebuilds the headers before the next
            // request.
            token = result["token"];

            // 如果没有登陆过，才更新用户信息
            if (App.settings.CurrentUser == null)
            {
                // 更新 userInfo
                App.settings.CurrentUser = await DownloadUserInfo(result["userID"]);
                // When no user was stored, the profile is downloaded with the returned userID,
                // given the ticket when the reply has one, and then saved. When a user already
                // exists, only the token changes.
                if (App.settings.CurrentUser == null)
                {
                    return "HTTP Post return null value";
                }
                if (result.ContainsKey("ticket"))
                {
                    App.settings.CurrentUser.ticket = result["ticket"];
                }
                App.settings.Save();
            }
            return null;
        }

        /// <summary>
        /// Registration against urlLogin[1] with the MD5 password and the VerifyCode left by an
        /// earlier SendCode. True only when resultCode is "0"; otherwise msg is shown and false
        /// returned.
        /// </summary>
        public async Task<bool> Register(string userinput, string password, bool isPhone)
        {
            var md5Password = GeneralHelper.CreateMD5(password);

            var dict = new Dictionary<string, object>();
            string key = "email";
            if (isPhone)
            {
                key = "mobile";
            }
            dict[key] = userinput;
            dict["password"] = md5Password;
            dict["verifyCode"] = VerifyCode;
            var result = await Post<Dictionary<string, string>>(urlLogin[1], dict);
            checkResult(result);
            // A null result or a missing key throws inside this try and becomes false.
            try
            {
                bool isOK = result["resultCode"] == "0";
                if (isOK)
                {
                    return isOK;
                }
                MessageBox.Show(result["msg"]);
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the code from the reply in static VerifyCode, which Register and ResetPassWord
        /// send later. Async void, so a caller cannot wait for the code to arrive.
        /// </summary>
        public async void SendCode(string userinput, bool isPhone)
        {
            string url = "/UserApi/sendVerifyCode";
            var dict = new Dictionary<string, object>();

            setDictPhoneOrEmailValue(userinput, isPhone, dict);

            var result = await Post<Dictionary<string, string>>(url, dict);
            if (!checkResult(result)) return;
            VerifyCode = result["verifyCode"];
        }

        /// <summary>
        /// Sends the current VerifyCode and the MD5 of the new password. True only when resultCode
        /// is "0".
        /// </summary>
        public async Task<bool> ResetPassWord(string userinput, bool isPhone, string password)
        {

            string url = "/UserApi/resetPassword";

            var dict = new Dictionary<string, object>();

            setDictPhoneOrEmailValue(userinput, isPhone, dict);

            dict["verifyCode"] = VerifyCode;
            var md5Password = GeneralHelper.CreateMD5(password);
            dict["newPassword"] = md5Password;

            var result = await Post<Dictionary<string, string>>(url, dict);
            if (checkResult(result))
            {
                // TryGetValue makes a missing resultCode count as failure instead of throwing.
                bool isOK = result.TryGetValue("resultCode", out var resultCode) && resultCode == "0";

                if (isOK) return isOK;

                MessageBox.Show(result["msg"]);
            }
            return false;
        }

        /// <summary>
        /// Three results: null when the request failed, true when isExist is "1", and false for any
        /// other value or, after a message box, when isExist is absent.
        /// </summary>
        public async Task<bool?> IsUserExist(string userinput, bool isPhone)
        {
            string url = "/UserApi/userExist";

            var dict = new Dictionary<string, object>();

            setDictPhoneOrEmailValue(userinput, isPhone, dict);
            var result = await Post<Dictionary<string, string>>(url, dict);
            if (!checkResult(result)) return null;
            if (result.ContainsKey("isExist"))
            {
                return result["isExist"] == "1";
            }

            MessageBox.Show("服务器访问失败");

            return false;
        }

        #region 同步字典
        /// <summary>
        /// Uploads App.thesaurus.TextReplaceDictJson for the current user; it returns without a
        /// request when no user is logged in.
        /// </summary>
        public async void UpdateTextReplaceDict()
        {
            if (App.settings.CurrentUser == null) return;
            string url = "/UserApi/uploadTextInfo";

            var dict = new Dictionary<string, object>();

            dict["userID"] = App.settings.CurrentUser.userID;
            dict["txtList"] = App.thesaurus.TextReplaceDictJson;
            var result = await Post<Dictionary<string, string>>(url, dict);
            checkResult(result);
        }

        public async void DownloadTextReplaceDict()
        {
            if (App.settings.CurrentUser == null) return;
            string url = "/UserApi/downloadTextInfo";

            var dict = new Dictionary<string, object>();

            dict["userID"] = App.settings.CurrentUser.userID;

            var result = await Post<Dictionary<string, string>>(url, dict);
            if (!checkResult(result)) return;
            var jsonStr = result["txtList"];
        }

        #endregion

        #region 用户配置
        /// <summary>
        /// Uploads App.settings.Json as configInfo; it returns at once when no user is logged in.
        /// </summary>
        public async void UpdateConfig()
        {
            if (App.settings.CurrentUser == null) return;

            string url = "/UserApi/uploadConfig";


            var dict = new Dictionary<string, object>();

            dict["userID"] = App.settings.CurrentUser.userID;
            dict["configInfo"] = App.settings.Json;
            var result = await Post<Dictionary<string, string>>(url, dict);
            checkResult(result);
        }

        public async void DownloadConfig()
        {
            string url = "/UserApi/downloadConfig";

            var dict = new Dictionary<string, object>();

            dict["userID"] = App.settings.CurrentUser.userID;

            var result = await Post<Dictionary<string, string>>(url, dict);
            if (!checkResult(result)) return;
            var jsonStr = result["configInfo"];
        }

        #endregion

        /// <summary>
        /// The reply body is decoded directly as UserInfo. Its userID is then overwritten with the
        /// requested id, so the object always carries the id that was asked for.
        /// </summary>
        public async Task<UserInfo.UserInfo> DownloadUserInfo(string id)
        {
            string url = "/UserApi/getUserInfo";

            var dict = new Dictionary<string, object>();

            dict["userID"] = id;

            var userInfo = await Post<UserInfo.UserInfo>(url, dict);
            if (userInfo == null) return null;

            userInfo.userID = id;
            return userInfo;
        }

        /// <summary>
        /// Sends the stored user's name and contact fields; does nothing when no user is set.
        /// </summary>
        public async void UpdateUserInfo()
        {
            string url = "/UserApi/updateUserInfo";

            var dict = new Dictionary<string, object>();
            var u = App.settings.CurrentUser;
            if (u == null) return;
            dict["userID"] = u.userID;
            dict["userName"] = u.userName;
            dict["name"] = u.name;
            dict["mobile"] = u.mobile;
            dict["email"] = u.email;

            var result = await Post<Dictionary<string, string>>(url, dict);
            checkResult(result);
        }

        /// <summary>
        /// Read on each access, so it reflects the current settings rather than a copy.
        /// </summary>
        private UserInfo.UserInfo user { get { return App.settings.CurrentUser; } }

        /// <summary>
        /// Filled lazily by getFtp and kept for this instance's lifetime; it stays null when the
        /// fetch fails.
        /// </summary>
        private http_ftp FTP { get; set; }

        /// <summary>
        /// Returns early with no user. A reply missing userThesaurus throws KeyNotFoundException to
        /// the caller.
        /// </summary>
        public async Task DownloadUserDict()
        {
            if (user == null) return;
            string url = "/ThesaurusApi/downloadUserThesa";

            var dict = new Dictionary<string, object>();

            dict["userID"] = user.userID;

            var result = await Post<Dictionary<string, string>>(url, dict);
            if (!checkResult(result)) return;
            var dict_download = JsonConvert.DeserializeObject<http_download_dict>(result["userThesaurus"]);
        }
        /// <summary>
        /// Synchronous upload in active mode (UsePassive false) and binary mode. The file is
        /// streamed into the request, then the response is read for its status text. Any exception
        /// is shown in a message box and not rethrown, so callers cannot tell that an upload
        /// failed.
        /// </summary>
        public static void UploadFileToFtp(string url, string filePath, string username, string password)
        {
            try
            {
                // Get the object used to communicate with the server.  
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(url));
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(username, password);
                request.UsePassive = false;
                request.UseBinary = true;
                request.KeepAlive = true;

                using (var fileStream = File.OpenRead(filePath))
                using (var ftpStream = request.GetRequestStream())
                {
                    fileStream.CopyTo(ftpStream);
                }

                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                Console.WriteLine("Upload done: {0}", response.StatusDescription);
                response.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// True for the first interface that is up, not loopback or tunnel, at least minimumSpeed,
        /// not named or described as virtual, and not the Microsoft loopback adapter; false when
        /// none qualifies or the system reports no network.
        /// </summary>
        public static bool IsNetworkAvailableMethod(long minimumSpeed)
        {
            if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
                return false;
            }

            foreach (System.Net.NetworkInformation.NetworkInterface ni in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                // discard because of standard reasons
                if ((ni.OperationalStatus != System.Net.NetworkInformation.OperationalStatus.Up) ||
                    (ni.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Loopback) ||
                    (ni.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Tunnel))
                    continue;

                // this allow to filter modems, serial, etc.
                if (ni.Speed < minimumSpeed)
                    continue;

                // discard virtual cards (virtual box, virtual pc, etc.)
                if ((ni.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0) ||
                    (ni.Name.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0))
                    continue;

                // discard "Microsoft Loopback Adapter", it will not show as NetworkInterfaceType.Loopback but as Ethernet Card.
                if (ni.Description.Equals("Microsoft Loopback Adapter", StringComparison.OrdinalIgnoreCase))
                    continue;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Recomputed on each read with minimumSpeed 0, which disables the speed filter for
        /// interfaces that report a non-negative speed.
        /// </summary>
        public static bool IsNetworkAvailable
        {
            get
            {
                return IsNetworkAvailableMethod(0);
            }
        }

        /// <summary>
        /// Order matters: network check, user check, FTP info fetched once per instance, then each
        /// category file uploaded to /upload/&lt;filename&gt;, and finally one POST listing the
        /// categories.
        /// </summary>
        public async Task uploadUserThesa(List<ThesaurusCategory> categoryList)
        {
            if (!IsNetworkAvailable)
            {
                return;
            }
            if (user == null) return;
            if (FTP == null)
            {
                await getFtp();
                if (FTP == null)
                {
                    return;
                }
            }
            // UploadFileToFtp blocks and reports its own errors, so the uploads run one after
            // another on the caller's thread, and the notification below is sent even when some
            // uploads failed.
            foreach (var cat in categoryList)
            {
                var path = Storage.GetThesaurusPath(cat.filename);
                UploadFileToFtp("ftp://" + FTP.ipAddress + "/upload/" + cat.filename, path, FTP.userName, FTP.password);
            }
            // 发送通知
            string url = "/ThesaurusApi/uploadUserThesa";

            var dict = new Dictionary<string, object>();

            var thesaList = new List<http_upload>();
            foreach (var cat in categoryList)
            {
                // Each category goes as its full JSON serialization plus its filename.
                thesaList.Add(new http_upload() { thesaInfo = JsonConvert.SerializeObject(cat), thesaName = cat.filename });
            }

            dict["userID"] = user.userID;
            dict["thesaList"] = thesaList;
            var result = await Post<Dictionary<string, string>>(url, dict);
            checkResult(result);

        }
        #region 词库查找
        /// <summary>
        /// Requests the first page of up to 20 head words for the input. With Dictionary&lt;string,
        /// object&gt;, Json.NET keeps wordList as a JSON token, so ToString gives JSON text that is
        /// parsed again; a missing key or bad JSON gives null.
        /// </summary>
        public async Task<List<http_dict_keys>> getKeyList(string lantype, string input)
        {
            string url = "/DictionaryApi/getEntryWord";

            var dict = new Dictionary<string, object>();
            dict["inputWord"] = input;
            dict["language"] = lantype;
            dict["pageIndex"] = 1;
            dict["pageSize"] = 20;
            var result = await Post<Dictionary<string, object>>(url, dict);
            if (result == null) return null;
            try
            {
                return JsonConvert.DeserializeObject<List<http_dict_keys>>(result["wordList"].ToString());
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Requests up to 100 entries for the word, decoded straight into http_dict_object; null
        /// when Post failed.
        /// </summary>
        public async Task<List<http_dict_defs>> getDefList(string lantype, string input)
        {
            string url = "/DictionaryApi/getEntryList";

            var dict = new Dictionary<string, object>();
            dict["originEntry"] = input;
            dict["language"] = lantype;
            dict["entryCount"] = 100;
            var result = await Post<http_dict_object>(url, dict);
            if (result == null) return null;
            return result.dictList;
        }
        #endregion
        #region 获取以及检查更新版本信息
        /// <summary>
        /// Null unless the reply has both a version and an updateAddr, so callers can use both
        /// without further checks.
        /// </summary>
        public async Task<http_latest_verion> GetLatestVersionInfo()
        {
            string url = "/BaseInfoApi/getWinVersion";
            //获取最新版本的信息 
            var v = await Post<http_latest_verion>(url, null);
            if (v == null || v.version == null || v.updateAddr == null) return null;
            return v;
        }

        #endregion
        #region 获取待更新文件-下载文件
        /// <summary>
        /// 下载文件到脚本目录下
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public async Task<bool> DownloadLatestVersion(string url)
        {
            // Downloads to Storage.Update_File on a thread-pool thread; WebClient.DownloadFile
            // replaces an existing file there. Any exception gives false.
            try
            {
                //下载包
                using (WebClient wc = new WebClient())
                {
                    await Task.Run(() =>
                    {
                        wc.DownloadFile
                        (url, Storage.Update_File);
                    });
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion
        #region 获取词典Ftp+
        /// <summary>
        /// Needs a logged-in user. Stores the reply, or null on failure, in FTP for
        /// uploadUserThesa.
        /// </summary>
        public async Task getFtp()
        {
            if (user == null)
            {
                return;
            }
            string url = "/ThesaurusApi/getFtpInfo";

            var dict = new Dictionary<string, object>();

            dict["userID"] = user.userID;
            FTP = await Post<http_ftp>(url, dict);
        }
        public async Task GetConvert()
        {
            string url = "/EntryApi/getConvert";
            var dict = new Dictionary<string, object>();
            dict["language"] = "元音,辅音,符号";
            var result = await Post<Dictionary<string, object>>(url, dict);
            try
            {
                var categoryList = JsonConvert.DeserializeObject<List<http_convert>>(result["catogaryList"].ToString());

            }
            catch { }
        }
        /// <summary>
        /// Requests base info with type 2 for the two-language list.
        /// </summary>
        public async Task<List<ThesaurusCategory>> GetAllDictBaseInfoAsync()
        {
            //返回梵语和巴利语的base数据
            string lanList = "梵语,巴利语";
            return await GetDictBaseInfoAsync(lanList, 2);
        }

        /// <summary>
        /// Fetches type-3 base info and then each category's entries one request at a time.
        /// Categories whose download fails are skipped, and the result is one flat list. An empty
        /// list means nothing was fetched.
        /// </summary>
        public async Task<List<ThesaurusItem>> DownloadSysTheas()
        {
            //从所有词典中取出带更新的词典，并下载所有词典释义
            var categoryList = await GetDictBaseInfoAsync("梵语,巴利语", 3);
            List<ThesaurusItem> items = new List<ThesaurusItem>();
            if (categoryList != null)
            {
                foreach (var tmpCategory in categoryList)
                {
                    // A null category is passed, so DownloadDictByID does not record an update
                    // timestamp.
                    var tmpItems = await DownloadDictByID(tmpCategory.thesaID, null);
                    if (tmpItems != null)
                    {
                        items.AddRange(tmpItems);
                    }
                }
            }
            return items;
        }
        /// <summary>
        /// Posts the language list and type. The thesaInfo token is turned back into JSON text and
        /// parsed as categories; a missing key, failed request or bad JSON gives null.
        /// </summary>
        public async Task<List<ThesaurusCategory>> GetDictBaseInfoAsync(string lanList, int type)
        {
            string url = "/BaseInfoApi/getThesaInfo";
            var dict = new Dictionary<string, object>();
            dict["language"] = lanList;
            dict["type"] = type;
            var result = await Post<Dictionary<string, object>>(url, dict);

            //返回的是一个词库类，category 
            if (result == null || !result.ContainsKey("thesaInfo")) return null;

            var str_cat = result["thesaInfo"].ToString();
            try
            {
                return JsonConvert.DeserializeObject<List<ThesaurusCategory>>(str_cat);
            }
            catch
            { return null; }
        }
        /// <summary>
        /// Wraps each id as a thesaName entry. Needs a logged-in user, because CurrentUser is read
        /// without a check.
        /// </summary>
        public async Task DeleteUserFile(List<string> idList)
        {
            string url = "/ThesaurusApi/deleteUserThesa";
            var dict = new Dictionary<string, object>();

            var tmp = new List<http_delete_userfile>();
            foreach (var id in idList)
            {
                tmp.Add(new http_delete_userfile() { thesaName = id });
            }
            dict["userID"] = App.settings.CurrentUser.userID;
            dict["thesaList"] = tmp;
            var result = await Post<Dictionary<string, object>>(url, dict);
        }
        /// <summary>
        /// 目的检查是否是最小次序
        /// </summary>
        /// <returns></returns>
        public async Task<bool> CanUserUploadFile()
        {
            // The user's id is sent under the thesaID key. True when uploadType is "0", false with
            // no user. A failed request or a missing key also gives true, through the catch.
            string url = "/ThesaurusApi/uploadJudgment";
            var dict = new Dictionary<string, object>();
            if (App.settings.CurrentUser == null) return false;
            dict["thesaID"] = App.settings.CurrentUser.userID;
            var result = await Post<Dictionary<string, object>>(url, dict);
            try
            {
                return result["uploadType"].ToString() == "0";
            }
            catch
            {
                return true;
            }
        }
        /// <summary>
        /// Incremental fetch since c.updateTimespan. The stored timestamp on c is replaced before
        /// the entries are parsed, so it advances even when parsing later fails. A reply without
        /// entryList throws KeyNotFoundException to the caller, because that lookup is outside both
        /// try blocks.
        /// </summary>
        public async Task<List<ThesaurusItem>> UpdateThesa(ThesaurusCategory c)
        {
            string url = "/BaseInfoApi/getUpdateEntry";
            var dict = new Dictionary<string, object>();
            dict["thesaID"] = c.thesaID;
            dict["updateTimespan"] = c.updateTimespan;
            var result = await Post<Dictionary<string, object>>(url, dict);
            if (result == null) return null;
            var dict_str = result["entryList"];
            try
            {
                c.updateTimespan = result["updateTimespan"].ToString();
            }
            catch { }

            try
            {
                return await Task.Run(() => { return JsonConvert.DeserializeObject<List<ThesaurusItem>>(dict_str.ToString()); });
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Full entry download for one category. With a null item, as DownloadSysTheas passes, the
        /// timestamp assignment throws NullReferenceException, which the empty catch swallows, so
        /// only the entries are returned.
        /// </summary>
        public async Task<List<ThesaurusItem>> DownloadDictByID(string id, ThesaurusCategory item)
        {
            string url = "/BaseInfoApi/getSystemEntry";
            var dict = new Dictionary<string, object>();
            dict["thesaID"] = id;
            var result = await Post<Dictionary<string, object>>(url, dict);
            if (result == null) return null;
            var dict_str = result["entryList"];
            try
            {
                item.updateTimespan = result["updateTimespan"].ToString();
            }
            catch { }
            try
            {
                return await Task.Run(() => { return JsonConvert.DeserializeObject<List<ThesaurusItem>>(dict_str.ToString()); });
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Sends feedback with type "0" for the logged-in user and shows the server's msg; it does
        /// nothing with no user or a failed request.
        /// </summary>
        public async Task FeedBack(string title, string content, string contact)
        {
            string url = "/ThesaurusApi/uploadFeedback";
            if (App.settings.CurrentUser == null) return;
            var dict = new Dictionary<string, object>();
            dict["userID"] = App.settings.CurrentUser.userID;
            dict["title"] = title;
            dict["content"] = content;
            dict["contact"] = contact;
            dict["type"] = "0";
            var result = await Post<Dictionary<string, string>>(url, dict);
            if (result == null) return;
            MessageBox.Show(result["msg"]);
        }
        #endregion








        /// <summary>
        /// Supplies the device_id the constructor writes; it returns the same fixed text for every
        /// instance.
        /// </summary>
        private string getPCid()
        {
            return "pc005";
        }
    }
}
