/*
 * Collects database option values keyed by DbOptions and hands them to DbOption. Config records a
 * value only the first time a key is set, and it returns the builder so calls can be chained.
 * Build creates a DbOption, whose constructor reads the values through the typed getters. Each
 * getter falls back to a default when the key is missing or holds a value of another type.
 */
using System;
using EvdeFen.SqlFunctions;

namespace EvdeFen.Sql {
    /// <summary>
    /// DbOptionBuilder provide options used to build DbOption instances.
    /// </summary>
    public class DbOptionBuilder
    {
        /// <summary>
        /// The first value wins: Config(X, true).Config(X, false) leaves X true. Call Clear to
        /// start over.
        /// </summary>
        public DbOptionBuilder Config(DbOptions option, Object val)
        {
            SetOption(option, val);
            return this;
        }
        
        public String GetConfigAsString(DbOptions configName)
        {
            return GetConfigAsString(configName, "");
        }
    	
    	public String GetConfigAsString(DbOptions configName, String nullValue)
    	{
       		Object option = GetOption(configName);
       		// A string is returned as is, and a string array such as {"a","b"} is joined with
       		// commas through Utilities.JoinValuesEscaped. Anything else, including a missing key,
       		// gives nullValue.
       		return (option is String) ? ((String)option) : ((option is String[]) ? Utilities.JoinValuesEscaped(",", (String[])option, true) : nullValue);
        }
         
        public String[] GetConfigAsStringArray(DbOptions configName)
        {
            return GetConfigAsStringArray(configName, new String[0]);
        }
    	
    	public String[] GetConfigAsStringArray(DbOptions configName, String[] nullValue)
    	{
       		Object option = GetOption(configName);
       		return (option is String[]) ? ((String[])option) : nullValue;
        }
        
        public bool GetConfigAsBoolean(DbOptions configName)
        {
            return GetConfigAsBoolean(configName, false);
        }
    	
    	/// <summary>
    	/// Only a stored bool counts; the string "true" still gives nullValue.
    	/// </summary>
    	public bool GetConfigAsBoolean(DbOptions configName, bool nullValue)
    	{
       		Object option = GetOption(configName);
       		return (option is bool) ? ((bool)option) : nullValue;
        }
        
        public int GetConfigAsInteger(DbOptions configName)
        { 
            // -1 is returned for a missing option or one not stored as an int.
            return GetConfigAsInteger(configName, -1);
        }
        
        public int GetConfigAsInteger(DbOptions configName, int nullValue)
    	{
       		Object option = GetOption(configName);
       		return (option is int) ? ((int)option) : nullValue;
        }
        
        public Object GetConfigAsObject(DbOptions configName)
        {
        	Object option = GetOption(configName);
        	return option;
        }
        
        public Object GetConfigAsObject(DbOptions configName, Object nullValue)
        {
        	Object option = GetOption(configName);
        	// A key stored with a null value also gives nullValue.
        	return (option == null) ? nullValue : option;
        }
        
        public DbOption Build()
        {
            // Each call makes a new DbOption from the current values.
            return new DbOption(this);
        }
        
        public void Clear()
        {
             _options.Clear();
        }
        
        public void Copy(DbOptionBuilder obj)
        {
            // Writes with SetItem directly rather than through SetOption, so values from obj
            // overwrite keys already set here, unlike Config.
            IObjectHolder it = Utilities.GetCursorFromCache<DbOptions, Object>(obj._options);
            while (it.IsDirty())
            {
                DbOptions option = (DbOptions)it.GetObject();
                _options.SetItem(option, obj._options.GetItem(option));
            }
        }
        
        private void SetOption(DbOptions configName, Object configValue)
    	{
    		// An existing value for the key is kept.
    		if ( !_options.ContainsKey(configName) )
	       		_options.SetItem(configName, configValue);
    	}

   		private Object GetOption(DbOptions configName)
   		{
   			return _options.ContainsKey(configName) ? _options.GetItem(configName) : null;
   		} 
   		
   		private TypedHashtable<DbOptions, Object> _options = new TypedHashtable<DbOptions, object>();
    }
}
