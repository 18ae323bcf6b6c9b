/*
 * Holds the signed-in account and keeps a real-time presence signal going for it. Authenticate
 * stores the token and user from the server, and Login, Logout, GetTraffic and UpdateTraffic then
 * send that token with each request. InitSocket opens a socket with the token and user, and the
 * started timer emits a keep-running message on it at a fixed interval until it is stopped. The
 * constructor resets the account and builds the timer without starting it.
 */
using Newtonsoft.Json;
using zenlavio.Model;
using SocketIOClient;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Timers;
using static zenlavio.Constants.Globals;
using static zenlavio.Utility.WebHelper;

namespace zenlavio.Controller
{
    public class UserController
    {
        /// <summary>
        /// Built once by the constructor to fire repeatedly; StartKeepRunningTimer and
        /// StopKeepRunningTimer only toggle it.
        /// </summary>
        private Timer keepRunningTimer = null;
        /// <summary>
        /// Set by InitSocket and used by KeepRunning and StopRunning, so InitSocket must run before
        /// either of them.
        /// </summary>
        private SocketIO socket = null;

        public static UserController instance = null;

        public static UserController GetInstance()
        {
            if (instance == null)
            {
                instance = new UserController();
                return instance;
            } 
            else return instance;
        }

        public string Status { get; set; }
        public string Message { get; set; }
        public string Token { get; set; }
        public UserItem User { get; set; }

        public UserController() 
        {
            ClearAccount();
            SetKeepRunningTimer();
        }

