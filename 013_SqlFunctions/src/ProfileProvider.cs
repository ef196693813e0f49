/*
 * Presents user profile values to scripts as the _profile item, reading and writing them through
 * the named mirorelProfile binding on the request context. Each read sends a get action with this
 * instance passed as the listener, then answers from profileValues, which HandleChange refills
 * from the profile: attributes of an item. Writes send update, or delete for a null value, under a
 * profile:-prefixed attribute. Views from CreateView share the context but start with their own
 * empty value map and their own Filter.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
    // CLASS: ProfileProvider                         May 28, 2008
    /** \class ProfileProvider
     *
     *  This is a special MirorelItem object that evaluates values
     *  stored in the user profile.
     */
    internal sealed class ProfileProvider:SqlFunctions.SpecialItem, SqlFunctions.IEventListener
    {
        //  Constants
        public static string ProviderName = "_profile";

        //  member variables
        public  string              Filter            ="*";
        private SqlFunctions.RequestContext         context            = null;
        private SqlFunctions.IQueryBuilder          queryBuilder            = null;
        /// <summary>
        /// Filled only by HandleChange. ResolveAttr and ResolveAllValues read it right after their
        /// BindNamed call, so their answers depend on HandleChange having run by then.
        /// </summary>
        private SqlFunctions.PropertyMap         profileValues            = new SqlFunctions.PropertyMap();

        //  constructor
        public ProfileProvider(    SqlFunctions.RequestContext     requestContext):base()
        {
            this.context        = requestContext;
            ItemKind             = ProviderName;
        }

        public  override SqlFunctions.MirorelItem        CreateView(    string  name,
        bool    flag)
        {
            ProfileProvider    view   = new ProfileProvider(this.context);
            view.Filter        = name;
            return view;
        }

        public  override    string      ResolveAttr(    string  name,
        bool    flag)
        {
            //  Load the profile values
            SqlFunctions.MirorelItem input = this.context.CreateItem();
            input.SetAttr("action","get");

            SqlFunctions.MirorelItem output = this.context.CreateItem();
            SqlFunctions.MirorelItem error = this.context.CreateItem();

            // A fresh get is issued on every attribute read; nothing carries over between reads
            // except what HandleChange last stored.
            this.context.BindNamed("mirorelProfile",input,this,output,error);

            string value     = (string)profileValues.GetValue(name);

            return value;
        }

        public  override    void    SetAttr(string name, string value)
        {
            SqlFunctions.MirorelItem input = this.context.CreateItem();
            // A null value becomes a delete with an empty profile value; any other value,
            // including an empty one, is an update.
            if(value==null)
            {
                input.SetAttr("action","delete");
                input.SetAttr("profile:"+name,"");
            }
            else
            {
                input.SetAttr("action","update");
                input.SetAttr("profile:"+name,value);
            }

            SqlFunctions.MirorelItem output = this.context.CreateItem();
            SqlFunctions.MirorelItem error = this.context.CreateItem();

            this.context.BindNamed("mirorelProfile",input,this,output,error);
        }

        public  override    SqlFunctions.ObjectList     ResolveAllValues(    string  pattern,
        bool    flag)
        {
            SqlFunctions.ObjectList names     = new SqlFunctions.ObjectList();

            if( pattern==null )
                pattern    = "*";

            // A view's Filter replaces the pattern, so on a narrowed view the caller's pattern has
            // no effect.
            if(!Filter.Equals("*"))
                pattern    = Filter;

            try
            {
                SqlFunctions.MirorelItem input = this.context.CreateItem();
                input.SetAttr("action","get");

                SqlFunctions.MirorelItem output = this.context.CreateItem();
                SqlFunctions.MirorelItem error = this.context.CreateItem();
                
                // Any failure of the get is swallowed, and names are then listed from whatever
                // profileValues already held.
                this.context.BindNamed("mirorelProfile",input,this,output,error);
            }
            catch(Exception)
            {
            }

            SqlFunctions.IObjectHolder iterator    = profileValues.GetKeys();
            while(iterator.IsDirty())
            {
                string key    = (System.String)iterator.GetObject();

                if(WildcardMatcher.IsMatch(key,pattern) && WildcardMatcher.IsMatch(key,Filter))
                {
                    names.Add(key);
                }
            }

            names.Sort();
            return  names;
        }

        public  void    HandleChange(SqlFunctions.RequestContext requestContext,SqlFunctions.MirorelItem item)
        {
            SqlFunctions.ObjectList    keys    = item.ResolveValues("profile:*");

            // The map is cleared first so that keys gone from the item disappear; e.g.
            // profile:theme=dark is stored as theme=dark.
            profileValues.Clear();
            for(int i = 0;i<keys.GetCount();i++)
            {
                System.String key    = (System.String)keys.GetAt(i);
                System.String value    = item.GetAttribute(key);
                key    = StringSlicer.c(key,"profile:".Length);

                profileValues.ReplaceValue(key,value);
            }
        }
    }
}
