/*
 * Exposes the current HTTP request to scripts as the _request item. Names are split at the first
 * colon into a prefix and an attribute. With no prefix the name reads the body or a plain value.
 * The prefixes qstring or querystring, form, server, auth and other each pick their own source,
 * and an unknown prefix gives null. FindValues returns all values of a form field as a list;
 * ResolveAllValues lists the query, form and server names plus body; only transfer can be written.
 * Access goes through the IDocumentModel taken from NullProviderFactory when the provider is
 * built.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{

    //  CLASS: RequestProvider
    //
    //  HACKS!!: Special class to retrieve data from the 'request' object,
    //           accessible from the MIRORELScript
    //
    internal sealed class RequestProvider:SqlFunctions.SpecialItem
    {
        //  melmetro context
        private IDocumentModel documentModel         =null;

        //  constructor
        public RequestProvider(): base()
        {
            // The model is fetched once per instance; CreateView builds a new instance, which
            // fetches it again.
            documentModel = NullProviderFactory.Create();
            ItemKind       = "_request";
        }

        public  override    SqlFunctions.MirorelItem CreateView(    string      name,
                                            bool        flag)
        {
            // The view name and flag are ignored, so every view reads the whole request.
            return new RequestProvider();
        }

        public  override    string  ResolveAttr(    string      name,
        bool        flag)
        {
            string  prefix    ="";
            string  attribute    = name;
            string  result = null;

            //  prefix
            int separator       = name.IndexOf(':');
            // Only the first colon splits the name, so the attribute may itself contain colons.
            // The prefix is normalized with NormalizeToken before the comparisons below.
            if( separator!=-1 )
            {
                prefix    = MelmeTroUtils.NormalizeToken(StringSlicer.g(name,0,separator));
                attribute    = StringSlicer.c(name,separator+1);
            }

            // Context
            if( documentModel!=null )
            {
                SqlFunctions.IConfigReader request = documentModel.GetConfig();

                if( prefix.Equals("") )
                {
                    // body is matched against the whole name. An IOException while reading it
                    // becomes a DetailedException tagged _request.body.
                    if( MelmeTroUtils.IsMatch(name,"body") )
                    {
                        string body;
                        try
                        {
                            body    = request.i();
                        }
                        catch(System.IO.IOException e)
                        {
                            throw new DetailedException("_request.body", "Could not read request body." + ExceptionFormatter.L(e));
                        }
                        return body;
                    }

                    result    = request.j(attribute);
                }
                else if(prefix.Equals("qstring")||prefix.Equals("querystring"))
                {
                    result    = request.w(attribute);
                }
                else if(prefix.Equals("form"))
                {
                    SqlFunctions.FieldInfo2 field = MelmeTroUtils.ParseItemName(attribute);
                    if(field==null)
                        return null;

                    SqlFunctions.ObjectList values   = GetFormValues(field.N);
                    if(values==null || values.GetCount()<=0)
                        return null;

                    int index = 0;
                    // Without field.R the first value is returned. With it, field.q is 1-based:
                    // q=2 gives the second value, and q=0 or a q past the end gives null.
                    if(field.R)
                        index = field.q-1;

                    if(index<0 || index>=values.GetCount())
                        return null;

                    return Utilities.ToInvariantString(values.GetItem(index));
                }
                else if(prefix.Equals("server"))
                {
                    result = request.B(attribute);
                }
                else if(prefix.Equals("auth"))
                {
                    if(MelmeTroUtils.IsMatch(attribute,"isauthenticated"))
                    {
                        // Concat turns the result into its text form, and a null result into an
                        // empty string.
                        result = string.Concat(request.m());
                    }
                }
                else if(prefix.Equals("other"))
                {
                    if(MelmeTroUtils.IsMatch(attribute,"applicationpath"))
                    {
                        // Never null: a missing application path becomes an empty string.
                        result = request.T() ?? "";
                    }
                }
            }
            return result;
        }

        public  override SqlFunctions.ObjectList FindValues(    string      name,
        bool        flag)
        {
            // A form: name, matched case-insensitively, returns every value of that field as a
            // list, e.g. all values of form:tags. It gives null when there are none.
            if( documentModel!=null && documentModel.GetConfig()!=null && name!=null && Utilities.ToLowerInvariantCulture(name).StartsWith("form:"))
            {
                return GetFormValues(StringSlicer.c(name,5));
            }

            return base.FindValues(name,flag);
        }

        public  override SqlFunctions.ObjectList ResolveAllValues(    string      pattern,
        bool        flag)
        {
            if( pattern==null )
                pattern    = "*";

            SqlFunctions.ObjectList names   = new SqlFunctions.ObjectList();

            string key        = "";

            // body is listed last and only when it matches the pattern. The groups appear in the
            // order query string, form, server, with no sorting, and nothing is listed when the
            // model is null.
            string[] specialNames = new string[1];
            specialNames[0]       = "body";
            if( documentModel!=null )
            {
                // Query names are listed with the qstring: prefix, although querystring: is also
                // accepted on read.
                string[] queryKeys = documentModel.GetConfig().V();
                for(int i    = 0;i<queryKeys.Length;i++)
                {
                    key    = "qstring:"+queryKeys[i];
                    if(WildcardMatcher.IsMatch(key,pattern))
                    {
                        names.Add(key);
                    }
                }

                string[] formKeys = documentModel.GetConfig().h();
                for(int i    = 0;i<formKeys.Length;i++)
                {
                    key    = "form:"+formKeys[i];
                    if(WildcardMatcher.IsMatch(key,pattern))
                    {
                        names.Add(key);
                    }
                }

                string[] serverKeys = documentModel.GetConfig().K();
                for(int i    = 0;i<serverKeys.Length;i++)
                {
                    key    = "server:"+serverKeys[i];
                    if(WildcardMatcher.IsMatch(key,pattern))
                    {
                        names.Add(key);
                    }
                }

                for(int i    = 0;i<specialNames.Length;i++)
                {
                    string specialName  = specialNames[i];
                    if(WildcardMatcher.IsMatch(specialName,pattern))
                    {
                        names.Add(specialName);
                    }
                }
            }
            return names;
        }

        public  override    void    SetAttr(    string      name,
        string      value)
        {
            string prefix    ="";
            string attribute    = name;

            //  prefix
            int separator       = name.IndexOf(':');
            if( separator!=-1 )
            {
                // Any prefix is accepted here; only the attribute part decides what is written.
                prefix    = StringSlicer.g(name,0,separator).ToLower();
                attribute    = StringSlicer.c(name,separator+1);
            }

            // Context
            if( attribute.Equals("transfer") )
            {
                // transfer is the only writable attribute; with a null model the write is skipped,
                // and every other name throws.
                if( documentModel!=null )
                    documentModel.GetConfig().E(value);
            }
            else
                throw new DetailedException("mirorel:item", "You cannot set this attribute of the http request.");
        }

        private SqlFunctions.ObjectList GetFormValues(string name)
        {
            if( documentModel!=null && documentModel.GetConfig()!=null && !Utilities.IsNullOrEmpty(name))
            {
                SqlFunctions.IConfigReader request = documentModel.GetConfig();
                string[] formKeys    = request.h();
                for(int i=0;i<formKeys.Length;i++)
                {
                    // The first form key equal to name under EqualsInvariant that has at least one
                    // value wins. Its values are copied into a new list in their original order.
                    if(Utilities.EqualsInvariant(name,formKeys[i]))
                    {
                        string[] formValues    = request.d(formKeys[i]);
                        if(formValues!=null && formValues.Length>0)
                        {
                            SqlFunctions.ObjectList values = new SqlFunctions.ObjectList();

                            for(int j=0;j<formValues.Length;j++)
                                values.Add(formValues[j]);

                            return values;
                        }
                    }
                }
            }
            // null, not an empty list, is returned when there is no model, the name is empty, or
            // no matching field has values.
            return null;
        }
    }
}