        /// <summary>
        /// Status and Message are copied from any parsed reply, including failures, so they hold
        /// the server's result in every case. Token and User are replaced only on success, so a
        /// failed attempt keeps any earlier account values. A null reply, or one that parses to
        /// null, returns false.
        /// </summary>
        public bool Authenticate(string email, string password)
        {
            string requestUri = AUTHENTICATION_URI_ABSOLUTE_PATH;
            string requestMethod = WEB_REQUEST_METHOD_POST;
            string requestEncodingType = WEB_FORM_ENCODING_TYPE_URLENCODED;

            string requestBody = "email=" + Uri.EscapeDataString(email) + "&password=" + Uri.EscapeDataString(password);
            string response = SendRequest(requestUri, requestMethod, requestEncodingType, requestBody, null);
            if (response != null)
            {
                UserItem.ResponseDataStructure responseResult = JsonConvert.DeserializeObject<UserItem.ResponseDataStructure>(response);
                if (responseResult != null)
                {
                    Status = responseResult.Status;
                    Message = responseResult.Message;
                    if (Status.Equals(RESPONSE_STATUS_SUCCESS))
                    {
                        Token = responseResult.Token;
                        User = new UserItem()
                        {
                            Id = responseResult.User.Id,
                            Username = responseResult.User.Username,
                            Email = responseResult.User.Email,
                            Traffic = responseResult.User.Traffic,
                            Running = responseResult.User.Running
                        };
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reports the session with the stored Token, which stays null unless Authenticate has
        /// succeeded.
        /// </summary>
        public bool Login(string email, string running, string device)
        {
            string requestUri = LOGIN_URI_ABSOLUTE_PATH;
            string requestMethod = WEB_REQUEST_METHOD_PUT;
            string requestEncodingType = WEB_FORM_ENCODING_TYPE_URLENCODED;

            string requestBody = "email=" + Uri.EscapeDataString(email) + "&running=" + Uri.EscapeDataString(running) + "&device=" + Uri.EscapeDataString(device);
            string response = SendRequest(requestUri, requestMethod, requestEncodingType, requestBody, Token);
            if (response != null)
            {
                UserItem.ResponseDataStructure responseResult = JsonConvert.DeserializeObject<UserItem.ResponseDataStructure>(response);
                if (responseResult != null && responseResult.Status.Equals(RESPONSE_STATUS_SUCCESS)) return true;
            }
            return false;
        }

        public bool Logout(string email, string running)
        {
            string requestUri = LOGOUT_URI_ABSOLUTE_PATH;
            string requestMethod = WEB_REQUEST_METHOD_PUT;
            string requestEncodingType = WEB_FORM_ENCODING_TYPE_URLENCODED;

            string requestBody = "email=" + Uri.EscapeDataString(email) + "&running=" + Uri.EscapeDataString(running);
            string response = SendRequest(requestUri, requestMethod, requestEncodingType, requestBody, Token);
            if (response != null)
            {
                UserItem.ResponseDataStructure responseResult = JsonConvert.DeserializeObject<UserItem.ResponseDataStructure>(response);
                if (responseResult != null && responseResult.Status.Equals(RESPONSE_STATUS_SUCCESS)) return true;
            }
            return false;
        }

        /// <summary>
        /// User only gates the call. The userId argument, not User.Id, picks the record, and the
        /// result is stored on User.Traffic.
        /// </summary>
        public bool GetTraffic(string userId)
        {
            if (User != null)
            {
                string result = Utility.WebHelper.DownloadResource(GET_TRAFFIC_URI_ABSOLUTE_PATH + userId, Token, null);
                if (result != null)
                {
                    // A blank body means 0. Other text is parsed with the invariant culture, so
                    // "12.5" reads as 12.5 under any system locale, and non-numeric text throws
                    // FormatException.
                    this.User.Traffic = string.IsNullOrWhiteSpace(result.Trim()) ? 0 : double.Parse(result.Trim(), CultureInfo.InvariantCulture);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the value with the invariant culture, so 12.5 is sent as "12.5" and not with a
        /// comma. The reply is ignored, and a null userId sends nothing.
        /// </summary>
        public void UpdateTraffic(string userId, double traffic)
        {
            if (userId != null)
            {
                string requestUri = UPDATE_TRAFFIC_URI_ABSOLUTE_PATH + userId;
                string requestMethod = WEB_REQUEST_METHOD_PUT;
                string requestEncodingType = WEB_FORM_ENCODING_TYPE_URLENCODED;

                string requestBody = "traffic=" + traffic.ToString(CultureInfo.InvariantCulture);
                SendRequest(requestUri, requestMethod, requestEncodingType, requestBody, Token);
            }
        }

        public void ClearAccount()
        {
            Status = null;
            Message = null;
            Token = null;
            User = null;
        }

        /// <summary>
        /// Creates the timer only once. AutoReset makes it fire every KEEP_RUNNING_INTERVAL
        /// milliseconds on a thread-pool thread until it is stopped.
        /// </summary>
        private void SetKeepRunningTimer()
        {
            if (keepRunningTimer == null)
            {
                try
                {
                    keepRunningTimer = new Timer(KEEP_RUNNING_INTERVAL);
                    keepRunningTimer.Elapsed += KeepRunningTimer_Elapsed;
                    keepRunningTimer.AutoReset = true;
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Checks Enabled first, so repeated starts and stops do no harm.
        /// </summary>
        public void StartKeepRunningTimer()
        {
            if (!keepRunningTimer.Enabled) keepRunningTimer.Start();
        }

        private void KeepRunningTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            KeepRunning();
        }

        public void StopKeepRunningTimer()
        {
            if (keepRunningTimer.Enabled) keepRunningTimer.Stop();
        }

        /// <summary>
        /// Reads User.Id and User.Email, so it needs a successful Authenticate first; a null User
        /// throws here. The connection runs on a background task that is not awaited, so the method
        /// returns before the socket is connected, and the join handler ignores its reply.
        /// </summary>
        public void InitSocket()
        {
            socket = RealTimeController.GetSocket(RUNNING_NAMESPACE_ABSOLUTE_PATH, new Dictionary<string, string>() {
                    { "token", Token },
                    { "userId", User.Id },
                    { "email", User.Email }
                });
            Task.Run(async () =>
            {
                await RealTimeController.ConnectAsync(socket, new Dictionary<string, Action<SocketIOResponse>>
                {
                    { "join", (response) => {} }
                });
            });

        }

        private void KeepRunning()
        {
            // Blocks the timer thread until the emit completes. The payload's userId field carries
            // the current Unix time in milliseconds, not the user's id.
            RealTimeController.EmitAsync(socket, "keep running", new { userId = DateTimeOffset.Now.ToUnixTimeMilliseconds() }).Wait();
        }

        public void StopRunning()
        {
            // Blocks until the socket is disconnected; the timer keeps running until
            // StopKeepRunningTimer is called.
            RealTimeController.DisconnectFromClientAsync(socket).Wait();
        }
    }
}
