/*
 * Exposes the request context's named items to scripts as a single item of kind _context.
 * ResolveAttr flattens one looked-up item into a sorted key=value string. ResolveAllValues lists
 * the context's item names that match both a pattern and the view's Filter. SetAttr accepts only
 * one output-format setting. CreateView makes a fresh provider over the same RequestContext, so
 * views share the context but each carries its own Filter.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
    // CLASS: ContextProvider                             4/21/2005
    //
    // HACKS! A special SpecialItem implemenation to retrive data from the 'context'
    //        object, accessible from the MIRORELScript e.g. _context:Id
    //
    internal sealed class ContextProvider:SqlFunctions.SpecialItem
    {
        //  member variables
        public string                   Filter    = "*";
        /// <summary>
        /// Shared with every view made by CreateView; all lookups and the settings write go through
        /// it.
        /// </summary>
        private SqlFunctions.RequestContext             context    = null;

        //  constructor
        public ContextProvider(    SqlFunctions.RequestContext     requestContext):base()
        {
            this.context    = requestContext;
            ItemKind           = "_context";
        }

        public  override        SqlFunctions.MirorelItem CreateView(    string  name,
        bool    flag)
        {
            ContextProvider    view    = new ContextProvider(this.context);
            // The view's Filter narrows ResolveAllValues on top of the pattern passed there; the
            // default "*" keeps every name.
            view.Filter        = name;
            return view;
        }

        public  override        string      ResolveAttr(    string  name,
        bool    flag)
        {
            string result          ="";

            // The bare name _context yields a fixed marker instead of an item dump. Any other name
            // is looked up, and an unknown name gives an empty string rather than null.
            if( name.Equals("_context") )
            {
                return "CONTEXT";
            }
            else
            {
                SqlFunctions.MirorelItem item    = this.context.TryGetItem(name);
                if(item    !=null)
                {
                    // Keys are sorted so the output order is stable; e.g. a key a with one value x
                    // and a key b with values p and q give "a=x,b#1=p,b#2=q".
                    SqlFunctions.ObjectList keys    = item.ResolveValues("*");
                    keys.Sort();

                    for(int i=0;i<keys.GetCount();i++)
                    {
                        if(i!=0)
                            result        +=",";

                        string key    = (System.String)keys.GetItem(i);
                        int       count    = item.CountAttr(key);
                        // A count of zero also takes this branch, so a key with no values prints
                        // once as "key=" after null becomes empty.
                        if( count<=1 )
                        {
                            System.String value = item.GetAttribute(key);
                            if(value==null)
                                value    = "";

                            result        +=key+"="+value;
                        }
                        else
                        {
                            // Indexed values are read from 1 up to count inclusive, which matches
                            // the #1, #2 numbering in the output.
                            for(int j=1;j<=count;j++)
                            {
                                if(j!=1)
                                    result    +=",";

                                string value     = item.GetAttrIndexed(key,j);
                                if(value==null)
                                    value    = "";

                                result    +=key+"#"+j+"="+value;
                            }
                        }
                    }
                }
            }
            return      result;
        }

        public  override
        SqlFunctions.ObjectList     ResolveAllValues(    string  pattern,
        bool    flag)
        {
            if( pattern==null )
                pattern    = "*";

            SqlFunctions.ObjectList  names     = new SqlFunctions.ObjectList();

            SqlFunctions.IObjectHolder  iterator    = context.GetItems().GetKeys();
            while(iterator.IsDirty())
            {
                string key    = (System.String)iterator.GetObject();
                // A key is listed only if it matches both the caller's pattern and this view's
                // Filter.
                if(WildcardMatcher.IsMatch(key,pattern) && WildcardMatcher.IsMatch(key,this.Filter))
                {
                    names.Add(key);
                }
            }

            names.Sort();

            return      names;
        }

        public  override    void    SetAttr(    string      name,
        string      value)
        {
            // The settings: prefix is required; without it the write is refused with a
            // DetailedException.
            int index = name.IndexOf("settings:");
            if( index==-1 )
                throw new DetailedException("mirorel:context", "You can only change the settings using the context object.");

            // The text after the prefix is lower-cased, so settings:OutputFormat and
            // settings:outputformat both reach the one accepted setting; any other setting name
            // throws.
            string setting    = StringSlicer.c(name,"settings:".Length);
            setting    = setting.ToLower();
            if( setting.Equals("outputformat") )
            {
                context.bol.v    = value;
            }
            else
                throw new DetailedException("mirorel:context", "Invalid setting " + name);
        }
    }
}
