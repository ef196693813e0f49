/*
 * Exposes the HTTP response to scripts as the _response item. Reads answer only redirect and
 * buffer. Writes set headers, the status code and description, redirect, send a file, base64 text
 * or UTF-8 text, or change buffering. Names are split at the first colon; the prefix matters only
 * for header:, and otherwise the attribute part decides the action. Actions are skipped when the
 * model taken from NullProviderFactory is null, and IOExceptions from the buffer are wrapped as
 * DetailedException with a _response tag.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
    // CLASS: ResponseProvider                                  10/29/2007
    //
    // HACKS!!! A special 'SpecialItem' implemenation to retrive data from the
    //          'response' object, accessible from the MIRORELScript
    internal sealed class ResponseProvider:SqlFunctions.SpecialItem
    {
        //  member variables
        public  string  Filter    = "*";
        private SqlFunctions.RequestContext context     = null;
        /// <summary>
        /// Taken once per instance; views from CreateView get their own model from the factory.
        /// </summary>
        private SqlFunctions.IDocumentModel documentModel     = null;

        //  constructor
        public ResponseProvider(    SqlFunctions.RequestContext     requestContext):base()
        {
            this.context      = requestContext;
            documentModel           = NullProviderFactory.Create();
            ItemKind           = "_response";
        }

        public  override        SqlFunctions.MirorelItem CreateView(    string                  name,
                                                bool                    flag)
        {
            ResponseProvider view    = new ResponseProvider(this.context);
            view.Filter        = name;
            return view;
        }

        public  override    string  ResolveAttr(    string      name,
        bool        flag)
        {
            string  prefix    ="";
            string  attribute    = name;
            string  result = null;

            //  prefix
            int separator       = name.IndexOf(':');
            if( separator!=-1 )
            {
                prefix    = StringSlicer.g(name,0,separator).ToLower();
                attribute    = StringSlicer.c(name,separator+1);
            }

            // The prefix is ignored on read, so redirect or buffer work after any prefix; other
            // attributes give null.
            if(attribute.Equals("redirect"))
            {
                if(documentModel!=null)
                    result    = documentModel.GetBuffer().y();
            }
            else if(attribute.Equals("buffer"))
            {
                if(documentModel!=null)
                    result    = documentModel.GetBuffer().B().ToString();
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

            // A fixed list, returned regardless of pattern, flag and Filter. Of these names only
            // redirect has a read value, so the others resolve to null.
            string[] attributes = new string[4];
            attributes[0]       = "writefile";
            attributes[1]       = "header";
            attributes[2]       = "redirect";
            attributes[3]       = "statuscode";
            for(int i =0;i<attributes.Length;i++)
            {
                names.Add(attributes[i]);
            }

            return      names;
        }

        //  Set a value using a context and the owner sobject
        public  override    void    SetAttr(    string      name,
        string      value)
        {
            string  prefix    ="";
            string  attribute    = name;

            //  prefix
            int separator       = name.IndexOf(':');
            if( separator!=-1 )
            {
                prefix    = StringSlicer.g(name,0,separator).ToLower();
                attribute    = StringSlicer.c(name,separator+1);
            }
            // header:Name sets that header to value. Evaluation then goes on to the attribute
            // checks below, so a header whose name equals one of those attributes also triggers
            // that action.
            if(prefix.Equals("header"))
            {
                if(documentModel!=null)
                    documentModel.GetBuffer().q(attribute,value);
            }
            // An attribute that matches none of the names in this chain is ignored without error.
            if(attribute.Equals("statuscode"))
            {
                // The text is parsed as a long and cast to int before it is passed to r.
                if(documentModel!=null)
                    documentModel.GetBuffer().r((int)ValueParser.ParseLong(value));
            }
            else if(attribute.Equals("statusdescription"))
            {
                if(documentModel!=null)
                    documentModel.GetBuffer().j(value);
            }
            else if(attribute.Equals("redirect"))
            {
                if(documentModel!=null)
                {
                    try
                    {
                        documentModel.GetBuffer().e(value);
                    }
                    catch(System.IO.IOException e)
                    {
                        throw new DetailedException("_response.redirect", "Could not redirect."+ExceptionFormatter.L(e));
                    }
                }
            }
            else if(attribute.Equals("writefile"))
            {
                if(documentModel!=null)
                {
                    // The path is resolved against the request context before the file is written.
                    string path = SqlFunctions.MelmeTroUtils.ResolvePath(context, value);
                    
                    try
                    {
                        documentModel.GetBuffer().P(path);
                    }
                    catch(System.IO.IOException e)
                    {
                        throw new DetailedException("_response.writefile", "Could not write the file to response."+ExceptionFormatter.L(e));
                    }
                }
            }
            else if(attribute.Equals("writebase64"))
            {
                if(documentModel!=null)
                {
                    // GetBytesFromText turns the text into bytes, and the whole array is written
                    // from offset 0.
                    byte[] data = SqlFunctions.MelmeTroUtils.GetBytesFromText(value);
                    
                    try
                    {
                        documentModel.GetBuffer().J(data,0,data.Length);
                    }
                    catch(System.IO.IOException e)
                    {
                        throw new DetailedException("_response.writebase64", "Could not write the file to response."+ExceptionFormatter.L(e));
                    }
                }
            }
            else if(attribute.Equals("buffer"))
            {
                if(documentModel!=null)
                {
                    // The text is read as a boolean with ValueParser.ParseBool.
                    documentModel.GetBuffer().o(ValueParser.ParseBool(value));
                }
            }
            else if(attribute.Equals("write"))
            {
                if(documentModel!=null)
                {
                    // The text is encoded as UTF-8 and written in full.
                    byte[] data = Utilities.GetUtf8Bytes(value);
                    try
                    {
                        documentModel.GetBuffer().J(data,0,data.Length);
                    }
                    catch(System.IO.IOException e)
                    {
                        throw new DetailedException("_response.write", "Could not write the data to response."+ExceptionFormatter.L(e));
                    }
                }
            }
        }
    }
}
