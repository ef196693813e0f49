/*
 * Maps header reads, listings and writes onto a document model's config and buffer, and also
 * records content-type writes on the request context.
 */
using System;

namespace SqlFunctions
{
	internal sealed class HttpHeadersItem : SpecialItem
	{
		private RequestContext context = null;

		private IDocumentModel document = null;

		public string NameFilter = "*";

		public HttpHeadersItem(RequestContext d)
		{
			this.context = d;
			this.ItemKind = "_httpheaders";
			this.document = NullProviderFactory.Create();
		}

		public override MirorelItem CreateView(string d, bool l)
		{
			HttpHeadersItem dat = new HttpHeadersItem(context);
			dat.NameFilter = d;
			return dat;
		}

		public override string ResolveAttr(string d, bool l = true)
		{
			if (document != null)
			{
				return document.GetConfig().a(d);
			}
			return null;
		}

		/// <summary>
		/// Header names from G() are kept only if they match both the requested pattern, where null
		/// means "*", and the NameFilter that CreateView set.
		/// </summary>
		public override ObjectList ResolveAllValues(string d, bool l = true)
		{
			if (d == null)
			{
				d = "*";
			}
			ObjectList result = new ObjectList();
			if (document != null)
			{
				string[] array = document.GetConfig().G();
				int num = array.Length - 1;
				for (int i = 0; i <= num; i++)
				{
					string text = array[i];
					if (WildcardMatcher.IsMatch(text, d) && WildcardMatcher.IsMatch(text, NameFilter))
					{
						result.Add(text);
					}
				}
			}
			return result;
		}

		public override void SetAttr(string d, string l)
		{
			// Because d is lowercased first, "Content-Type" and "CONTENT-TYPE" both update
			// context.bol.n before the write reaches the buffer.
			if (d.ToLower().Equals("content-type"))
			{
				context.bol.n = l;
			}
			if (document != null)
			{
				document.GetBuffer().q(d, l);
			}
		}
	}
}
