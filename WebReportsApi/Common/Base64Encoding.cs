using System;

namespace WebReports.Api.Common
{
    /// <summary>Base64 text to bytes and back.</summary>
    public static partial class Base64Encoding
    {
        public static byte[] Decode(string data) { return Convert.FromBase64String(data ?? ""); }
        public static string Encode(byte[] data) { return Convert.ToBase64String(data); }
    }
}
