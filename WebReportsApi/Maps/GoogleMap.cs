using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Maps
{
    /// <summary>A location of report data to put on a Google map: its name (address, city, ...) and the values shown there.</summary>
    public partial class GoogleMapLocationData
    {
        public string LocationName { get; set; } = "";
        public List<string> Values { get; set; } = new List<string>();
        public string ConditionalColor { get; set; }
    }

    public partial class GoogleMapDataToGeocode
    {
        public List<GoogleMapLocationData> Locations { get; set; } = new List<GoogleMapLocationData>();
    }

    /// <summary>A geocoded location with its values; FromCacheCopy marks a point that reuses another point's lookup.</summary>
    public partial class GoogleMapDataPoint
    {
        public GoogleMapDataPoint(string name, string placeID, double lat, double lng, string city, string zipCode, string admin2, string admin1, string country, string[] values, string conditionalColor, bool fromCacheCopy)
        {
            Name = name; PlaceID = placeID; Lat = lat; Lng = lng; City = city; ZipCode = zipCode; Admin2 = admin2; Admin1 = admin1; Country = country;
            Values = values; ConditionalColor = conditionalColor; FromCacheCopy = fromCacheCopy;
        }

        public string Name { get; set; }
        public string PlaceID { get; set; }
        public double Lat { get; set; }
        public double Lng { get; set; }
        public string City { get; set; }
        public string ZipCode { get; set; }
        public string Admin2 { get; set; }
        public string Admin1 { get; set; }
        public string Country { get; set; }
        public string[] Values { get; set; }
        public string ConditionalColor { get; set; }
        public bool FromCacheCopy { get; set; }
    }

    /// <summary>The parts of a geocoding result the map keeps (and caches).</summary>
    public partial class ParsedGeocodeValues
    {
        public string placeID, lat, lng, city, zipCode, admin2, admin1, country;
    }

    public partial class GoogleMapPolygonDataList
    {
        public List<string> PolygonStrings { get; set; } = new List<string>();
    }

    /// <summary>Region shapes by name: the encoded outlines found in the map cache and the names without one.</summary>
    public partial class GetPolygonsReturnObject
    {
        public Dictionary<string, string> Polygons { get; set; } = new Dictionary<string, string>();
        public List<string> Missing { get; set; } = new List<string>();
    }

    /// <summary>
    /// Geocoding for Google maps: lookups go to the geocoding service (General.GoogleMapGeocodeUrl, Google's
    /// JSON form) and are cached in a SQLite database under the map cache folder.
    /// </summary>
    public static partial class GoogleMap
    {
        public partial class GoogleGeocodeReturn
        {
            public GoogleMapLocationData LocationToSearch { get; set; }
            /// <summary>The service's status: OK, ZERO_RESULTS, INVALID_REQUEST, REQUEST_DENIED, OVER_QUERY_LIMIT, ...</summary>
            public string SearchStatus { get; set; }
            /// <summary>The service's first result, null when none.</summary>
            public JObject Result { get; set; }
        }

        /// <summary>Creates the cache database and its tables when missing; returns its connection string.</summary>
        public static string SetUpSQLiteLocationDatabase(string mapCachePath)
        {
            Directory.CreateDirectory(mapCachePath);
            string connectionString = "Data Source=" + Path.Combine(mapCachePath, "MapLocations.db");
            using (var conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand("create table if not exists mapLocations (name text, placeID text, lat real, lng real, city text, zipCode text, admin2 text, admin1 text, country text, timeStamp text);"
                    + "create table if not exists mapPolygons (name text primary key, polygon text);", conn))
                    cmd.ExecuteNonQuery();
            }
            return connectionString;
        }

        /// <summary>"@p0, @p1, ..." for the names, each added to the command as a parameter.</summary>
        public static string BuildPlaceHolderString(List<string> values, ref SQLiteCommand cmd)
        {
            var names = new List<string>();
            for (int i = 0; i < values.Count; i++)
            {
                names.Add("@p" + i);
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return string.Join(", ", names);
        }

        /// <summary>The rows of an "insert ... select" of the names and their parsed results, values as parameters.</summary>
        public static string BuildBatchInsertString(List<string> names, List<ParsedGeocodeValues> values, ref SQLiteCommand cmd)
        {
            var rows = new List<string>();
            var command = cmd;
            string now = DateTime.UtcNow.ToString("o");
            for (int i = 0; i < names.Count; i++)
            {
                var v = values[i];
                var fields = new object[] { names[i], v.placeID, double.Parse(v.lat, System.Globalization.CultureInfo.InvariantCulture), double.Parse(v.lng, System.Globalization.CultureInfo.InvariantCulture), v.city, v.zipCode, v.admin2, v.admin1, v.country, now };
                rows.Add(string.Join(", ", fields.Select((f, j) =>
                {
                    command.Parameters.AddWithValue("@b" + i + "_" + j, f ?? "");
                    return "@b" + i + "_" + j;
                })));
            }
            return string.Join(" union all select ", rows);
        }

        /// <summary>Looks a location up at the geocoding service.</summary>
        public static GoogleGeocodeReturn GoogleGeocodeRequest(PageInfo pageInfo, string searchText, string apiKey)
        {
            string url = pageInfo.SetupData.General.GoogleMapGeocodeUrl + "?address=" + Uri.EscapeDataString(searchText ?? "") + "&key=" + Uri.EscapeDataString(apiKey ?? "");
            try
            {
                using (var client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
                {
                    var json = JObject.Parse(client.DownloadString(url));
                    var results = json["results"] as JArray;
                    return new GoogleGeocodeReturn
                    {
                        SearchStatus = (string)json["status"] ?? "UNKNOWN_ERROR",
                        Result = results != null && results.Count > 0 ? (JObject)results[0] : null
                    };
                }
            }
            catch (WebException e)
            {
                Log.GetLogger("Lanvalin Logger").Error("Geocoding request failed", e);
                return new GoogleGeocodeReturn { SearchStatus = "UNKNOWN_ERROR" };
            }
        }

        /// <summary>Looks the location up on a worker thread and adds the result to the bag when it arrives.</summary>
        public static void GoogleGeocodeRequestAsyncCallback(PageInfo pageInfo, GoogleMapLocationData location, string apiKey, ref ConcurrentBag<GoogleGeocodeReturn> results)
        {
            var bag = results;
            Task.Run(() =>
            {
                var result = GoogleGeocodeRequest(pageInfo, location.LocationName, apiKey);
                result.LocationToSearch = location;
                bag.Add(result);
            });
        }

        /// <summary>
        /// The place id, position and address parts of a result; null when the locations are street addresses
        /// and the result is not one (a whole city or region found for an address).
        /// </summary>
        public static ParsedGeocodeValues GetFullParsedGoogleGeocodeResult(PageInfo pageInfo, GoogleGeocodeReturn geocodeResult, string apiKey, bool locationsAreStreetAddresses, bool isRetry)
        {
            var r = geocodeResult.Result;
            if (r == null) return null;
            var types = (r["types"] as JArray ?? new JArray()).Select(t => (string)t).ToList();
            if (locationsAreStreetAddresses && !types.Any(t => t == "street_address" || t == "premise" || t == "subpremise" || t == "route"))
                return null;
            Func<string, string> part = type => (r["address_components"] as JArray ?? new JArray())
                .Where(c => (c["types"] as JArray ?? new JArray()).Any(t => (string)t == type)).Select(c => (string)c["long_name"]).FirstOrDefault() ?? "";
            var location = r["geometry"]?["location"];
            if (location == null) return null;
            return new ParsedGeocodeValues
            {
                placeID = (string)r["place_id"] ?? "",
                lat = ((double)location["lat"]).ToString(System.Globalization.CultureInfo.InvariantCulture),
                lng = ((double)location["lng"]).ToString(System.Globalization.CultureInfo.InvariantCulture),
                city = part("locality"), zipCode = part("postal_code"), admin2 = part("administrative_area_level_2"),
                admin1 = part("administrative_area_level_1"), country = part("country")
            };
        }

        /// <summary>The outlines of the named regions held in the map cache.</summary>
        public static GetPolygonsReturnObject GetPolygons(List<string> polygonStrings, string mapCachePath)
        {
            var ret = new GetPolygonsReturnObject();
            using (var conn = new SQLiteConnection(SetUpSQLiteLocationDatabase(mapCachePath)))
            {
                conn.Open();
                foreach (var name in polygonStrings.Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    using (var cmd = new SQLiteCommand("select polygon from mapPolygons where name = @name collate nocase", conn))
                    {
                        cmd.Parameters.AddWithValue("@name", name);
                        var polygon = cmd.ExecuteScalar() as string;
                        if (polygon == null) ret.Missing.Add(name); else ret.Polygons[name] = polygon;
                    }
                }
            }
            return ret;
        }
    }
}
