/*
 * Snapshot of database capability settings, read once from a DbOptionBuilder in the constructor.
 * Each field takes the builder's value when it is stored with the expected type and a default
 * otherwise. The fields are public and writable, so they can change after construction; the
 * getters just return them.
 */
using System;

namespace EvdeFen.Sql {
    /// <summary>
    /// DbOption provides database related options.
    /// </summary>
    public sealed class DbOption
    {
        public DbOption(DbOptionBuilder builder)
        {
            SourceResolvesAliases = builder.GetConfigAsBoolean(DbOptions.SourceResolvesAliases, false);
            SupportsAccessMultipleIdSelect = builder.GetConfigAsBoolean(DbOptions.SupportsAccessMultipleIdSelect, false);
            // Becomes an empty array when unset or not stored as a string array.
            // ServerSideFunctions gets the same empty default through the one-argument overload.
            PreferredDateFormats = builder.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new String[0]);
            ServerSideFunctions = builder.GetConfigAsStringArray(DbOptions.ServerSideFunctions);
            HasDynamicProperty = builder.GetConfigAsBoolean(DbOptions.HasDynamicProperty, false);
            // Becomes the stored string, a stored string array joined with commas, or otherwise
            // the empty string.
            ResultsIncludeSchema = builder.GetConfigAsString(DbOptions.ResultsIncludeSchema);
            
            SourceResolvesConstantColumns = builder.GetConfigAsBoolean(DbOptions.SourceResolvesConstantColumns, false);
            SupportTransaction = builder.GetConfigAsBoolean(DbOptions.SupportTransaction, false);
            // These two are not read from the builder: each new instance allows multiple
            // connections and has SqlCap null.
            AllowMultipleConnections = true;
            SqlCap = null;
        }
        
       	public bool SourceResolvesAliases;
       	public bool SupportsAccessMultipleIdSelect;
       	public String[] PreferredDateFormats;
        public String[] ServerSideFunctions;
        public bool HasDynamicProperty;
        public String ResultsIncludeSchema;
        public bool SourceResolvesConstantColumns;
        public bool AllowMultipleConnections;
        public String[] SqlCap;
        public bool SupportTransaction;
        
		public bool GetSourceResolvesAliases()
			{ return SourceResolvesAliases; }
			
		public bool GetSupportsAccessMultipleIdSelect()
			{ return SupportsAccessMultipleIdSelect; }
			
		public String[] GetPreferredDateFormats()
			{ return PreferredDateFormats; }
			
		public String[] GetServerSideFunctions()
			{ return ServerSideFunctions; }
			
		public bool GetHasDynamicProperty()
			{ return HasDynamicProperty; }
			
		public String GetResultsIncludeSchema()
			{ return ResultsIncludeSchema; }
			
		public bool GetSourceResolvesConstantColumns()
			{ return SourceResolvesConstantColumns; }
    }
}
