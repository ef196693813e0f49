using System.Collections.Generic;
using System.Linq;

namespace WebReports.Api.Common
{
    /// <summary>One address (or distribution group) offered when picking schedule recipients.</summary>
    public class EmailAddress
    {
        public string FormattedAddress { get; set; }
        public bool IsDistributionGroup { get; set; }
    }

    /// <summary>
    /// The addresses and distribution groups a user may pick schedule recipients from. They come from the session's
    /// parameters, set by the host application as it sets userEmail: "emailAddressList" (addresses, "Name &lt;a@b&gt;"
    /// or plain, separated by ';' or ',') and "emailDistributionList" (group names, separated the same way).
    /// </summary>
    public class EmailAddressList
    {
        public const string AddressParameter = "emailAddressList", DistributionParameter = "emailDistributionList";
        private readonly string addresses, groups;

        public EmailAddressList(PageInfo pageInfo)
        {
            addresses = pageInfo.SetupData.Parameters.GetValue(AddressParameter);
            groups = pageInfo.SetupData.Parameters.GetValue(DistributionParameter);
        }

        /// <summary>Whether there is anything to pick from.</summary>
        public bool IsActive { get { return !string.IsNullOrWhiteSpace(addresses) || !string.IsNullOrWhiteSpace(groups); } }

        /// <summary>The distribution groups as one ';'-separated list.</summary>
        public string GetEmailDistributionDelimitedList() { return string.Join(";", Split(groups)); }

        /// <summary>The groups, then the addresses.</summary>
        public List<EmailAddress> GetEmailList()
        {
            return Split(groups).Select(g => new EmailAddress { FormattedAddress = g, IsDistributionGroup = true })
                .Concat(Split(addresses).Select(a => new EmailAddress { FormattedAddress = a })).ToList();
        }

        private static IEnumerable<string> Split(string list)
        {
            return (list ?? "").Split(';', ',').Select(s => s.Trim()).Where(s => s.Length > 0);
        }
    }
}
