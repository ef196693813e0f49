/*
 * Exposes the HTTP session to scripts as the _session item, through the map of the IDocumentModel
 * taken from NullProviderFactory at construction. Reads and writes lower-case the name, so writing
 * Theme and reading theme reach the same entry. Both throw a DetailedException when there is no
 * session map. ResolveAllValues instead returns an empty list in that case, and lists keys as
 * stored that match both the pattern and the view's Filter.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
    // CLASS: SessionProvider            Created On: 7.02.03
    //
    //  HACKS: A special SpecialItem implemenation to retrive data from the 'session'
    //         object, accessible from the MIRORELScript
    internal sealed class SessionProvider:SqlFunctions.SpecialItem
    {
        //  member variables   
        public  string  Filter    = "*";
        private SqlFunctions.IDocumentModel documentModel     =null;

        //  constructor
        public SessionProvider(): base()
        {
            documentModel           = NullProviderFactory.Create();
            ItemKind           = "_session";
        }

        public  override SqlFunctions.MirorelItem CreateView(    string  name,
        bool    flag)
        {
            // A view is a new instance with its own model lookup and with the given name as its
            // Filter.
            SessionProvider    view    = new SessionProvider();
            view.Filter        = name;
            return view;
        }

        public  override    string  ResolveAttr(    string      name,
        bool        flag)
        {
            string  result    = null;

            if( documentModel!=null && documentModel.GetMap()!=null )
            {
                // The lower-casing here must match SetAttr, so that a value written as Theme reads
                // back as theme.
                result    = documentModel.GetMap().S(name.ToLower());
            }
            else
                throw new DetailedException("mirorel:session", "An http session is not associated with the current request.");
            return result;
        }

        public  override
        SqlFunctions.ObjectList     ResolveAllValues(    string  pattern,
        bool    flag)
        {
            if( pattern==null )
                pattern    = "*";

            SqlFunctions.ObjectList  names     = new SqlFunctions.ObjectList();

            if( documentModel!=null && documentModel.GetMap()!=null )
            {
                // Keys are listed unsorted and as stored, unlike the lower-cased names used on
                // read and write.
                string[] keys = documentModel.GetMap().p();
                for(int i=0;i<keys.Length;i++)
                {
                    if(WildcardMatcher.IsMatch(keys[i],pattern) && WildcardMatcher.IsMatch(keys[i],this.Filter))
                    {
                        names.Add(keys[i]);
                    }
                }
            }

            return      names;
        }

        public  override    void    SetAttr(    string      name,
        string      value)
        {
            if( documentModel!=null && documentModel.GetMap()!=null )
            {
                documentModel.GetMap().i(name.ToLower(),value);
            }
            else
                throw new DetailedException("mirorel:session", "An http session is not associated with the current request.");
        }
    }
}
