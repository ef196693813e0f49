/*
 * Holds descriptive data for one item of content: a byte array, an offset, many text fields, a
 * boolean flag and a HeaderList of settings. Setters store values as given, with no validation, so
 * a null string passed in is kept as null.
 */
namespace SqlFunctions
{
	internal sealed class ContentDescriptor
	{
		/// <summary>
		/// Starts as the shared CryptoSettingsBase.EmptyArray rather than a freshly allocated
		/// array.
		/// </summary>
		private byte[] content = CryptoSettingsBase.EmptyArray;
		private int offset = 0;
		private string title = "";
		private string kind = "";
		private string label = "";
		private string locale = "";
		private string tag = "";
		private string scope = "";
		private string owner = "";
		private string origin = "";
		private string region = "";
		private string path = "";
		private string marker = "";
		private string hint = "";
		private string alias = "";
		private bool flag = false;
		private string description = "";
		private string caption = "";
		/// <summary>
		/// Each descriptor starts with its own HeaderList; SetSettings replaces it by reference.
		/// </summary>
		private HeaderList settings = new HeaderList();
		internal ContentDescriptor()
		{
		}
		public string GetDescription()
		{
			string result = this.description;
			return result;
		}
		public void SetDescription(string c)
		{
			this.description = c;
		}
		public string GetCaption()
		{
			string result = this.caption;
			return result;
		}
		public void SetCaption(string c)
		{
			this.caption = c;
		}
		/// <summary>
		/// Returns the stored array itself, not a copy, so a caller that modifies it changes this
		/// descriptor's content.
		/// </summary>
		public byte[] GetContent()
		{
			byte[] result = this.content;
			return result;
		}
		/// <summary>
		/// Stores the result of StringHelper.CloneBytes rather than the caller's array.
		/// </summary>
		public void SetContent(byte[] c)
		{
			this.content = StringHelper.CloneBytes(c);
		}
		public string GetTitle()
		{
			string result = this.title;
			return result;
		}
		public void SetTitle(string c)
		{
			this.title = c;
		}
		public string GetKind()
		{
			string result = this.kind;
			return result;
		}
		public void SetKind(string c)
		{
			this.kind = c;
		}
		/// <summary>
		/// Returns the list itself, so changes made through it affect this descriptor.
		/// </summary>
		public HeaderList GetSettings()
		{
			HeaderList result = this.settings;
			return result;
		}
		public void SetSettings(HeaderList c)
		{
			this.settings = c;
		}
		public string GetLabel()
		{
			string result = this.label;
			return result;
		}
		public void SetLabel(string c)
		{
			this.label = c;
		}
		public string GetLocale()
		{
			string result = this.locale;
			return result;
		}
		public void SetLocale(string c)
		{
			this.locale = c;
		}
		public string GetTag()
		{
			string result = this.tag;
			return result;
		}
		public void SetTag(string c)
		{
			this.tag = c;
		}
		/// <summary>
		/// The offset, like the hint, has a setter only; this class exposes no getter for either.
		/// </summary>
		public void SetOffset(int c)
		{
			this.offset = c;
		}
		public string GetScope()
		{
			string result = this.scope;
			return result;
		}
		public void SetScope(string c)
		{
			this.scope = c;
		}
		public string GetOwner()
		{
			string result = this.owner;
			return result;
		}
		public void SetOwner(string c)
		{
			this.owner = c;
		}
		public string GetOrigin()
		{
			string result = this.origin;
			return result;
		}
		public void SetOrigin(string c)
		{
			this.origin = c;
		}
		public string GetRegion()
		{
			string result = this.region;
			return result;
		}
		public void SetRegion(string c)
		{
			this.region = c;
		}
		public string GetPath()
		{
			string result = this.path;
			return result;
		}
		public void SetPath(string c)
		{
			this.path = c;
		}
		public string GetMarker()
		{
			string result = this.marker;
			return result;
		}
		public void SetMarker(string c)
		{
			this.marker = c;
		}
		public string GetAlias()
		{
			string result = this.alias;
			return result;
		}
		public void SetAlias(string c)
		{
			this.alias = c;
		}
		public void SetHint(string c)
		{
			this.hint = c;
		}
		public bool GetFlag()
		{
			bool result = this.flag;
			return result;
		}
		public void SetFlag(bool c)
		{
			this.flag = c;
		}
	}
}
