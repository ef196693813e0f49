/*
 * Read-only item that answers attribute reads from a configuration lookup on a document model; it
 * lists no names and ignores writes.
 */
using System;

namespace SqlFunctions
{
	internal sealed class CookiesItem : SpecialItem
	{
		public string NameFilter = "*";

		private IDocumentModel document = null;

		private RequestContext context = null;

		public CookiesItem(RequestContext d)
		{
			this.ItemKind = "_cookies";
			this.document = NullProviderFactory.Create();
			this.context = d;
		}

		public override MirorelItem CreateView(string d, bool l)
		{
			CookiesItem dat = new CookiesItem(this.context);
			dat.NameFilter = d;
			return dat;
		}

		/// <summary>
		/// A prefix before the first colon is lowercased, and only names with an empty prefix are
		/// looked up, so "sid" and ":sid" both query "sid" while "web:sid" yields "". A missing
		/// entry also yields "" rather than null, so SpecialItem.CountValues reports 1 for every
		/// name.
		/// </summary>
		public override string ResolveAttr(string d, bool l = true)
		{
			string text = "";
			string text2 = d;
			string result = "";
			int num = d.IndexOf(':');
			bool flag = num != -1;
			if (flag)
			{
				text = StringSlicer.g(d, 0, num).ToLower();
				text2 = StringSlicer.c(d, num + 1);
			}
			flag = text.Length == 0;
			if (flag)
			{
				flag = (this.document.GetConfig().T(text2) != null);
				if (flag)
				{
					result = this.document.GetConfig().T(text2);
				}
			}
			return result;
		}

		public override ObjectList ResolveAllValues(string d, bool l = true)
		{
			ObjectList mwa = new ObjectList();
			return mwa;
		}

		public override void SetAttr(string d, string l)
		{
		}
	}
}
