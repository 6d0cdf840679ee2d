// Stands in for Facebook.Unity (Facebook SDK for Unity, sign-in and Graph API): a local user from a setting
// (BUS_FB_USER: the name, empty for none, so a login is cancelled; BUS_FB_ID: the id) and a blank picture.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public Texture2D Texture { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        public DateTime ExpirationTime { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    public static class FB
    {
        /// <summary>The local user's name; null or empty: there is no user and a login is cancelled.</summary>
        public static string StandInUserName = Environment.GetEnvironmentVariable("BUS_FB_USER") ?? "Local Driver";

        public static string StandInUserId = Environment.GetEnvironmentVariable("BUS_FB_ID") ?? "100000000000001";

        static readonly Dictionary<string, KeyValuePair<string, string>> issued = new Dictionary<string, KeyValuePair<string, string>>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// Init marks the SDK ready and calls onInitComplete at once; onHideUnity and authResponse
        /// are ignored in this stub.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var result = new Result();
            if (!IsInitialized)
            {
                // A login before Init gives an error result here; the Facebook SDK throws instead.
                result.Error = "FB.Init() has not been called";
            }
            else if (string.IsNullOrEmpty(StandInUserName))
            {
                result.Cancelled = true;
                result.RawResult = "{\"cancelled\":true}";
            }
            else
            {
                // The token is made here, not by Facebook, and only issued and VerifyAccessToken
                // know it; no login dialog is shown and the callback runs at once.
                string token = "EAA" + Guid.NewGuid().ToString("N");
                issued[token] = new KeyValuePair<string, string>(StandInUserId, StandInUserName);
                AccessToken.CurrentAccessToken = new AccessToken
                {
                    TokenString = token,
                    UserId = StandInUserId,
                    ExpirationTime = DateTime.UtcNow.AddDays(60),
                    Permissions = permissions ?? new List<string>()
                };
                result.AccessToken = AccessToken.CurrentAccessToken;
                result.ResultDictionary = new Dictionary<string, object> { { "user_id", StandInUserId }, { "access_token", token } };
                result.RawResult = "{\"user_id\":\"" + StandInUserId + "\"}";
            }
            if (callback != null) callback(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// The Graph API for the logged-in user: "/me..." gives id, name and first_name; "/me/picture..." gives
        /// a blank square picture.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var result = new Result();
            // The query string is cut off and method and formData are ignored, so parameters such
            // as a picture size or a fields list change nothing in this stub.
            string path = query.Split('?')[0].TrimEnd('/');
            if (!IsLoggedIn)
            {
                result.Error = "An active access token must be used to query information about the current user.";
            }
            else if (path == "/me/picture" || path == "me/picture")
            {
                // A blank 128-pixel square stands in for the user's profile picture.
                var texture = new Texture2D(2, 2);
                texture.LoadImage(BlankPicture(128));
                result.Texture = texture;
                result.ResultDictionary = new Dictionary<string, object>();
                result.RawResult = string.Empty;
            }
            else if (path == "/me" || path == "me")
            {
                string name = issued[AccessToken.CurrentAccessToken.TokenString].Value;
                result.ResultDictionary = new Dictionary<string, object>
                {
                    { "id", AccessToken.CurrentAccessToken.UserId },
                    { "name", name },
                    { "first_name", name.Split(' ')[0] }
                };
                result.RawResult = Newtonsoft.Json.JsonConvert.SerializeObject(result.ResultDictionary);
            }
            else
            {
                result.Error = "Unsupported get request: " + query;
            }
            if (callback != null) callback(result);
        }

        /// <summary>The user of an access token this stand-in issued (the back end's token check), or null.</summary>
        public static (string id, string name)? VerifyAccessToken(string token)
        {
            KeyValuePair<string, string> user;
            if (token == null || !issued.TryGetValue(token, out user)) return null;
            return (user.Key, user.Value);
        }

        /// <summary>A blank (white) square PNG.</summary>
        static byte[] BlankPicture(int size)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < size; y++)
            {
                raw.WriteByte(0);
                for (int x = 0; x < size * 4; x++) raw.WriteByte(255);
            }
            var compressed = new MemoryStream();
            using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, true)) raw.WriteTo(z);

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            header[0] = (byte)(size >> 24); header[1] = (byte)(size >> 16); header[2] = (byte)(size >> 8); header[3] = (byte)size;
            header[4] = (byte)(size >> 24); header[5] = (byte)(size >> 16); header[6] = (byte)(size >> 8); header[7] = (byte)size;
            header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", compressed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] length = { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length };
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            crc ^= 0xFFFFFFFF;
            s.Write(length, 0, 4);
            s.Write(body, 0, body.Length);
            s.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }, 0, 4);
        }
    }
}
