/*
 * Adapts an IStringResolver to the MirorelItem interface by treating every name as a single-valued
 * attribute. Reads go to Resolve, writes go to ResolveWith, and ClearAttr writes null. Copying and
 * appending throw, and the extra-attribute members do nothing or return empty results.
 * SetAttribute and SetAttributeValues swallow resolver DetailedExceptions, TrySetAttr reports them
 * as false, and SetAttr and ClearAttr let them propagate.
 */
using System;

namespace SqlFunctions
{
	internal sealed class ItemAdapter : MirorelItem
	{
		internal IStringResolver Source = null;

		/// <summary>
		/// Used only in error messages. The constructor replaces it with the resolver's default.
		/// </summary>
		public String TempName = "_dyntemp";

		public ItemAdapter(IStringResolver resolver)
		{
			Source = resolver;
			TempName = resolver.GetDefault();
		}

		public override void CopyFrom(MirorelItem other, bool deep)
		{
			throw new DetailedException("mirorel:item", "CopyFrom operation is not supported by " + this.TempName);
		}

		/// <summary>
		/// Indexes are 1-based, and only index 1 exists. Any other index throws.
		/// </summary>
		public override String GetIndexedAttr(String name, bool resolve, int index)
		{
		    String result;
            if (index == 1)
		    {
		        result = this.Source.Resolve(name);
		    }
		    else
		    {
		        throw new DetailedException("mirorel:item", "Invalid index, there is only a single value for the attribute " + name + " in item " + this.TempName);
		    }
		    return result;
		}

		/// <summary>
		/// Returns 1 when the resolver yields a non-null value and 0 otherwise.
		/// </summary>
		public override int CountValues(String name, bool resolve)
		{
		    int result = 0;
		    if (this.Source.Resolve(name) != null)
		    {
		        result = 1;
		    }
		    return result;
		}

		public override String ResolveAttr(String name, bool resolve)
		{
		    String text = null;
			text = this.Source.Resolve(name);
		    String result = text;
		    return result;
		}

		/// <summary>
		/// A resolver error is treated as having no value, so the list is empty rather than an
		/// exception being raised.
		/// </summary>
		public override ObjectList FindValues(String name, bool resolve)
		{
			ObjectList values = new ObjectList();
		    String value = null;
		    try
		    {
		        value = this.Source.Resolve(name);
		    }
		    catch (DetailedException)
		    {
		    }
		    if (value != null)
		    {
		        values.Add(value);
		    }
		    ObjectList result = values;
		    return result;
		}

		/// <summary>
		/// Only the first value is written. A null or empty list changes nothing.
		/// </summary>
		public override void SetAttributeValues(String name, ObjectList values)
		{
		    if (values != null && values.GetCount() > 0)
		    {
		        try
		        {
		            this.Source.ResolveWith(name, (string)values.GetAt(0));
		        }
		        catch (DetailedException)
		        {
		        }
		    }
		}

		public override void SetAttribute(String name, String value)
		{
		    try
		    {
		        this.Source.ResolveWith(name, value);
		    }
		    catch (DetailedException)
		    {
		    }
		}

		/// <summary>
		/// A null pattern returns every resolver name. Otherwise it keeps the names that
		/// MelmeTroUtils.StringsEqualIgnoreCase matches to the pattern. The resolve flag is not
		/// used.
		/// </summary>
		public override ObjectList ResolveAllValues(String pattern, bool resolve)
		{
		    bool matchAll = pattern == null;
		    String[] names = this.Source.GetAll();
		    ObjectList matches = new ObjectList();
		    for (int i = 0; i < names.Length; i++)
		    {
		        String text = names[i];
		        if (matchAll || MelmeTroUtils.StringsEqualIgnoreCase(text, pattern))
		        {
		            matches.Add(text);
		        }
		    }
		    ObjectList result = matches;
		    return result;
		}

		public override void AddExtraAttr(String name, String value)
		{
		}

		public override void RemoveExtraAttr(String name, String value)
		{
		}

		public override bool TrySetAttr(String name, String value)
		{
		    bool result;
		    try
		    {
		        this.Source.ResolveWith(name, value);
		        result = true;
		    }
		    catch (DetailedException)
		    {
		        result = false;
		    }
		    return result;
		}

		public override void SetAttr(String name, String value)
		{
			this.Source.ResolveWith(name, value);
		}

		public override void AppendAttr(String name, String value)
		{
			throw new DetailedException("mirorel:item", "appendAttr operation is not supported by " + this.TempName);
		}

		public override String GetExtraAttr(String name)
		{
		    String result = null;
		    return result;
		}

		public override void ClearAttr(String name)
		{
			this.Source.ResolveWith(name, null);
		}

		public override PropertyMap EnsureExtraAttrs()
		{
		    PropertyMap result = new PropertyMap();
		    return result;
		}
	}
}
