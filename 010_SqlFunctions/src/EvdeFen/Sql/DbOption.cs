/*
 * Holds a snapshot of data source options, read from a DbOptionBuilder once in the constructor.
 * Later changes to the builder don't reach it, though array values are the same array objects the
 * builder holds. Unset or wrongly typed options fall back to false or an empty array.
 */
namespace EvdeFen.Sql {
    public sealed class DbOption
    {
        public bool SourceResolvesAliases;

        public bool SupportsAccessMultipleIdSelect;

        public string[] PreferredDateFormats;
        public string[] ServerSideFunctions;

        public bool HasDynamicProperty;
        public bool SourceResolvesConstantColumns;
        public bool AllowMultipleConnections;
        public string[] SqlCap;
        public bool SupportTransaction;

        public DbOption(DbOptionBuilder builder)
        {
            SourceResolvesAliases = builder.GetConfigAsBoolean(DbOptions.SourceResolvesAliases, false);
            SupportsAccessMultipleIdSelect = builder.GetConfigAsBoolean(DbOptions.SupportsAccessMultipleIdSelect, false);
            PreferredDateFormats = builder.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new string[0]);
            // The one-argument overload supplies a new empty array as fallback, so this is never
            // null either.
            ServerSideFunctions = builder.GetConfigAsStringArray(DbOptions.ServerSideFunctions);
            HasDynamicProperty = builder.GetConfigAsBoolean(DbOptions.HasDynamicProperty, false);
            SourceResolvesConstantColumns = builder.GetConfigAsBoolean(DbOptions.SourceResolvesConstantColumns, false);
            SupportTransaction = builder.GetConfigAsBoolean(DbOptions.SupportTransaction, false);
            // These two are not read from the builder: they are set to true and null whatever the
            // builder holds.
            AllowMultipleConnections = true;
            SqlCap = null;
        }


        public bool GetSourceResolvesAliases() {
            return SourceResolvesAliases;
        }

        public bool GetSupportsAccessMultipleIdSelect()
        {
            return SupportsAccessMultipleIdSelect;
        }

        public string[] GetPreferredDateFormats()
        {
            return PreferredDateFormats;
        }

        public string[] GetServerSideFunctions()
        {
            return ServerSideFunctions;
        }

        public bool GetHasDynamicProperty() {
            return HasDynamicProperty;
        }

        public bool GetSourceResolvesConstantColumns() {
            return SourceResolvesConstantColumns;
        }
    }
}
