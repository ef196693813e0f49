namespace WebReports.Api.Common
{
    public partial class General
    {
        /// <summary>The geocoding service Google map locations are looked up with (Google's Geocoding API by default).</summary>
        public string GoogleMapGeocodeUrl { get; set; } = "https://maps.googleapis.com/maps/api/geocode/json";
    }

    public partial class SetupData
    {
        /// <summary>The folder of the map location cache (geocoded places, region shapes): MapCache under the temp folder.</summary>
        [System.Xml.Serialization.XmlIgnore] public string MapCachePath { get { return System.IO.Path.Combine(TempPath, "MapCache"); } }
    }
}
