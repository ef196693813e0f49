using NodaTime;

namespace WebReports.Api.Common
{
    /// <summary>Turns instants into the wall-clock time the user sees.</summary>
    public abstract partial class TZConverterBase
    {
        public abstract LocalDateTime GetLocalDateTime(Instant instant);
    }

    /// <summary>The client's time zone by name (General.ClientTimeZoneName); a fixed offset otherwise.</summary>
    public partial class TZConverter : TZConverterBase
    {
        private readonly DateTimeZone zone;

        public TZConverter(DateTimeZone zone) { this.zone = zone; }

        public override LocalDateTime GetLocalDateTime(Instant instant)
        {
            return instant.InZone(zone).LocalDateTime;
        }
    }

    public static partial class TZConverterFactory
    {
        /// <summary>The client's zone when General names one, else the server's offset (hours) when set, else the machine's zone.</summary>
        public static TZConverterBase GetConverter(PageInfo pageInfo)
        {
            General general = pageInfo.SetupData.General;
            DateTimeZone zone = string.IsNullOrEmpty(general.ClientTimeZoneName) ? null : DateTimeZoneProviders.Tzdb.GetZoneOrNull(general.ClientTimeZoneName);
            if (zone == null && general.ServerTimeZoneOffset != 0)
                zone = DateTimeZone.ForOffset(Offset.FromSeconds((int)(general.ServerTimeZoneOffset * 3600)));
            return new TZConverter(zone ?? NodaTime.TimeZones.BclDateTimeZone.ForSystemDefault());
        }
    }
}
