/*
 * Connects the app to a live-streaming service's account, title and ingest endpoints. Login and
 * user lookup go straight over HTTP to a configured base URL. Token, title, channel, stream-key,
 * game and ingest calls go through XSplitServicesQuery, which takes string parameters and returns
 * named string properties. Each of those blocking calls is wrapped in Task.Run so callers can
 * await it. GetUserStreamingest chains GetStreamKey, CreateChannel and GetBestIngest, and
 * UpdateTitle calls GetGames to resolve a category id before it sends the update.
 */
using Newtonsoft.Json;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Ixtelin.Component.FPSServiceEx.Models.Account.Hitbox;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using XSplitServicesFrameworkLib;

namespace Ixtelin.Component.FPSServiceEx.StreamingWrappers
{
    class HitboxApiWrapper
    {
        /// <summary>
        /// Sent as the app_token query parameter of the login URL.
        /// </summary>
        const string appToken = "YOUR_APP_TOKEN";
        const string appSecret = "YOUR_APP_SECRET";
        /// <summary>
        /// Read once, when the type is first used, from the HitboxApiUrl app setting. If the key is
        /// absent, the value is null and string.Format renders it as empty, so the URLs built from
        /// it start with "/".
        /// </summary>
        static readonly string apiUrl = ConfigurationManager.AppSettings["HitboxApiUrl"];
        public static string GetLoginUrl()
        {
            return string.Format("{0}/oauth/login?app_token={1}", apiUrl, appToken);
        }

        /// <summary>
        /// Resolves the user name for an OAuth token and pairs the two in a HitboxInfo. A
        /// non-success status and an empty body both give a null value with the network flag false.
        /// </summary>
        internal static async Task<NetworkResult<HitboxInfo>> GetUserInfo(string token)
        {
            // Declared outside the try so the catch can log whatever body was read before the
            // failure.
            var responsStr = string.Empty;
            try
            {
                var url = string.Format("{0}/userfromtoken/{1}", apiUrl, token);
                HttpResponseMessage response;
                // The client is created per call and disposed right after the request. The body is
                // read afterwards from the response object.
                using (var httpClient = CreateHttpClient())
                    response = await httpClient.GetAsync(url);
                responsStr = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    Debug.WriteLine("Hitbox GetAccountInfo Success");
                    if (!string.IsNullOrEmpty(responsStr))
                    {
                        // Parsed as dynamic, so only the user_name field is read. A missing field
                        // gives a null Name rather than an exception.
                        dynamic resultObj = JsonConvert.DeserializeObject(responsStr);
                        string userName = resultObj.user_name;
                        return new NetworkResult<HitboxInfo>(new HitboxInfo
                        {
                            Name = userName,
                            Token = token,
                        }, false);
                    }
                    return new NetworkResult<HitboxInfo>(null, false);
                }
                return new NetworkResult<HitboxInfo>(null, false);
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog(string.Format("Hitbox GetToken Ex :{0} ------responStr:{1}", ex, responsStr));
                // The second constructor argument marks a network failure. It is true here only
                // when IsNetWorkError classifies the exception; other errors use the parameterless
                // result.
                return ex.IsNetWorkError() ? new NetworkResult<HitboxInfo>(null, true) : new NetworkResult<HitboxInfo>();
            }
        }

        /// <summary>
        /// Exchanges login and password for an auth token through the service query. A null
        /// parameter short-circuits to the parameterless result without querying.
        /// </summary>
        internal static Task<NetworkResult<string>> GetToken(HitboxLoginParameter parameter)
        {
            return Task.Run(() =>
            {
                if (parameter == null) return new NetworkResult<string>();
                try
                {
                    var query = new XSplitServicesQuery();
                    query["username"] = parameter.login;
                    query["password"] = parameter.pass;

                    var result = query.QuerySync("hitbox", "GetOAuthInfo");
                    var responseContent = result.TryGetProperty("responseContent");
                    // A missing authToken property still yields a result with the network flag
                    // false, so callers must check the value itself.
                    var token = result.TryGetProperty("authToken");
                    return new NetworkResult<string>(token, false);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("hitbox GetToken Ex:" + ex);
                    if (ex.IsNetWorkError()) return new NetworkResult<string>(null, true);
                    return new NetworkResult<string>();
                }
            });
        }

