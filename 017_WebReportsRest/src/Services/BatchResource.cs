/*
 * Describes one call inside a batch: the target URL, the HTTP method and a JSON payload.
 */
using System;
using System.Collections.Generic;
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
    public class BatchResource : IClientResource
    {
        public string Id { get; set; }
        public Dictionary<string, object> Payload { get; set; }
        HttpVerb method;
        /// <summary>
        /// Parsed case-insensitively into HttpVerb, so "post" and "POST" map to the same verb. An
        /// unknown or null name makes Enum.Parse throw.
        /// </summary>
        public string Method { get { return method.ToString(); } set { method = (HttpVerb) Enum.Parse(typeof(HttpVerb), value, true); } }
        private string service;
        public string Service
        {
            // Derived from URL, not from the stored field: "DataSources/5" gives "DataSources" and
            // "Sessions" gives "Sessions". URL must be non-null before this is read.
            get
            {
                var tURL = URL;
                var slashLoc = tURL.IndexOf('/');
                if (slashLoc != -1)
                {
                    // return up to the first slash if there is one
                    return tURL.Substring(0, slashLoc);
                }
                else
                {
                    // otherwise return the services string verbatim
                    return tURL;
                }
            }
            set
            {
                service = value;
            }
        }
        public string URL { get; set; }
    }
}
