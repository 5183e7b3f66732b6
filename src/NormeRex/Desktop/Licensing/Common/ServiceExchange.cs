using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NormeRex.Desktop.Licensing.Common
{
    /// <summary>
    /// A licensing service answer: the error text, or the value when there is no error.
    /// </summary>
    public class ServiceResponse<T>
    {
        public string Error { get; set; }

        public T Value { get; set; }
    }

    public class UserCredentials
    {
        public UserCredentials(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; set; }

        public string Password { get; set; }
    }

    /// <summary>
    /// Credentials sent together with two more values (for instance the application id and the machine code).
    /// </summary>
    public class CredentialsWith<T1, T2>
    {
        public UserCredentials Credentials { get; set; }

        public T1 Data1 { get; set; }

        public T2 Data2 { get; set; }
    }

    /// <summary>
    /// JSON bodies of the licensing web service: a wrapped message holds its object under "d".
    /// </summary>
    public static class WebHttpMessageHelper
    {
        private const string WrapperName = "d";

        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static string SerializeWrap(object value)
        {
            return Serialize(new Dictionary<string, object> { { WrapperName, value } });
        }

        public static T ParseObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static T ParseWrappedObject<T>(string json)
        {
            var wrapped = JObject.Parse(json)[WrapperName];
            return wrapped == null ? default(T) : wrapped.ToObject<T>();
        }
    }

    /// <summary>
    /// The user data stored in a licence: "name=value" fields separated by '#', the form the licence's
    /// user data fields are read in (GetUserDataFieldValue(name, "#")).
    /// </summary>
    public class UserData
    {
        private const char FieldSeparator = '#';

        public Guid ApplicationId { get; set; }

        public string Email { get; set; }

        public string Serial { get; set; }

        /// <summary>The UTC time of the activation request (DateTime.ToBinary).</summary>
        public long TimeStamp { get; set; }

        public override string ToString()
        {
            var fields = new List<string>
            {
                "applicationId=" + ApplicationId,
                "email=" + Email,
                "timestamp=" + TimeStamp
            };
            if (!string.IsNullOrEmpty(Serial))
            {
                fields.Add("serial=" + Serial);
            }
            return string.Join(FieldSeparator.ToString(), fields);
        }

        public static bool TryParse(string text, out UserData userData)
        {
            userData = null;
            if (string.IsNullOrEmpty(text)) return false;

            var fields = text.Split(new[] { FieldSeparator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(f => f.Split(new[] { '=' }, 2))
                .Where(f => f.Length == 2)
                .GroupBy(f => f[0].Trim().ToLowerInvariant())
                .ToDictionary(g => g.Key, g => g.First()[1].Trim());

            string value;
            var result = new UserData();
            Guid applicationId;
            if (!fields.TryGetValue("applicationid", out value) || !Guid.TryParse(value, out applicationId)) return false;
            result.ApplicationId = applicationId;
            long timeStamp;
            if (fields.TryGetValue("timestamp", out value) && long.TryParse(value, out timeStamp)) result.TimeStamp = timeStamp;
            if (fields.TryGetValue("email", out value)) result.Email = value;
            if (fields.TryGetValue("serial", out value)) result.Serial = value;

            userData = result;
            return true;
        }
    }

    /// <summary>
    /// An offline activation request: serial, machine code and user data as Base64 of their length-prefixed bytes.
    /// </summary>
    public class ActivationRequest
    {
        public byte[] Serial { get; set; }

        public byte[] MachineCode { get; set; }

        public byte[] UserData { get; set; }

        public static string SerializeRequest(ActivationRequest request)
        {
            return RequestBytes.ToBase64(request.Serial, request.MachineCode, request.UserData);
        }
    }

    /// <summary>
    /// An offline deactivation request: machine code, serial and the activation's time stamp.
    /// </summary>
    public class DeactivationRequest
    {
        public byte[] MachineCode { get; set; }

        public byte[] Serial { get; set; }

        public byte[] TimeStamp { get; set; }

        public static string Serialize(DeactivationRequest request)
        {
            return RequestBytes.ToBase64(request.MachineCode, request.Serial, request.TimeStamp);
        }
    }

    internal static class RequestBytes
    {
        public static string ToBase64(params byte[][] parts)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                foreach (var part in parts)
                {
                    var bytes = part ?? new byte[0];
                    writer.Write(bytes.Length);
                    writer.Write(bytes);
                }
                writer.Flush();
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }

    /// <summary>
    /// Base64 as a URL path segment: '+', '/' and '=' become '-', '_' and '.'.
    /// </summary>
    public static class SafeUrlHelper
    {
        public static string ConvertBase64ToSafeUrl(string base64)
        {
            return base64.Replace('+', '-').Replace('/', '_').Replace('=', '.');
        }

        public static string ConvertSafeUrlToBase64(string safeUrl)
        {
            return safeUrl.Replace('-', '+').Replace('_', '/').Replace('.', '=');
        }
    }

    /// <summary>
    /// Serial codes are Base32 groups of five separated by '-' and padded with "ZZZZ" (see ClientLicensing's serial
    /// pattern); the short form is the code alone.
    /// </summary>
    public static class Base32CodesHelper
    {
        private const string Padding = "ZZZZ";

        public static string GetShortForm(string serial)
        {
            var code = serial.Trim().Replace("-", "");
            return code.EndsWith(Padding) ? code.Substring(0, code.Length - Padding.Length) : code;
        }
    }

    public static class SystemConfigHelper
    {
        /// <summary>
        /// Windows 7 (6.1) 64-bit without a service pack, where writes need "Run as administrator".
        /// </summary>
        public static bool IsWin7X64NoServicePackSystem()
        {
            var os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT
                   && os.Version.Major == 6 && os.Version.Minor == 1
                   && Environment.Is64BitOperatingSystem
                   && string.IsNullOrEmpty(os.ServicePack);
        }
    }
}
