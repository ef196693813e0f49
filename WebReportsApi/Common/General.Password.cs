namespace WebReports.Api.Common
{
    public partial class General
    {
        public bool UseSVGForAppIcons { get; set; } = true;

        /// <summary>Whether an entered password matches the stored one (stored as the Base64 SHA-256 of its text; empty for none).</summary>
        public bool CheckPassword(string entered, string stored)
        {
            if (string.IsNullOrEmpty(stored))
                return string.IsNullOrEmpty(entered);
            using (var sha = System.Security.Cryptography.SHA256.Create())
                return stored == System.Convert.ToBase64String(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(entered ?? "")));
        }
    }
}
