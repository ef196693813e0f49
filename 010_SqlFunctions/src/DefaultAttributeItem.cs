/*
 * Adapts AttributeItem into single-valued views over request data. DefaultAttributeItem makes most
 * reads and writes throw LogException tagged with ItemName, and it routes FindValues, CountValues,
 * PutAttr, PutAttrValues, TrySetAttr and ReadAttrValueAt through ReadAttr and SetAttr. Each sealed
 * subclass therefore mainly overrides ReadAttr, SetAttr, MatchValues and CloneSelected. The
 * subclasses read headers, cookies, request fields and host details from an IPathInfo obtained
 * from NullConnectors.Empty() or from the RequestContext they are given.
 */
using System;
using System.Windows.Forms;
using System.IO;
namespace SqlFunctions
{
	/// <summary>
	/// Uses the parameterless base constructor, so an inherited vector backend exists, but none of
	/// the overrides here read it.
	/// </summary>
	internal class DefaultAttributeItem : AttributeItem
	{
		public override void CopyFrom(AttributeItem source, bool withChildren)
		{
			throw new LogException("mirorel:item", "CopyFrom operation is not supported by " + ItemName);
		}
		/// <summary>
		/// Only index 1 is accepted, because each attribute has a single value here; it maps to
		/// ReadAttr, and any other index throws.
		/// </summary>
		public override string ReadAttrValueAt(string name, bool includeChildren, int index)
		{
			if (index == 1)
			{
				return this.ReadAttr(name, includeChildren);
			}
			throw new LogException(@"mirorel:item", "Invalid index, there is only a single value for the attribute " + name + @" in item " + ItemName);
		}
		/// <summary>
		/// Returns 1 whenever ReadAttr gives non-null. Exceptions from ReadAttr propagate here,
		/// unlike in FindValues.
		/// </summary>
		public override int CountValues(string name, bool includeChildren)
		{
			if (this.ReadAttr(name, includeChildren) == null)
			{
				return 0;
			}
			return 1;
		}
		public override string ReadAttr(string name, bool includeChildren)
		{
			throw new LogException(@"mirorel:item", "getAttr operation is not supported by " + ItemName);
		}
		/// <summary>
		/// Wraps ReadAttr's single value in a one-entry list. Any exception, including this class's
		/// own "not supported" error, is swallowed and yields null, so lookups on an item that
		/// cannot read simply find nothing.
		/// </summary>
		public override ValueList FindValues(string name, bool includeChildren)
		{
			string value = null;
			try
			{
				value = this.ReadAttr(name, includeChildren);
			}
			catch (System.Exception)
			{
			}
			if (value == null)
			{
				return null;
			}
			ValueList result = new ValueList();
			result.Add((object)value);
			return result;
		}
		/// <summary>
		/// Only the first value is written; further values are dropped, and any failure from
		/// SetAttr is swallowed.
		/// </summary>
		public override void PutAttrValues(string name, ValueList values)
		{
			if (values != null && values.T() > 0)
			{
				try
				{
					SetAttr(name, (string)values.J(0));
				}
				catch (System.Exception)
				{
				}
			}
		}
		public override void PutAttr(string name, string value)
		{
			try
			{
				SetAttr(name, value);
			}
			catch (System.Exception)
			{
			}
		}
		public override ValueList MatchValues(string pattern, bool includeChildren)
		{
			return new ValueList();
		}
		public override void SetProperty(string name, string value)
		{
		}
		public override void RemoveProperty(string name, string value)
		{
		}
		/// <summary>
		/// Catches every exception type, not only LogException as the base version does.
		/// </summary>
		public override bool TrySetAttr(string name, string value)
		{
			try
			{
				SetAttr(name, value);
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
		public override void SetAttr(string name, string value)
		{
			throw new LogException("mirorel:item", "setAttr operation is not supported by " + ItemName);
		}
		public override void AppendAttr(string name, string value)
		{
			throw new LogException("mirorel:item", "AppendAttr operation is not supported by " + ItemName);
		}
		public override string GetProperty(string name)
		{
			return null;
		}
		public override void ClearAttr(string pattern)
		{
			throw new LogException("mirorel:item", "ClearAttr operation is not supported by " + ItemName);
		}
		public override ColumnCollection GetProperties()
		{
			return new ColumnCollection();
		}
		/// <summary>
		/// Each subclass constructor sets this field. The initializer runs before the constructor
		/// body, so the subclass value replaces this default before any message uses it.
		/// </summary>
		public string ItemName = @"_dyntemp";
	}
	internal sealed class HttpHeadersItem : DefaultAttributeItem
	{
		private RequestContext context = null;
		private IPathInfo pathInfo = null;
		/// <summary>
		/// A second filter applied by MatchValues; CloneSelected sets it to the requested pattern.
		/// </summary>
		public string NamePattern = "*";
		public HttpHeadersItem(RequestContext context)
		{
			this.context = context;
			ItemName = @"_httpheaders";
			pathInfo = NullConnectors.Empty();
		}
		public override AttributeItem CloneSelected(string pattern, bool includeChildren)
		{
			HttpHeadersItem copy = new HttpHeadersItem(context);
			copy.NamePattern = pattern;
			return copy;
		}
		/// <summary>
		/// The name is passed to the path parts unparsed, and includeChildren is ignored.
		/// </summary>
		public override string ReadAttr(string name, bool includeChildren)
		{
			if (pathInfo == null)
			{
				return null;
			}
			return pathInfo.e().n(name);
		}
		/// <summary>
		/// A header name is listed only when it passes both the call's pattern (null meaning "*")
		/// and NamePattern, so a clone made by CloneSelected keeps its filter on later calls.
		/// </summary>
		public override ValueList MatchValues(string pattern, bool includeChildren)
		{
			if (pattern == null)
			{
				pattern = "*";
			}
			ValueList result = new ValueList();
			if (pathInfo != null)
			{
				string[] headerNames = pathInfo.e().P();
				foreach (string headerName in headerNames)
				{
					if (WildcardMatcher.MatchPattern(headerName, pattern) && WildcardMatcher.MatchPattern(headerName, this.NamePattern))
					{
						result.Add((object)headerName);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// name must be non-null because it is lowered before the comparison. A Content-Type header
		/// in any letter case is also written to context.bwj.bqv, and every header, including that
		/// one, is then forwarded to pathInfo.x().
		/// </summary>
		public override void SetAttr(string name, string value)
		{
			if (name.ToLower().Equals(@"content-type"))
			{
				context.bwj.bqv = value;
			}
			if (pathInfo != null)
			{
				pathInfo.x().I(name, value);
			}
		}
	}
	internal sealed class AboutItem : DefaultAttributeItem
	{
		private RequestContext context = null;
		public string NameFilter = "*";
		/// <summary>
		/// These names are reported by MatchValues regardless of pattern. ReadAttr answers five of
		/// the seven, and ec2nodeid and ec2instanceid read as null.
		/// </summary>
		internal ValueList AllowedAttributes = new ValueList();
		public AboutItem(RequestContext context)
		{
			ItemName = @"_about";
			this.context = context;
			this.AllowedAttributes.Add((object)"nodeid");
			this.AllowedAttributes.Add((object)"ec2nodeid");
			this.AllowedAttributes.Add((object)"ec2instanceid");
			this.AllowedAttributes.Add((object)"sno");
			this.AllowedAttributes.Add((object)"approot");
			this.AllowedAttributes.Add((object)"appbin");
			this.AllowedAttributes.Add((object)"env");
		}
		public override AttributeItem CloneSelected(string pattern, bool includeChildren)
		{
			AboutItem copy = new AboutItem(this.context);
			copy.NameFilter = pattern;
			return copy;
		}
		/// <summary>
		/// Each known name maps to one source, and a null source becomes "", so a known attribute
		/// never reads as null; an unknown name gives null.
		/// </summary>
		public override string ReadAttr(string name, bool includeChildren)
		{
			if (StringUtil2.J(name, @"nodeid"))
			{
				return LicenseKeyCodec.r() ?? "";
			}
			if (StringUtil2.J(name, @"sno"))
			{
				return this.context.bwj.H ?? "";
			}
			if (StringUtil2.J(name, @"approot"))
			{
				return this.context.bwj.bqx ?? "";
			}
			if (StringUtil2.J(name, @"appbin"))
			{
				return this.context.bwj.bqy ?? "";
			}
			if (StringUtil2.J(name, @"env"))
			{
				return AppSettings.cit ?? "";
			}
			return null;
		}
		/// <summary>
		/// Returns the item's own list rather than a copy and ignores pattern, so a caller that
		/// edits the result changes what this item reports.
		/// </summary>
		public override ValueList MatchValues(string pattern, bool includeChildren)
		{
			return this.AllowedAttributes;
		}
		/// <summary>
		/// Writes are silently ignored.
		/// </summary>
		public override void SetAttr(string name, string value)
		{
		}
	}
	internal sealed class CookiesItem : DefaultAttributeItem
	{
		public string NameFilter = "*";
		private IPathInfo pathInfo = null;
		private RequestContext context = null;
		public CookiesItem(RequestContext context)
		{
			ItemName = @"_cookies";
			this.pathInfo = NullConnectors.Empty();
			this.context = context;
		}
		public override AttributeItem CloneSelected(string pattern, bool includeChildren)
		{
			CookiesItem copy = new CookiesItem(context);
			copy.NameFilter = pattern;
			return copy;
		}
		/// <summary>
		/// name must be non-null; it is split at the first ':'. Only a name without a prefix is
		/// looked up. A prefixed name, or a cookie that is not found, reads as "" rather than null,
		/// so the inherited CountValues reports 1 for every name. E.g. "session" looks up session,
		/// while "x:session" returns "" without any lookup.
		/// </summary>
		public override string ReadAttr(string name, bool includeChildren)
		{
			string prefix = "";
			string key = name;
			string result = "";
			int separator = name.IndexOf(':');
			if (separator != -1)
			{
				prefix = StringUtil2.U(name, 0, separator).ToLower();
				key = StringUtil2.d(name, separator + 1);
			}
			if (prefix.Length == 0)
			{
				string cookie = this.pathInfo.e().H(key);
				if (cookie != null)
				{
					result = cookie;
				}
			}
			return result;
		}
		/// <summary>
		/// No cookie names are enumerated, so pattern queries find nothing even though ReadAttr
		/// answers individual names.
		/// </summary>
		public override ValueList MatchValues(string pattern, bool includeChildren)
		{
			return new ValueList();
		}
		public override void SetAttr(string name, string value)
		{
		}
	}
	internal sealed class RequestItem : DefaultAttributeItem
	{
		private IPathInfo pathInfo = null;
		public RequestItem()
		{
			pathInfo = NullConnectors.Empty();
			ItemName = @"_request";
		}
		public override AttributeItem CloneSelected(string pattern, bool includeChildren)
		{
			return new RequestItem();
		}
		/// <summary>
		/// Splits the name at the first ':' into a prefix, passed through TextUtil2.G, and a key,
		/// then dispatches on the prefix. An unrecognised prefix, or an unhandled key under auth or
		/// other, yields null.
		/// </summary>
		public override string ReadAttr(string name, bool includeChildren)
		{
			string prefix = "";
			string key = name;
			string result = null;
			int separator = name.IndexOf(':');
			if (separator != -1)
			{
				prefix = TextUtil2.G(StringUtil2.U(name, 0, separator));
				key = StringUtil2.d(name, separator + 1);
			}
			if (pathInfo == null)
			{
				return result;
			}
			IPathParts parts = pathInfo.e();
			if (prefix.Equals(@""))
			{
				// The body check compares the whole name and sits in the empty-prefix branch; a
				// read failure becomes a LogException tagged _request.body.
				if (TextUtil2.a(name, @"body"))
				{
					try
					{
						return parts.y();
					}
					catch (System.IO.IOException ex)
					{
						throw new LogException(@"_request.body", "Could not read request body." + ExceptionFormatter.T(ex));
					}
				}
				result = parts.f(key);
			}
			else if (prefix.Equals(@"qstring") || prefix.Equals(@"querystring"))
			{
				result = parts.q(key);
			}
			else if (prefix.Equals(@"form"))
			{
				AttributeInfo info = TextUtil2.GX(key);
				if (info == null)
				{
					return null;
				}
				ValueList values = this.GetFormValues(info.v);
				if (values == null || values.T() <= 0)
				{
					return null;
				}
				// Without bqq the first form value is used; with it, S is taken as a 1-based
				// position. For values red and blue, S = 2 passes blue through StringUtil.XR and S
				// = 3 returns null.
				int index = 0;
				if (info.bqq)
				{
					index = info.S - 1;
				}
				if (index < 0 || index >= values.T())
				{
					return null;
				}
				return StringUtil.XR(values.S(index));
			}
			else if (prefix.Equals(@"server"))
			{
				result = parts.Y(key);
			}
			else if (prefix.Equals(@"auth"))
			{
				if (TextUtil2.a(key, @"isauthenticated"))
				{
					result = string.Concat((object)parts.l());
				}
			}
			else if (prefix.Equals(@"other"))
			{
				if (TextUtil2.a(key, @"applicationpath"))
				{
					result = parts.G() ?? "";
				}
			}
			return result;
		}
		/// <summary>
		/// Names that start with form: after StringUtil.Xu are answered with the field's full value
		/// list, taking the text after the five-character prefix. Anything else falls back to the
		/// single-value wrapping in DefaultAttributeItem.
		/// </summary>
		public override ValueList FindValues(string name, bool includeChildren)
		{
			if (pathInfo == null || pathInfo.e() == null || name == null || !StringUtil.Xu(name).StartsWith("form:"))
			{
				return base.FindValues(name, includeChildren);
			}
			return this.GetFormValues(StringUtil2.d(name, 5));
		}
		/// <summary>
		/// Lists readable names in a fixed order: query keys as qstring:, form keys as form:,
		/// server keys as server:, then body. Each name is kept only if it matches pattern (null
		/// meaning "*"), and nothing is listed when pathInfo is null.
		/// </summary>
		public override ValueList MatchValues(string pattern, bool includeChildren)
		{
			if (pattern == null)
			{
				pattern = "*";
			}
			ValueList result = new ValueList();
			string[] extraNames = new string[1];
			extraNames[0] = @"body";
			if (pathInfo != null)
			{
				string[] queryKeys = pathInfo.e().T();
				foreach (string queryKey in queryKeys)
				{
					string entry = "qstring:" + queryKey;
					if (WildcardMatcher.MatchPattern(entry, pattern))
					{
						result.Add((object)entry);
					}
				}
				string[] formKeys = pathInfo.e().N();
				foreach (string formKey in formKeys)
				{
					string entry = "form:" + formKey;
					if (WildcardMatcher.MatchPattern(entry, pattern))
					{
						result.Add((object)entry);
					}
				}
				string[] serverKeys = pathInfo.e().Q();
				foreach (string serverKey in serverKeys)
				{
					string entry = "server:" + serverKey;
					if (WildcardMatcher.MatchPattern(entry, pattern))
					{
						result.Add((object)entry);
					}
				}
				foreach (string extraName in extraNames)
				{
					if (WildcardMatcher.MatchPattern(extraName, pattern))
					{
						result.Add((object)extraName);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Only the key transfer, with or without a prefix, is writable; e.g. transfer and
		/// x:transfer both pass, and any other key throws. The value is handed to the path parts' D
		/// call.
		/// </summary>
		public override void SetAttr(string name, string value)
		{
			string key = name;
			int separator = name.IndexOf(':');
			if (separator != -1)
			{
				key = StringUtil2.d(name, separator + 1);
			}
			if (!key.Equals(@"transfer"))
			{
				throw new LogException(@"mirorel:item", "You cannot set this attribute of the http request.");
			}
			if (pathInfo != null)
			{
				pathInfo.e().D(value);
			}
		}
		/// <summary>
		/// Returns the values of the first form key that StringUtil.st pairs with name and that has
		/// at least one value, copied into a new list. Keys that pair but have no values are
		/// skipped, and null means no usable field was found.
		/// </summary>
		private ValueList GetFormValues(string name)
		{
			if (pathInfo == null || pathInfo.e() == null || StringUtil.Xh(name))
			{
				return null;
			}
			IPathParts parts = pathInfo.e();
			string[] keys = parts.N();
			for (int index = 0; index < keys.Length; index++)
			{
				if (StringUtil.st(name, keys[index]))
				{
					string[] values = parts.u(keys[index]);
					if (values != null && values.Length > 0)
					{
						ValueList result = new ValueList();
						foreach (string value in values)
						{
							result.Add((object)value);
						}
						return result;
					}
				}
			}
			return null;
		}
	}
}
