/*
 * Exposes script runtime facts to scripts as the _mirorel item: the authenticated user, the
 * running script's location, and the template cache file and key. The cache attributes work only
 * when context.M is a CacheTeeStream; otherwise they read as null and writes to them are skipped.
 * Views from CreateView share the context, carry their own Filter, and start with an empty
 * DefaultUser.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
    // CLASS: ScriptProvider         4/21/2005
    //
    // HACKS! A special SpecialItem implemenation to retrive data from the 'mirorel'
    //        object, accessible from the MIRORELScript e.g. mirorel:authuser & mirorel:script
    //
    internal sealed class ScriptProvider:SqlFunctions.SpecialItem
    {
        //  member variables
        public string                   Filter    = "*";
        private SqlFunctions.RequestContext             context    = null;
        /// <summary>
        /// Returned for authuser when the model gives no non-empty path; it stays empty unless a
        /// caller sets it.
        /// </summary>
        public string                   DefaultUser    = "";

        //  constructor
        public ScriptProvider(    SqlFunctions.RequestContext     requestContext):base()
        {
            this.context        = requestContext;
            ItemKind       = "_mirorel";
        }

        public  override    SqlFunctions.MirorelItem CreateView(    string  name,
        bool    flag)
        {
            // The new view starts with an empty DefaultUser, not the value set on this instance.
            ScriptProvider    view    = new ScriptProvider(this.context);
            view.Filter        = name;
            return view;
        }

        public  override    string      ResolveAttr(    string  name,
        bool    flag)
        {
            string          result       = null;

            if(StringSlicer.t(name,"authuser"))
            {
                SqlFunctions.IDocumentModel model     =NullProviderFactory.Create();
                // A fresh model is fetched on each read; a null model or an empty GetPath result
                // falls back to DefaultUser.
                if(model !=null)
                {
                    string user    = model.GetPath();
                    if(user!=null && user.Length>0)
                        return user;
                }
                return DefaultUser;
            }
            else if(name.Equals("script"))
            {
                // The location is made absolute and its slashes are normalized, so it can be
                // compared with the base path, which is normalized the same way.
                ScriptNode2 script       = (ScriptNode2)this.context.bol.g.r();
                string  location  = SqlFunctions.MelmeTroUtils.NormalizeSlashes(SqlFunctions.MelmeTroUtils.GetAbsolutePath(script.GetLocation()));

                SqlFunctions.IDocumentModel model     =NullProviderFactory.Create();
                // The absolute location is the answer unless the rewrite below applies, and also
                // when no model is available.
                result                   = location;
                if(model!=null)
                {
                    string basePath    = SqlFunctions.MelmeTroUtils.NormalizeSlashes(this.context.bol.bir);
                    // A script under the base path is shown relative to the app, e.g. base "/a/"
                    // and "/a/b.mirorel" give "~/b.mirorel".
                    if(location.IndexOf(basePath)!=-1 && basePath.Length<location.Length)
                    {
                        result       = "~/" + StringSlicer.c(location,basePath.Length);
                    }
                }
            }
            else if(StringSlicer.t(name,"templateCacheFile"))
            {
                // Without a CacheTeeStream, the cache attributes read as null.
                if(this.context.M is SqlFunctions.CacheTeeStream)
                {
                    SqlFunctions.CacheTeeStream  stream       = (SqlFunctions.CacheTeeStream)( this.context.M );
                    SqlFunctions.CacheFileStream  cacheFile   = stream.GetCacheFile();
                    result            = cacheFile.GetPath();
                }
            }
            else if(StringSlicer.t(name,"templateCacheKey"))
            {
                if(this.context.M is SqlFunctions.CacheTeeStream)
                {
                    SqlFunctions.CacheTeeStream           stream       = (SqlFunctions.CacheTeeStream)( this.context.M );
                    SqlFunctions.CacheFileStream           cacheFile    = stream.GetCacheFile();
                    result                    = cacheFile.GetKey();
                }
            }
            return result;
        }

        public  override    void    SetAttr(    string      name,
        string      value)
        {
            // Only the two cache attributes are writable. Any other name throws, while a write
            // made when M is not a CacheTeeStream is skipped without error.
            if(StringSlicer.t(name,"templateCacheFile"))
            {
                if(this.context.M is CacheTeeStream)
                {
                    CacheTeeStream   stream       = (CacheTeeStream)( this.context.M );
                    CacheFileStream       cacheFile    = stream.GetCacheFile();

                    // The literal text NULL clears the path to null; any other text, including an
                    // empty one, is stored as given.
                    if(value.Equals("NULL"))
                    {
                        cacheFile.SetPath(null);
                    }
                    else
                    {
                        cacheFile.SetPath(value);
                    }
                }
            }
            else if(StringSlicer.t(name,"templateCacheKey"))
            {
                if(this.context.M is CacheTeeStream)
                {
                    CacheTeeStream   stream       = (CacheTeeStream)( this.context.M );
                    CacheFileStream       cacheFile    = stream.GetCacheFile();

                    // The key follows the same rule: NULL clears it.
                    if(value.Equals("NULL"))
                    {
                        cacheFile.SetKey(null);
                    }
                    else
                    {
                        cacheFile.SetKey(value);
                    }
                }
            }
            else
                throw new DetailedException("mirorel","The attribute "+name+" cannot be set.");
        }

        public  override    SqlFunctions.ObjectList ResolveAllValues(    string  pattern,
        bool    flag)
        {
            SqlFunctions.ObjectList  names     = new SqlFunctions.ObjectList();

            // A fixed list, whatever the pattern and flag; authuser can be read but is not listed.
            string[] attributes    = new string[3];
            attributes[0]       = "script";
            attributes[1]       = "templateCacheFile";
            attributes[2]       = "templateCacheKey";
            for(int i    = 0;i<attributes.Length;i++)
            {
                names.Add(attributes[i]);
            }

            return names;
        }
    }
}
