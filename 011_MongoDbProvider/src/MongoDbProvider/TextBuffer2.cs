/*
 * Holds a single string that is never null, because SetText stores "" for null; SetText and Clear
 * always return 0.
 */
namespace MongoDbProvider
{
	internal sealed class TextBuffer2
	{
		private string text = "";
		public int GetLength()
		{
			int result = this.text.Length;
			return result;
		}
		public int Clear()
		{
			this.text = "";
			int result = 0;
			return result;
		}
		public string GetText()
		{
			string result = this.text;
			return result;
		}
		public int SetText(string value)
		{
			this.text = ((value == null) ? "" : value);
			int result = 0;
			return result;
		}
	}
}
