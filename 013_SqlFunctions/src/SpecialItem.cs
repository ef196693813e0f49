/*
 * Base for computed items that have no real attribute store: reads go through one ResolveAttr that
 * subclasses override, and most structural operations throw or do nothing. Inherited MirorelItem
 * members that call FindValues, CountValues or GetIndexedAttr therefore see at most one value per
 * name.
 */
using System;

namespace SqlFunctions
{
	internal class SpecialItem : MirorelItem
	{

		public string ItemKind = "_dyntemp";

		public override void CopyFrom(MirorelItem d, bool l)
		{
			throw new DetailedException("mirorel:item", "CopyFrom operation is not supported by " + this.ItemKind);
		}

		/// <summary>
		/// Only index 1 is valid and returns the single resolved value; any other index throws.
		/// </summary>
		public override string GetIndexedAttr(string d, bool l, int n)
		{
			bool o = n == 1;
			string result;
			if (o)
			{
				result = this.ResolveAttr(d, l);
			}
			else
			{
				throw new DetailedException("mirorel:item", "Invalid index, there is only a single value for the attribute " + d + " in item " + this.ItemKind);
			}
			return result;
		}

		/// <summary>
		/// 1 when ResolveAttr gives a non-null value and 0 otherwise; an exception from ResolveAttr
		/// is not caught here.
		/// </summary>
		public override int CountValues(string d, bool l)
		{
			int n = 1;
			bool o = this.ResolveAttr(d, l) == null;
			if (o)
			{
				n = 0;
			}
			return n;
		}

		public override string ResolveAttr(string d, bool l)
		{
			throw new DetailedException("mirorel:item", "getAttr operation is not supported by " + this.ItemKind);
		}

		/// <summary>
		/// Any exception from ResolveAttr is swallowed, so unsupported or failing names look
		/// absent. The result is null rather than an empty list, the same way
		/// MirorelItem.FindValues signals a missing attribute.
		/// </summary>
		public override ObjectList FindValues(string d, bool l)
		{
			ObjectList mwa = new ObjectList();
			string value = null;
			try
			{
				value = this.ResolveAttr(d, l);
			}
			catch (Exception)
			{
			}
			bool o = value != null;
			if (o)
			{
				mwa.Add(value);
			}
			else
			{
				mwa = null;
			}
			return mwa;
		}

		/// <summary>
		/// Only the first value of a non-empty list is written, the rest are dropped, and
		/// exceptions from SetAttr are swallowed.
		/// </summary>
		public override void SetAttributeValues(string d, ObjectList l)
		{
			bool o = l != null && l.GetCount() > 0;
			if (o)
			{
				try
				{
					this.SetAttr(d, (string)l.GetAt(0));
				}
				catch (Exception)
				{
				}
			}
		}

		public override void SetAttribute(string d, string l)
		{
			try
			{
				this.SetAttr(d, l);
			}
			catch (Exception)
			{
			}
		}

		public override ObjectList ResolveAllValues(string d, bool l)
		{
			ObjectList result = new ObjectList();
			return result;
		}

		public override void AddExtraAttr(string d, string l)
		{
		}

		public override void RemoveExtraAttr(string d, string l)
		{
		}

		/// <summary>
		/// Reports false on any exception, not only on the DetailedException that the base version
		/// catches.
		/// </summary>
		public override bool TrySetAttr(string d, string l)
		{
			bool result;
			try
			{
				this.SetAttr(d, l);
				result = true;
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		public override void SetAttr(string d, string l)
		{
			throw new DetailedException("mirorel:item", "setAttr operation is not supported by " + this.ItemKind);
		}

		public override void AppendAttr(string d, string l)
		{
			throw new DetailedException("mirorel:item", "AppendAttr operation is not supported by " + this.ItemKind);
		}

		public override string GetExtraAttr(string d)
		{
			return null;
		}

		public override void ClearAttr(string d)
		{
			throw new DetailedException("mirorel:item", "ClearAttr operation is not supported by " + this.ItemKind);
		}

		public override PropertyMap EnsureExtraAttrs()
		{
			PropertyMap result = new PropertyMap();
			return result;
		}
	}
}
