/*
 * Holds a group of string, byte-array, integer and flag settings, most of them read and written
 * through a method pair named after the field. Every string starts as "", the flag as false, the
 * salt as SynchronizedComponent.EmptyBytes and the attribute list as a new AttributeList. Setters
 * do no validation and store their arguments as given; only SetSalt transforms its argument.
 */
namespace SqlFunctions {
    internal sealed class EncryptionOptions
	{
		/// <summary>
		/// Replaced by SetSalt with whatever StringUtil.V returns for the argument.
		/// </summary>
		private byte[] salt = SynchronizedComponent.EmptyBytes;
		private int iterationCount = 0;
		private string algorithm = "";
		private string oid = "";
		private string subject = "";
		private string issuer = "";
		private string name = "";
		private string description = "";
		private string friendlyName = "";
		private string prefix = "";
		private string suffix = "";
		private string content = "";
		private string hash = "";
		private string serial = "";
		private string container = "";
		/// <summary>
		/// False until SetEncrypted(true) is called; IsEncrypted reads it.
		/// </summary>
		private bool isEncrypted = false;
		private string password = "";
		private string label = "";
		/// <summary>
		/// Attributes returns this field directly, and SetAttributes swaps in the caller's object
		/// with no null check.
		/// </summary>
		private AttributeList attributes = new AttributeList();
		internal EncryptionOptions()
		{
		}
		public string Password()
		{
			string result = this.password;
			return result;
		}
		public void SetPassword(string b)
		{
			// Null is stored as null, so Password can return null after this call even though it
			// starts as "".
			this.password = b;
		}
		public string Label()
		{
			string result = this.label;
			return result;
		}
		public void SetLabel(string b)
		{
			// Like the other string setters, SetLabel does not turn null into "".
			this.label = b;
		}
		public byte[] Salt()
		{
			byte[] result = this.salt;
			return result;
		}
		public void SetSalt(byte[] b)
		{
			this.salt = StringUtil.V(b);
		}
		public string Algorithm()
		{
			string result = this.algorithm;
			return result;
		}
		public void SetAlgorithm(string b)
		{
			this.algorithm = b;
		}
		public string Oid()
		{
			string result = this.oid;
			return result;
		}
		public void SetOid(string b)
		{
			this.oid = b;
		}
		public AttributeList Attributes()
		{
			AttributeList result = this.attributes;
			return result;
		}
		public void SetAttributes(AttributeList b)
		{
			this.attributes = b;
		}
		public string Subject()
		{
			string result = this.subject;
			return result;
		}
		public void SetSubject(string b)
		{
			this.subject = b;
		}
		public string Issuer()
		{
			string result = this.issuer;
			return result;
		}
		public void SetIssuer(string b)
		{
			this.issuer = b;
		}
		public string Name()
		{
			string result = this.name;
			return result;
		}
		public void SetName(string b)
		{
			this.name = b;
		}
		public void SetIterationCount(int b)
		{
			// Accepts any int, zero and negative values included, with no range check.
			this.iterationCount = b;
		}
		public string Description()
		{
			string result = this.description;
			return result;
		}
		public void SetDescription(string b)
		{
			this.description = b;
		}
		public string FriendlyName()
		{
			string result = this.friendlyName;
			return result;
		}
		public void SetFriendlyName(string b)
		{
			this.friendlyName = b;
		}
		public string Prefix()
		{
			string result = this.prefix;
			return result;
		}
		public void SetPrefix(string b)
		{
			this.prefix = b;
		}
		public string Suffix()
		{
			string result = this.suffix;
			return result;
		}
		public void SetSuffix(string b)
		{
			this.suffix = b;
		}
		public string Content()
		{
			string result = this.content;
			return result;
		}
		public void SetContent(string b)
		{
			this.content = b;
		}
		public string Hash()
		{
			string result = this.hash;
			return result;
		}
		public void SetHash(string b)
		{
			this.hash = b;
		}
		public string Container()
		{
			string result = this.container;
			return result;
		}
		public void SetContainer(string b)
		{
			this.container = b;
		}
		public void SetSerial(string b)
		{
			this.serial = b;
		}
		public bool IsEncrypted()
		{
			bool result = this.isEncrypted;
			return result;
		}
		public void SetEncrypted(bool b)
		{
			this.isEncrypted = b;
		}
	}
}
