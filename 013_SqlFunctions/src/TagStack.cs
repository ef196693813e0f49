/*
 * Keeps a stack of TagEntry builders, one per pushed name, with top indexing the newest. Each
 * method ending in All repeats one event on every entry, from bottom to top. An entry pushed later
 * therefore records only the structure that arrives after its push. Pop finishes the newest entry
 * before dropping it.
 */
namespace SqlFunctions
{
	internal class TagStack
	{
		private TypedList<TagEntry> entries;

		private int top = -1;

		/// <summary>
		/// Handed to every new entry. Nothing shown here changes either flag from true.
		/// </summary>
		private bool compact = true;

		private bool suppressEmpty = true;

		public TagStack()
		{
			this.entries = new TypedList<TagEntry>();
			this.top = -1;
		}

		public bool IsEmpty()
		{
			bool result = this.top < 0;
			return result;
		}

		public int Count()
		{
			int result = this.top + 1;
			return result;
		}

		public void Push(string name)
		{
			this.entries.Add(new TagEntry(name, this.compact, this.suppressEmpty));
			this.top++;
		}

		public void Pop()
		{
			// Finish clears the children of the entry's current node before removal, so TopText
			// has to be read before Pop.
			this.entries.GetElement(this.top).Finish();
			this.entries.PopAt(this.top);
			this.top--;
		}

		public bool TopIsEmpty()
		{
			bool result = this.entries.GetElement(this.top).IsEmpty();
			return result;
		}

		public string TopName()
		{
			string result = this.entries.GetElement(this.top).Text();
			return result;
		}

		public string TopText()
		{
			string result = this.entries.GetElement(this.top).ToString();
			return result;
		}

		public void AppendToAll(string text)
		{
			int num = 0;
			while (num <= this.top)
			{
				this.entries.GetElement(num).AddText(text);
				num++;
			}
		}

		public void UnwindAll()
		{
			int num = 0;
			while (num <= this.top)
			{
				this.entries.GetElement(num).MoveUp();
				num++;
			}
		}

		public void AddChildToAll(string name)
		{
			int num = 0;
			while (num <= this.top)
			{
				this.entries.GetElement(num).AddElement(name);
				num++;
			}
		}

		public void MoveUpAll()
		{
			int num = 0;
			while (num <= this.top)
			{
				this.entries.GetElement(num).StepUp();
				num++;
			}
		}

		public void AddAttributeToAll(string name, string value)
		{
			int num = 0;
			while (num <= this.top)
			{
				this.entries.GetElement(num).AddAttribute(name, value);
				num++;
			}
		}
	}
}
