/*
 * Singleton that swaps message names for translations under the Japanese language code and builds
 * localized LogExceptions.
 */
namespace SqlFunctions {
	using System;
	internal class NameResolver : LocalizedResourcesBase
	{
		private TypedHashtable<string,string> translations=null;
		public static NameResolver Instance;
		protected internal NameResolver() : base()
		{
			this.translations=new TypedHashtable<string,string>();
		}
		/// <summary>
		/// Returns name unchanged for any other language, or when StringUtil.Xh holds for the
		/// lookup result.
		/// </summary>
		public string ResolveName(string language,string name)
		{
			string value=name;
			if (language.Equals(LocalizedMessages.JapaneseLanguage))
			{
				string msg=this.translations.GetItem(name);
				if (!StringUtil.Xh(msg))
				{
					value=msg;
				}
			}
			return value;
		}
		public static LogException CreateError(string source,string key,params object[] args)
		{
			return LocalizedMessages.CreateException(NameResolver.Instance,source,key,args);
		}
		static NameResolver()
		{
			NameResolver.Instance=new NameResolver();
		}
	}
}
