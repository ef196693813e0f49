/*
 * Plain holder of per-column display and formatting settings; both flags start enabled and every
 * other field starts unset.
 */
namespace SqlFunctions
{
	internal class SchemaOptions
	{
		public  string DisplayName;
		public  int MaxLength;
		public  int Scale;
        public  string Description;
        public  string DefaultValue;
        public  string Category;
        public  string Prefix;
        public  string Suffix;
        public  bool IsEnabled = true;
        public  bool IsVisible = true;
    }	
}
