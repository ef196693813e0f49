// Stand-in for Google's Geocoding API (the outside service the Google map designer geocodes locations with).
// Serves GET /maps/api/geocode/json?address=...&key=... on 127.0.0.1:<port> in the service's JSON form, from a
// table of places read from a tab-separated file (name, lat, lng, city, zip, county, state, country, type):
// `Geocoder.exe <port> <places file>`. No key gives REQUEST_DENIED, no address INVALID_REQUEST, an unknown place ZERO_RESULTS.
// Point the engine at it with General.GoogleMapGeocodeUrl = http://127.0.0.1:<port>/maps/api/geocode/json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Stubs
{
    public static class Geocoder
    {
        static readonly Dictionary<string, string[]> places = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        public static void Main(string[] args)
        {
            if (args.Length > 1)
                foreach (var line in File.ReadAllLines(args[1]).Select(l => l.Split('\t')).Where(l => l.Length >= 9))
                    places[line[0]] = line.Skip(1).ToArray();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("listening");
            while (true)
            {
                var context = listener.GetContext();
                byte[] body = Encoding.UTF8.GetBytes(Answer(context.Request.QueryString["address"], context.Request.QueryString["key"]));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        static string Answer(string address, string key)
        {
            if (string.IsNullOrEmpty(key)) return "{\"status\":\"REQUEST_DENIED\",\"results\":[]}";
            if (string.IsNullOrEmpty(address)) return "{\"status\":\"INVALID_REQUEST\",\"results\":[]}";
            string[] p;
            if (!places.TryGetValue(address.Trim(), out p)) return "{\"status\":\"ZERO_RESULTS\",\"results\":[]}";
            Func<string, string, string> part = (name, type) => name == "" ? null
                : "{\"long_name\":\"" + name + "\",\"short_name\":\"" + name + "\",\"types\":[\"" + type + "\",\"political\"]}";
            var parts = new[] { part(p[2], "locality"), part(p[3], "postal_code"), part(p[4], "administrative_area_level_2"), part(p[5], "administrative_area_level_1"), part(p[6], "country") };
            return "{\"status\":\"OK\",\"results\":[{\"place_id\":\"stub-" + Math.Abs(address.ToLowerInvariant().GetHashCode()) + "\",\"types\":[\"" + p[7] + "\"],"
                + "\"address_components\":[" + string.Join(",", parts.Where(x => x != null)) + "],"
                + "\"geometry\":{\"location\":{\"lat\":" + p[0] + ",\"lng\":" + p[1] + "}}}]}";
        }
    }
}