        /// <summary>
        /// Sets the live media status and, when it can be resolved, the game category. Once
        /// UpdateLiveMedia returns without throwing, the result is true whatever the response
        /// contains.
        /// </summary>
        internal static async Task<NetworkResult<bool>> UpdateTitle(HitboxInfo info, string status, string gameName)
        {
            try
            {
                if (info == null) return new NetworkResult<bool>(false);
                XSplitServicesQuery query = new XSplitServicesQuery();
                query["username"] = info.Name;
                query["authtoken"] = info.Token;

                query["media_status"] = status;
                // GetGames returns null if its query threw. In that case the update is sent
                // without a category.
                var datas = await HitboxApiWrapper.GetGames(gameName);
                if (datas != null)
                {
                    // A single search hit is taken as the game even if its name differs. With
                    // several hits, only an exact name match is used: for hits "Dota" and "Dota 2"
                    // and gameName "Dota 2", the second entry's id is sent; with no exact match,
                    // no category is sent.
                    if (datas.Count == 1)
                        query["media_category_id"] = datas[0].Category_id;
                    else
                    {
                        var data = datas.FirstOrDefault(m => m.Category_name == gameName);
                        if (data != null)
                            query["media_category_id"] = data.Category_id;
                    }
                }
                var result = query.QuerySync("hitbox", "UpdateLiveMedia");
                var response_content = result["responseContent"];
                return new NetworkResult<bool>(true);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Hitbox UpdateTitle Ex:" + ex);
                if (ex.IsNetWorkError()) return new NetworkResult<bool>(false, true);
                return new NetworkResult<bool>(false, false);
            }
        }
        /// <summary>
        /// Builds the stream key and ingest URL for a user and returns null on any failure.
        /// </summary>
        internal static async Task<UserStreamingest2> GetUserStreamingest(string name, string token)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(token))
                return null;
            try
            {
                var streamKey = await GetStreamKey(name, token);
                if (streamKey == null)
                    return null;
                // Any response code other than "OK", null included, triggers one CreateChannel
                // attempt and a single refetch. The outcome of CreateChannel is not checked, and
                // the refetched code is not tested again.
                if (streamKey != null && streamKey.ResponseCode != "OK")
                {
                    await CreateChannel(name, token);
                    streamKey = await GetStreamKey(name, token);
                    if (streamKey == null)
                        return null;
                }
                var stream = await GetBestIngest(name, token);
                // Only the first ingest is used. It replaces the default ingest URL from the
                // stream key; if no ingest comes back, the key's own default stays.
                if (stream != null && stream.Count > 0)
                    streamKey.StreamDefaultIngestUrl = stream[0].IngestUrl;
                Debug.WriteLine(string.Format("GetUserStreamingest:{0}", streamKey.StreamDefaultIngestUrl));
                return streamKey;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Hitbox GetUserStreamingest Ex:" + ex);
                return null;
            }
        }

        /// <summary>
        /// Asks the service to create the user's channel. Empty name or token returns false without
        /// querying.
        /// </summary>
        static Task<NetworkResult<bool>> CreateChannel(string name, string token)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(token))
                    return new NetworkResult<bool>(false);
                try
                {
                    var query = new XSplitServicesQuery();
                    query["username"] = name;
                    query["authtoken"] = token;
                    var result = query.QuerySync("hitbox", "CreateChannel");
                    var responseContent = result["responseContent"];
                    return new NetworkResult<bool>(true);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Hitbox UpdateTitle Ex:" + ex);
                    if (ex.IsNetWorkError()) return new NetworkResult<bool>(false, true);
                    return new NetworkResult<bool>(false, false);
                }
            });
        }

        /// <summary>
        /// Copies the stream key fields into a UserStreamingest2. Properties that are absent become
        /// whatever TryGetProperty yields for them, so the object is returned even when
        /// ResponseCode is not "OK".
        /// </summary>
        internal static Task<UserStreamingest2> GetStreamKey(string name, string token)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(token))
                    return null;
                try
                {
                    var query = new XSplitServicesQuery();
                    query["username"] = name;
                    query["authtoken"] = token;
                    var result = query.QuerySync("hitbox", "GetStreamKey");
                    var responseContent = result.TryGetProperty("responseContent");
                    var streamIngest = new UserStreamingest2();
                    streamIngest.StreamDefaultIngestUrl = result.TryGetProperty("stream_default_ingest_url");
                    streamIngest.StreamPath = result.TryGetProperty("stream_path");
                    streamIngest.ResponseCode = result.TryGetProperty("responseCode");
                    return streamIngest;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Hitbox GetUserStreamingest Ex:" + ex);
                    return null;
                }
            });
        }

        /// <summary>
        /// Searches games by name. The flat property bag holds numbered keys starting at 1, so a
        /// result_count of "2" reads category_id1/category_name1 and category_id2/category_name2.
        /// </summary>
        internal static Task<List<HitboxGame>> GetGames(string gameName)
        {
            return Task.Run(() =>
            {
                try
                {
                    var query = new XSplitServicesQuery();

                    query["query"] = gameName;
                    var result = query.QuerySync("hitbox", "GetGames");
                    var responseContent = result.TryGetProperty("responseContent");
                    var result_count = result.TryGetProperty("result_count");
                    int gameCount = 0;
                    // Parsed with invariant culture. A missing or non-numeric count leaves
                    // gameCount at 0, which gives an empty list rather than null.
                    int.TryParse(result_count, System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.InvariantInfo, out gameCount);
                    List<HitboxGame> games = new List<HitboxGame>();
                    for (int index = 1; index <= gameCount; index++)
                    {
                        HitboxGame game = new HitboxGame();
                        game.Category_id = result.TryGetProperty("category_id" + index);
                        game.Category_name = result.TryGetProperty("category_name" + index);
                        games.Add(game);
                    }
                    return games;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Hitbox GetUserStreamingest Ex:" + ex);
                    return null;
                }
            });
        }
        /// <summary>
        /// Fetches ingest servers for the user. The count parameter asks for one entry, and the
        /// returned result_count drives the loop over keys numbered from 1.
        /// </summary>
        internal static Task<List<StreamIngest>> GetBestIngest(string name, string token)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(token))
                    return null;
                try
                {
                    var query = new XSplitServicesQuery();

                    query["username"] = name;
                    query["authtoken"] = token;
                    query["count"] = "1";
                    var result = query.QuerySync("hitbox", "GetBestIngest");
                    var responseContent = result.TryGetProperty("responseContent");
                    var result_count = result.TryGetProperty("result_count");
                    int ingestCount = 0;
                    // As in GetGames, a failed parse yields 0 and an empty list. Null is returned
                    // only for empty name or token, or when an exception is thrown.
                    int.TryParse(result_count, System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.InvariantInfo, out ingestCount);
                    List<StreamIngest> ingests = new List<StreamIngest>();
                    for (int index = 1; index <= ingestCount; index++)
                    {
                        StreamIngest stream = new StreamIngest();
                        stream.IngestLocation = result.TryGetProperty("ingest_location" + index);
                        stream.IngestUrl = result.TryGetProperty("ingest_url" + index);
                        stream.AveragePing = result.TryGetProperty("average_ping" + index);
                        stream.PingMin = result.TryGetProperty("ping_min" + index);
                        stream.PingMax = result.TryGetProperty("ping_max" + index);
                        stream.Count = result.TryGetProperty("count" + index);
                        var error_count = result.TryGetProperty("error_count" + index);
                        ingests.Add(stream);
                    }
                    return ingests;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Hitbox GetUserStreamingest Ex:" + ex);
                    return null;
                }
            });
        }

        /// <summary>
        /// The handler transparently decompresses gzip and deflate responses. The Accept-Encoding
        /// header is added explicitly to the client's default headers. Callers own the client and
        /// dispose it.
        /// </summary>
        private static HttpClient CreateHttpClient()
        {
            var handler = new HttpClientHandler() { AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate };
            var httpClient = new HttpClient(handler);
            httpClient.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate");
            return httpClient;
        }
    }
}
