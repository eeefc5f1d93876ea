/*
 * A singleton HTTP client that sends login, logout, profile, leaderboard and purchase requests to
 * a game server and keeps the last status code and body text in ResponseCode and Details. Each
 * public request method first refuses to start while the tracked RequestState is unfinished.
 * HttpWebRequest then builds the request, attaches cookies and a CSRF header, and either writes a
 * body through StreamToServer or goes straight to HttpResponseCallback. Each asynchronous stage is
 * watched by a thread-pool wait that calls TimeoutCallback after sTimeout milliseconds, and Update
 * adds a second timeout based on frame time. The callbacks run off the calling thread and write
 * mResponse, mDetails and the Finished flag that callers read.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Threading;


namespace REST
{
    public class Restful
    {
        /// <summary>
        /// Chooses which setup HttpWebRequest applies to a request and which body StreamToServer
        /// writes for it.
        /// </summary>
        public enum eRequestType
        {
            LOGIN,
            LOGOUT,
            PUTDATA,
            GETDATA,
            PURCHASE,
            LEADERBOARD
        }

        private delegate void ResponseCallback(IAsyncResult i_ar);

        /// <summary>
        /// Network details
        /// </summary>
        private const float cRequestTimeout = 10.0f;
        /// <summary>
        /// The base address that every endpoint path is appended to. It comes from the
        /// GAME_SERVER_URL environment variable when that is set, and from the fixed default
        /// otherwise.
        /// </summary>
        private static string sURL = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://prod.game-server.example";
        /// <summary>
        /// Joined with sNetworkPass as user:pass and Base64-encoded into the Basic Authorization
        /// header by CreateHttpWebRequest.
        /// </summary>
        private static string sNetworkUser = "NETWORK_USER_PLACEHOLDER";
        private static string sNetworkPass = "NETWORK_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// Milliseconds each ThreadPool wait in this class allows before TimeoutCallback reports a
        /// timeout. This is separate from the 10-second cRequestTimeout that Update counts in frame
        /// time.
        /// </summary>
        private static int sTimeout = 5000;                             // How long to wait for another request
        private static RemoteCertificateValidationCallback sCertificateCallback;

        /// <summary>
        /// REST global class variables
        /// </summary>
        private static Restful sInstance;

        /// <summary>
        /// Only one request is tracked at a time. Null means idle, and clearing or replacing this
        /// field is how aborts and timeouts let the next call start.
        /// </summary>
        private RequestState mRequestState;                 // Generic member to hold data for API call
        private IAsyncResult mAsync;                        // Member to hold asyn call result
        private string mDetails;                                // Member var to hold network call details (designed to hold error, empty, or result text)
        /// <summary>
        /// Holds the HTTP status as text, such as "200", or "000" when no HTTP status was received.
        /// </summary>
        private string mResponse;                               // Member var to hold total status of network call
        private float mRequestTime;                             // Member var to see if network takes too long

        public string Details { get { return mDetails; } }      // Get for mDetails
        public string ResponseCode { get { return mResponse; } }// Get for mResponse
        /// <summary>
        /// Returns "None" until a login request has been tracked.
        /// </summary>
        public string UserAccountName { get { if (mRequestState == null || mRequestState.LoginRequest == null) { return "None"; } return mRequestState.LoginRequest.Account; } }
        public eRequestType RequestType { get { if (mRequestState == null) { return eRequestType.LOGIN; } return mRequestState.Type; } }
        /// <summary>
        /// Reads true when no request is tracked. After Update or SetConnectionDetails clears the
        /// state, it reports finished even though no response arrived.
        /// </summary>
        public bool Finisihed { get { if (mRequestState == null) { return true; } return mRequestState.Finished; } }

        public static Restful Instance
        {
            get
            {
                if (sInstance == null)
                {
                    // Created on first access and reused after that, so every caller shares one
                    // request slot and one set of result fields.
                    sInstance = new Restful();
                }
                return sInstance;
            }
        }

        private Restful()  // Private to only allow internal call
        {
            mRequestState = null;
            mDetails = null;
            mResponse = null;

            // Sets the certificate check for the whole process: a server certificate is accepted
            // only when no SSL policy errors are reported. Because it is set on
            // ServicePointManager, it applies to every HttpWebRequest in the process, not only to
            // this class.
            ServicePointManager.ServerCertificateValidationCallback = (object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) => {
                return sslPolicyErrors == SslPolicyErrors.None;
            };
            // Lets ServicePointManager open up to six concurrent connections per host.
            ServicePointManager.DefaultConnectionLimit = 6;
        }


        /// <summary>
        /// Member Functions
        /// </summary>
        /// <param name="i_delta"></param>
        public void Update(float i_delta)
        {
            // A backup timer driven by the caller's frame delta. Once an unfinished request has
            // run longer than cRequestTimeout (10) seconds, its HttpWebRequest is aborted and the
            // state dropped, so Finisihed turns true. ResponseCode and Details keep whatever they
            // last held.
            if (mRequestState != null && !mRequestState.Finished)
            {
                mRequestTime += i_delta;
                if (mRequestTime > cRequestTimeout)
                {
                    Logger.Log("Backup timeout on thread - " + mRequestState.LastOp, 1, LogTag.Default);

                    if (mRequestState.HttpRequest != null)
                    {
                        mRequestState.HttpRequest.Abort();
                    }
                    mRequestState = null;
                }
            }
        }


        // Starts a network call to server to pass 
        public void Login(string i_user, string i_platform, bool i_reg = false, string i_migrate = null, string i_accessToken = null, string i_friends = null)
        {
            // Every public request method starts with this busy check, so a request made while
            // another is in flight is logged and ignored. mRequestTime is then reset so Update's
            // backup timer measures the new request.
            if (mRequestState != null && !mRequestState.Finished)
            {
                Logger.Log("Cannot do operation when operation is not finished", 1, LogTag.Default);
                return;
            }

            mRequestTime = 0.0f;

            // Registration, migration, access token, friends list and platform are optional;
            // RequestLoginContainer.ToJson writes only the fields that are set.
            RequestLoginContainer loginData = new RequestLoginContainer(i_user, i_reg, i_migrate, i_accessToken, i_friends, i_platform);
            // Login is sent form-encoded, unlike the JSON profile and purchase bodies. No cookies
            // are passed, because the session does not exist yet.
            HttpWebRequest("/api/v1/login/", "POST", "application/x-www-form-urlencoded", "application/json", eRequestType.LOGIN, null, null, loginData);
        }


        // Starts a async call to log out of server
        public void Logout(Cookie i_csrf, Cookie i_session)
        {
            if (mRequestState != null && !mRequestState.Finished)
            {
                Logger.Log("Cannot do operation when operation is not finished", 1, LogTag.Default);
                return;
            }

            mRequestTime = 0.0f;

            // Start the async request
            HttpWebRequest("/api/v1/logout/", "POST", "application/x-www-form-urlencoded", "application/json", eRequestType.LOGOUT, i_csrf, i_session, null);

        }


        // Starts a async call to get profile data from server
        public void GetCurrentUser(Cookie i_csrf, Cookie i_session)
        {
            if (mRequestState != null && !mRequestState.Finished)
            {
                Logger.Log("Cannot do operation when operation is not finished", 1, LogTag.Default);
                return;
            }

            mRequestTime = 0.0f;

            // Start the async request
            HttpWebRequest("/api/v1/profile/", "GET", "application/x-www-form-urlencoded", "application/json", eRequestType.GETDATA, i_csrf, i_session, null);
        }


        // Start call for leaderboard data
        public void GetLeaderboard(int i_start, int i_end, Cookie i_csrf, Cookie i_session)
        {
            if (mRequestState != null && !mRequestState.Finished)
            {
                Logger.Log("Cannot do operation when operation is not finished", 1, LogTag.Default);
                return;
            }

            mRequestTime = 0.0f;

            // ToREST supplies the suffix appended to the leaderboard path.
            LeaderBoardRequest leaderboard = new LeaderBoardRequest(i_start, i_end);

            // Start the async request
            HttpWebRequest("/api/v1/leaderboard/" + leaderboard.ToREST(), "GET", "application/json", "application/json", eRequestType.LEADERBOARD, i_csrf, i_session, leaderboard);
        }


        // Starts a async call to put profile data to the server
        public void UpdateCurrentUser(ProfileResponse i_data, Cookie i_csrf, Cookie i_session, ProfileResponse.eInclude i_include = ProfileResponse.eInclude.FULL)
        {
            if (mRequestState != null && !mRequestState.Finished)
            {
                Logger.Log("Cannot do operation when operation is not finished", 1, LogTag.Default);
                return;
            }

            mRequestTime = 0.0f;

            // Start the async request
            HttpWebRequest("/api/v1/profile/", "PUT", "application/json", "application/json", eRequestType.PUTDATA, i_csrf, i_session, i_data);
        }


        // Starts a async call to purchase an item on the server
        public void PurchaseItem(Cookie i_csrf, Cookie i_session, int i_itemID, string i_certificate, string i_transactionID)
        {
            // Unlike the other request methods, this one returns on a busy state without logging
            // anything.
            if (mRequestState != null && !mRequestState.Finished)
            {
                return;
            }

            mRequestTime = 0.0f;

            // Start the async request
            PurchaseRequest data = new PurchaseRequest(i_itemID, i_certificate, i_transactionID);
            // The purchase payload is kept on the RequestState and serialised later by
            // StreamToServer.
            HttpWebRequest("/api/v1/purchase/", "POST", "application/json", "application/json", eRequestType.PURCHASE, i_csrf, i_session, data);
        }


        // For particular times when we need to move this profile over before migrating, or if we do not want to followup with a response in a different thread
        public int NonAsyncUpdateProfile(ProfileResponse i_data, Cookie i_csrf, Cookie i_session, ProfileResponse.eInclude i_include)
        {
            // The blocking counterpart of UpdateCurrentUser. It does not touch mRequestState, so
            // it runs even while an asynchronous request is tracked. It still overwrites the
            // shared mResponse and mDetails fields.
            HttpWebRequest httpRequest = CreateHttpWebRequest("/api/v1/profile/", "PUT", "application/json", "application/json");
            CookieContainer conts = new CookieContainer();
            conts.Add(new Uri(sURL), i_csrf);
            conts.Add(new Uri(sURL), i_session);
            httpRequest.CookieContainer = conts;
            // The CSRF cookie's value is also sent in the X-CSRFToken header, as in every request
            // here that carries cookies.
            httpRequest.Headers.Add("X-CSRFToken", i_csrf.Value);

            Stream reqStream = null;
            HttpWebResponse response = null;
            try
            {
                // Start the async request
                using (reqStream = httpRequest.GetRequestStream())
                {
                    // Disposing the writer flushes the JSON body into the request stream before
                    // GetResponse is called for the reply.
                    using (StreamWriter sw = new StreamWriter(reqStream))
                    {
                        string json = i_data.ToJason();
                        sw.Write(json);
                    }

                    using (response = (HttpWebResponse)httpRequest.GetResponse())
                    {
                        mResponse = ((int)response.StatusCode).ToString();
                        using (Stream stream = response.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                mDetails = reader.ReadToEnd();
                            }
                        }
                        // Returns the numeric status, such as 200, for a successful exchange.
                        return (int)response.StatusCode;
                    }
                }
            }
            catch (WebException exc)
            {
                int code = 0;
                // A ProtocolError still carries the server's response, such as 401 or 500. Its
                // status and body are recorded, and that status is returned instead of 0.
                if (exc.Status == WebExceptionStatus.ProtocolError)   // Error codes like 401
                {
                    response = (HttpWebResponse)exc.Response;

                    using (response)
                    {
                        mResponse = ((int)response.StatusCode).ToString();
                        using (Stream stream = response.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                mDetails = reader.ReadToEnd();
                            }
                            code = (int)response.StatusCode;
                        }
                    }
                }
                else
                {
                    // No HTTP status came back, so "000" marks a transport failure and the method
                    // returns 0.
                    mResponse = "000";
                    mDetails = exc.Message;
                    
                }

                Logger.Log("Status: " + mResponse + " Details: " + mDetails, 1, LogTag.Default);
                return code;
            }
            catch (Exception exc)
            {
                mResponse = "000";
                mDetails = exc.Message;
                return 0;
            }
        }
        /// <summary>
        /// Builds a JSON-like object fragment by hand. The title is inserted as given, only string
        /// keys are quoted, and values use ToString, with bools lowercased. For example, title
        /// "\"f\"" with {"on": true, "n": 2} gives "f":{"on":true,"n":2}. An empty dictionary gives
        /// the title followed by :{}.
        /// </summary>
        public static string JsonDictionary<T, U>(string i_title, Dictionary<T, U> i_dic)
        {
            int index = 0;
            string json = i_title + ":{";
            foreach (KeyValuePair<T, U> pair in i_dic)
            {
                if (pair.Key is string)
                    json += "\"";

                json += pair.Key.ToString();

                if (pair.Key is string)
                    json += "\"";

                if (pair.Value is bool)
                    json += ":" + pair.Value.ToString().ToLower();
                else
                    json += ":" + pair.Value.ToString();
                // Puts a comma after every entry except the last by comparing index with Count.
                // With two entries, only index 0 gets a comma.
                if (index != i_dic.Count - 1)
                    json += ",";
                ++index;
            }

            json += "}";
            return json;
        }


        // Set the connection details given by the event for if we want to proceed
        public void SetConnectionDetails(string i_code, string i_details)
        {
            // Lets the caller overwrite the result fields directly and drop the tracked request,
            // aborting its HttpWebRequest if one exists, so Finisihed reads true and the next
            // request is accepted.
            mResponse = i_code;
            mDetails = i_details;

            // If we timed out, but started another thread, abort the current one to start anew
            if (mRequestState != null && mRequestState.HttpRequest != null)
            {
                mRequestState.HttpRequest.Abort();
                mRequestState = null;
            }
            else if (mRequestState != null)
            {
                mRequestState = null;
            }
        }


        /// <summary>
        /// Private functions
        /// </summary>
        // Used to signal to request to abort threats, mainly if we start another connection when the former was already working
        private void TimeoutCallback(object state, bool timeout)
        {
            // Called by the ThreadPool wait with timeout true when the watched async handle was
            // not signalled within sTimeout. On completion it is called with false and does
            // nothing.
            RequestState result = (RequestState)state;
            if (timeout)
            {
                if (result != null)
                {
                    mDetails = "Network timed out";
                    Logger.Log("Thread time out " + result.LastOp, 2, LogTag.Server);
                    // Aborting the pending request ends its outstanding Begin call. Setting
                    // Finished lets Finisihed report completion, with Details set to the timeout
                    // message.
                    result.HttpRequest.Abort();
                    result.HttpRequest = null;
                    result.Finished = true;
                }
            }
        }

        // Split of async calls to create http network thread
        private void HttpWebRequest(string i_url, string i_method, string i_contentType, string i_acceptType, eRequestType i_type, Cookie i_csrf, Cookie i_session, object i_otherData)
        {
            // Abort any prevoiously running requests
            if (mRequestState != null && mRequestState.HttpRequest != null)
            {
                // Aborts a previous request that is still running before the new state replaces
                // it.
                mRequestState.HttpRequest.Abort();
            }

            HttpWebRequest httpRequest = CreateHttpWebRequest(i_url, i_method, i_contentType, i_acceptType);

            // Start the request in a safe state
            mRequestState = new RequestState();
            // The state object is passed to every callback and timeout wait for this request,
            // linking them to the same HttpWebRequest.
            mRequestState.HttpRequest = httpRequest;
            mRequestState.Type = i_type;
            switch (mRequestState.Type)
            {
                case eRequestType.LOGIN:
                    {
                        httpRequest.CookieContainer = new CookieContainer();
                        mRequestState.LoginRequest = (RequestLoginContainer)i_otherData;
                        // ContentLength is the UTF-8 byte count of the same ToJson string that
                        // StreamToServer later writes, so the two must produce identical text.
                        mRequestState.HttpRequest.ContentLength = Encoding.UTF8.GetBytes(mRequestState.LoginRequest.ToJson()).Length;
                        break;
                    }
                // LOGOUT, GETDATA and LEADERBOARD send no body. They skip BeginGetRequestStream,
                // go straight to BeginGetResponse and return early.
                case eRequestType.LOGOUT:
                    {
                        CookieContainer conts = new CookieContainer();
                        conts.Add(new Uri(sURL), i_csrf);
                        conts.Add(new Uri(sURL), i_session);
                        httpRequest.CookieContainer = conts;
                        httpRequest.Headers.Add("X-CSRFToken", i_csrf.Value);
                        mRequestState.LastOp = "ResponseCallback";

                        // Another thread to watch for time outs
                        IAsyncResult threadAsync = httpRequest.BeginGetResponse(new AsyncCallback(HttpResponseCallback), mRequestState);
                        // Waits on the async handle for sTimeout ms and calls TimeoutCallback
                        // once. executeOnlyOnce is true, so the wait is not re-armed after it
                        // fires or the response completes.
                        ThreadPool.RegisterWaitForSingleObject(threadAsync.AsyncWaitHandle, new WaitOrTimerCallback(TimeoutCallback), mRequestState, sTimeout, true);

                        return;
                    }
                case eRequestType.GETDATA:
                    {
                        CookieContainer conts = new CookieContainer();
                        conts.Add(new Uri(sURL), i_csrf);
                        conts.Add(new Uri(sURL), i_session);
                        httpRequest.CookieContainer = conts;
                        httpRequest.Headers.Add("X-CSRFToken", i_csrf.Value);
                        mRequestState.LastOp = "ResponseCallback";

                        // Another thread to watch for time outs
                        IAsyncResult threadAsync = httpRequest.BeginGetResponse(new AsyncCallback(HttpResponseCallback), mRequestState);
                        ThreadPool.RegisterWaitForSingleObject(threadAsync.AsyncWaitHandle, new WaitOrTimerCallback(TimeoutCallback), mRequestState, sTimeout, true);

                        return;
                    }
                case eRequestType.LEADERBOARD:
                    {
                        CookieContainer conts = new CookieContainer();
                        conts.Add(new Uri(sURL), i_csrf);
                        conts.Add(new Uri(sURL), i_session);
                        httpRequest.CookieContainer = conts;
                        // The leaderboard object is stored on the state; in this branch the range
                        // reaches the server only through the URL built by ToREST.
                        mRequestState.LeaderBoard = (LeaderBoardRequest)i_otherData;

                        httpRequest.Headers.Add("X-CSRFToken", i_csrf.Value);
                        mRequestState.LastOp = "ResponseCallback";

                        // Another thread to watch for time outs
                        IAsyncResult threadAsync = httpRequest.BeginGetResponse(new AsyncCallback(HttpResponseCallback), mRequestState);
                        ThreadPool.RegisterWaitForSingleObject(threadAsync.AsyncWaitHandle, new WaitOrTimerCallback(TimeoutCallback), mRequestState, sTimeout, true);

                        return;
                    }
                // PUTDATA and PURCHASE store their payload and continue to the body-writing path
                // below, like LOGIN.
                case eRequestType.PUTDATA:
                    {
                        CookieContainer conts = new CookieContainer();
                        conts.Add(new Uri(sURL), i_csrf);
                        conts.Add(new Uri(sURL), i_session);
                        httpRequest.CookieContainer = conts;
                        httpRequest.Headers.Add("X-CSRFToken", i_csrf.Value);
                        mRequestState.ProfileResponseData = (ProfileResponse)i_otherData;
                        break;
                    }
                case eRequestType.PURCHASE:
                    {
                        CookieContainer conts = new CookieContainer();
                        conts.Add(new Uri(sURL), i_csrf);
                        conts.Add(new Uri(sURL), i_session);
                        httpRequest.CookieContainer = conts;
                        httpRequest.Headers.Add("X-CSRFToken", i_csrf.Value);
                        mRequestState.PurchaseData = (PurchaseRequest)i_otherData;
                        break;
                    }
            }

            // LastOp names the pending stage, which the timeout logs in TimeoutCallback and Update
            // report.
            mRequestState.LastOp = "StreamToServer";
            Logger.Log("Making request to server for stream data: " + mRequestState.Type, 1, LogTag.Server);

            // Stage one of bodied requests: once the request stream is ready, StreamToServer
            // writes the body and starts the response stage.
            IAsyncResult r = httpRequest.BeginGetRequestStream(new AsyncCallback(StreamToServer), mRequestState);

            // Another thread to watch for time outs
            ThreadPool.RegisterWaitForSingleObject(r.AsyncWaitHandle, new WaitOrTimerCallback(TimeoutCallback), mRequestState, sTimeout, true);
        }


        // Stream the data
        private void StreamToServer(IAsyncResult i_ar)
        {
            RequestState state = (RequestState)i_ar.AsyncState;
            try
            {
                using (System.IO.Stream reqStream = state.HttpRequest.EndGetRequestStream(i_ar))
                {
                    // Check the asyn call type fro the data needing to be written
                    string json = string.Empty;
                    // Picks the body for the request type. A type without a case leaves the body
                    // as the empty string.
                    switch (mRequestState.Type)
                    {
                        case eRequestType.LOGIN:
                            json = mRequestState.LoginRequest.ToJson();
                            break;
                        case eRequestType.PURCHASE:
                            json = mRequestState.PurchaseData.ToJason();
                            break;
                        case eRequestType.PUTDATA:
                            json = mRequestState.ProfileResponseData.ToJason();
                            break;
                        case eRequestType.LEADERBOARD:
                            json = mRequestState.LeaderBoard.ToJson();
                            Logger.Log("Leaderboard json to send: " + json, 1, LogTag.Server);
                            break;
                    }

                    // Disposing the writer flushes and closes the request stream, which has to
                    // happen before BeginGetResponse is called.
                    using (StreamWriter sw = new StreamWriter(reqStream))
                    {
                        sw.Write(json);
                    }

                    state.LastOp = "HttpRequestCallback";
                    // Stage two: the response is read in HttpResponseCallback, with its own
                    // timeout wait registered below.
                    IAsyncResult responseResult = state.HttpRequest.BeginGetResponse(new AsyncCallback(HttpResponseCallback), state);

                    // Another thread to watch for time outs
                    ThreadPool.RegisterWaitForSingleObject(responseResult.AsyncWaitHandle, new WaitOrTimerCallback(TimeoutCallback), state, sTimeout, true);
                }
            }
            catch (WebException webExc)
            {
                // A failure while sending records "000" and the message, and marks the state
                // finished so callers stop waiting.
                mResponse = "000";
                mDetails = webExc.Message;
                state.Finished = true;
            }
            catch (Exception exc)
            {
                mResponse = "000";
                mDetails = exc.Message;
                state.Finished = true;
            }
        }


        // Once all else is told, the server responds
        private void HttpResponseCallback(IAsyncResult i_ar)
        {
            RequestState state = (RequestState)i_ar.AsyncState;
            HttpWebResponse response = null;

            try
            {
                Logger.Log("Start GetResponse from server", 1, LogTag.Server);

                // On success the try returns at once, and the finally block below reads the
                // response. The finally block also runs after each catch, so every path ends with
                // Finished set.
                response = (HttpWebResponse)state.HttpRequest.EndGetResponse(i_ar);
                return;
            }
            catch (WebException exc)  // Overrarching catch for any web errors
            {
                string debug = "Error: " + exc.Message;
                if (exc.InnerException != null)
                {
                    debug = debug + " Inner: " + exc.InnerException.Message;
                }
                debug = debug + " Status: " + exc.Status.ToString();
                Logger.Log("Web expection: " + debug + "\nFull: " + exc.ToString(), 3, LogTag.Server);

                // A WebException that carries a Response, such as an HTTP error status, still has
                // its status and body read in the finally block. Without one, "000" and the
                // message are recorded.
                if (exc.Response != null)
                {
                    response = (HttpWebResponse)exc.Response;
                }
                else
                {
                    mResponse = "000";
                    mDetails = exc.Message;
                }
                return;
            }
            catch (Exception exc)
            {
                Logger.Log("Expection: " + exc.Message, 3, LogTag.Server);
                mResponse = "000";
                mDetails = exc.Message;
                return;
            }
            // If we were able to obtain the website
            finally
            {
                if (response != null)
                {
                    using (response)
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            // The numeric status as text, for example 404 becomes "404".
                            mResponse = ((int)response.StatusCode).ToString();
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                mDetails = reader.ReadToEnd();
                            }
                            Logger.Log("StatusCode: " + mResponse + " Details: " + mDetails, 1, LogTag.Server);
                        }
                    }
                }
                // Set on every path, after any result fields were written.
                state.Finished = true;
            }
        }


        // Create the async call for the http request
        private HttpWebRequest CreateHttpWebRequest(string i_urlAddOn, string i_method, string i_contentType, string i_acceptContent)
        {
            // The path is appended directly, so i_urlAddOn must start with a slash, as in the base
            // address followed by "/api/v1/profile/".
            string url = sURL + i_urlAddOn;
            Uri consumeUri = new Uri(url);
            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(consumeUri);
            httpRequest.Method = i_method;
            httpRequest.ContentType = i_contentType;
            httpRequest.Accept = i_acceptContent;
            // Each request opens a fresh connection and bypasses any proxy. The NoCacheNoStore
            // policy below keeps responses out of any cache.
            httpRequest.KeepAlive = false;
            httpRequest.Proxy = null;

            // Set the network username and password
            string svcCredentials = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(sNetworkUser + ":" + sNetworkPass));
            // Every request carries the service-level Basic credentials, separate from the
            // per-user session and CSRF cookies.
            httpRequest.Headers[HttpRequestHeader.Authorization] = "Basic " + svcCredentials;
            httpRequest.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
            httpRequest.AuthenticationLevel = System.Net.Security.AuthenticationLevel.None;
            return httpRequest;
        }

        // Variable for each login request
        private class RequestLoginContainer
        {
            public string Account;
            public string MergeAccount;
            public string Token;
            public string FriendCSV;
            public string Platform;
            public bool Register;

            public RequestLoginContainer(string i_user, bool i_reg, string i_merge, string i_token, string i_friends, string i_platform)
            {
                Account = i_user;
                Register = i_reg;
                MergeAccount = i_merge;
                Token = i_token;
                FriendCSV = i_friends;
                Platform = i_platform;
            }

            /// <summary>
            /// Despite its name, this builds a form-urlencoded body to match the login content
            /// type. With Account "u1", Register true and Platform "pc", the result is
            /// "username=u1&amp;registering=true&amp;platform=pc". The &amp; before "registering"
            /// is added only when a username came first.
            /// </summary>
            public string ToJson()
            {
                bool hasHadData = false;
                string json = string.Empty;
                if (!string.IsNullOrEmpty(Account))
                {
                    json = "username=" + Account;
                    hasHadData = true;
                }

                if (Register)
                {
                    if (hasHadData)
                    {
                        json += "&";
                    }
                    json += "registering=" + "true";
                }

                if (!string.IsNullOrEmpty(Token))
                {
                    json = json + "&" + "access_token=" + Token;
                }

                if (!string.IsNullOrEmpty(MergeAccount))
                {
                    json = json + "&" + "migrate_from=" + MergeAccount;
                }

                if (!string.IsNullOrEmpty(FriendCSV))
                {
                    json = json + "&" + "friends_list=" + FriendCSV;
                }

				if (!string.IsNullOrEmpty(Platform))
				{
					json += "&platform=" + Platform ;
				}

                return json;
            }
        }

        // All communication variables for http request thread
        private class RequestState
        {
            /// <summary>
            /// Shared by the calling thread and the async callbacks. Only Finished, LastOp and
            /// HttpRequest change after setup.
            /// </summary>
            public HttpWebRequest HttpRequest;
            public HttpWebResponse HttpResponse;
            public RequestLoginContainer LoginRequest;
            public ProfileResponse ProfileResponseData;
            public PurchaseRequest PurchaseData;
            public LeaderBoardRequest LeaderBoard;
            public string LastOp;
            public eRequestType Type;
            /// <summary>
            /// Starts false. StreamToServer, HttpResponseCallback and TimeoutCallback set it to
            /// true when the request ends on success, failure or timeout.
            /// </summary>
            public bool Finished;

            public RequestState()
            {
                HttpRequest = null;
                HttpResponse = null;
                ProfileResponseData = null;
                PurchaseData = null;
                LoginRequest = null;
                LeaderBoard = null;
                LastOp = null;
                Finished = false;
            }
        }
    }
}
