/*
 * Holds one bracketed call parsed by FormatTemplate and renders it as a chain. The first formatter
 * produces a value, from an item attribute (Kind 0) or a static call (Kind 1). Each later
 * formatter receives the previous result through EvaluateValue.
 */
using System;

namespace SqlFunctions
{
	internal sealed class FormatterCall
	{
		internal FormatTemplate FormatterName;

		internal FormatTemplate ItemName;

		internal int Kind = 0;

		internal ObjectList Parameters = new ObjectList();

		public FormatterCall()
		{
		}

		public String Render(RequestContext context, ScriptNode owner)
		{
            String result;
            String text = "";
			// With no formatters the result is "". Only the first formatter reads FormatterName
			// and ItemName.
			for (int i = 0; i < Parameters.GetCount(); i++)
			{
				Formatter formatter = (Formatter)Parameters.GetAt(i);
			    if (i == 0)
			    {
					String name = FormatterName == null ? null : FormatterName.Evaluate(context);
				    if (Kind == 0)
				    {
				        MirorelItem item = null;
				        int mode = 2;
				        bool flag = false;
				        // Without an item name the request item is used. A name starting with "@"
				        // switches to the _feeds item in mode 4, and the "@" is stripped before
				        // formatting. Example: "[@title]" formats "title" from _feeds.
				        if (ItemName == null)
				        {
				            flag = true;
				            item = context.GetRequestItem();
				            if (name != null && name.Length > 0 && name[0] == '@')
				            {
				                mode = 4;
				                item = context.GetOrAddItem("_feeds");
				            }
				        }
				        else
				        {
				            // The flag is also set when the named item begins with "_". A named
				            // item that does not exist throws.
				            if (ItemName.Evaluate(context).StartsWith("_"))
				            {
				                flag = true;
				            }
				            item = context.TryGetItem(ItemName.Evaluate(context));
				            if (item == null)
				            {
				                throw new ParseFailure("mirorel:format", "Item " + ItemName.Evaluate(context) + " specified in the formatter, does not exist.", owner);
				            }
				        }
				        text = ((mode != 4) ? formatter.Format(context, item, flag, name, mode) : formatter.Format(context, item, flag, StringSlicer.c(name, 1), mode));
				    }
				    else if (Kind == 1)
				    {
				        String itemName = null;
				        if (ItemName != null)
				        {
				            itemName = ItemName.Evaluate(context);
				        }
				        // A static call passes the item name evaluated as text, or null when there
				        // is none.
				        text = formatter.CallStatic(context, itemName, name);
				    }
			    }
			    else
			    {
			        text = formatter.EvaluateValue(context, text);
			    }
			}
			result = text;
			return result;
		}
	}
}
