/*
 * Formats script values through named or default formatters and calls static functions. Any
 * failure becomes a ParseFailure that names the formatter, its evaluated parameters and the source
 * text. At the start of each Format, EvaluateValue and CallStatic call, the parameter templates
 * are evaluated into the shared parameters field, and the chosen formatter receives that array.
 * Format picks its formatter kind by mode: 2 for one parsed item name, 3 for a whole item, 4 for a
 * feed list. Each mode falls back to a static default formatter when no name was given.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
    internal sealed class Formatter
    {
        /// <summary>
        /// Filled by EvaluateParameters and overwritten on each call; stays null when there are no
        /// templates.
        /// </summary>
        private string[]          parameters;
        private ObjectList               parameterTemplates;
        private string            source    ="";
        private string            formatterName;
        private ScriptNode               node;
        /// <summary>
        /// The default formatters are static, shared by every Formatter, and used whenever
        /// formatterName is null.
        /// </summary>
        private static IAttributeFormatter        defaultStringFormatter    = new DefaultStringFormatter();
        private static IDisplayFormatter        defaultFeedFormatter    = new DefaultFeedFormatter();
        private static IFormatter2        defaultValueFormatter    = new DefaultValueFormatter();

        /// <summary>
        /// This constructor leaves formatterName null, so Format falls back to the default
        /// formatters and CreateValueError shows its fixed label.
        /// </summary>
        public Formatter(ScriptNode element,string text)
        {
            node    = element;
            source    =text;
        }

        public Formatter(string name,ObjectList templates,string  text, ScriptNode element)
        {
            // A null or empty name is rejected at parse time; the other constructor is the way to
            // get the defaults.
            bool valid = name   !=null && name.Length>0;
            if ( !valid )
            {
                throw new ParseFailure("mirorel:format", "Malformed formatter, null formatter.", element);
            }

            node      = element;
            formatterName      = name;
            parameterTemplates    = templates;
            source      = text;
        }

        private void EvaluateParameters(RequestContext context)
        {
            if(parameterTemplates==null)
            {
                return;
            }

            // A new array is built on each call, with one entry per template in order. A failing
            // template stops the loop, and its exception reaches the caller's catch.
            this.parameters             = new string[parameterTemplates.GetCount()];
            for(int i = 0;i<parameterTemplates.GetCount();i++)
            {
                this.parameters[i]   = ((FormatTemplate)parameterTemplates.GetAt(i)).Evaluate(context);
            }
        }

        public string Format(RequestContext context,MirorelItem item,bool flag,string name,int mode)
        {
            string result    = "";

            try
            {
                EvaluateParameters(context);
                // Modes other than 2, 3 and 4 fall through and return the empty string.
                if( mode==2 )
                {
                    // A null result from ParseItemName means the name cannot be read, which ends
                    // in the ParseFailure below.
                    FieldInfo2 field   = MelmeTroUtils.ParseItemName(name);
                    if( field!=null )
                    {
                        if( field.j )
                        {
                            IFormatter2 formatter    = formatterName==null ? defaultValueFormatter : context.FindConverter(formatterName);
                            MirorelItem target  = null;
                            // The item itself is formatted when flag is set and either field.f is
                            // present and not "*" or field.N is not "*". Otherwise a view of the
                            // item narrowed by name is formatted.
                            if( flag && ( field.f!=null && !field.f.Equals("*") || !field.N.Equals("*") ) )
                            {
                                target    = item;
                            }
                            else
                            {
                                target    = item.CreateView(name,flag);
                            }

                            result     = formatter.Format(new RssItem(target),this.parameters);
                        }
                        else
                        {
                            IAttributeFormatter formatter    = formatterName==null ? defaultStringFormatter : context.FindHandler(formatterName);
                            // The lookup name joins field.f and field.N with a colon when field.f
                            // is present, and is field.N alone otherwise.
                            string attributeName = field.f==null ? field.N : field.f + ":"+field.N;

                            ObjectList    found;
                            string[] values   = null;
                            found  = item.FindValues(attributeName,flag);

                            // Without field.R every found value is passed on. A missing result
                            // becomes a one-element array holding null, so the formatter always
                            // gets at least one entry.
                            if( !field.R )
                            {
                                if(found==null)
                                {
                                    values      = new string[1];
                                    values[0]   = null;
                                }
                                else
                                {
                                    values         = new string[found.GetCount()];
                                    for(int i = 0;i<found.GetCount();i++)
                                    {
                                        values[i]   = (string)found.GetAt(i);
                                    }
                                }
                            }
                            else
                            {
                                // With field.R, field.q picks one value by 1-based position. With
                                // three found values, q=2 passes the second one, while q=4 or no
                                // values pass a single null.
                                if( found==null || found.GetCount()<field.q)
                                {
                                    values       = new string[1];
                                    values[0]    = null;
                                }
                                else
                                {
                                    values       = new string[1];
                                    // A field.q of -1 passes the count instead, e.g. "3" for three
                                    // values, and is refused if field.W is also set.
                                    if(field.q==-1)
                                    {
                                        if(field.W!=null)
                                            throw new ParseFailure("mirorel:format", "Invalid array suffix "+field.W, node);

                                        values[0]    = found.GetCount().ToString();
                                    }
                                    else
                                    {
                                        values[0]    = (System.String)found.GetAt(field.q-1);
                                    }
                                }
                            }

                            result    = formatter.aX(values,this.parameters);
                        }
                    }
                    else
                    {
                        throw new ParseFailure("mirorel:format", "Attempt to reference the value of an attribute using an invalid name " + name, node);
                    }
                }
                else if(mode==3)
                {
                    IFormatter2 formatter    = formatterName==null ? defaultValueFormatter : context.FindConverter(formatterName);
                    // Mode 3 formats the whole item without parsing the name.
                    RssItem row     = new RssItem(item);
                    result    = formatter.Format(row,this.parameters);
                }
                else if(mode==4)
                {
                    IDisplayFormatter formatter    = formatterName==null ? defaultFeedFormatter : context.FindProvider(formatterName);

                    // The attribute's value is used as a key into context.boj, and the entry found
                    // there must be a non-empty list of items.
                    ObjectList    feeds = (ObjectList) context.boj.GetValue(item.GetAttribute(name));
                    if(feeds == null || feeds.GetCount() == 0) 
                    {
                        throw new ParseFailure("mirorel:format", "No feed url found in :"+name, node);
                    }

                    RssItem row     = new RssItem((MirorelItem)feeds.GetAt(0));
                    // The first item goes through wq, every later one through FormatValue, and the
                    // text from GetHeader is appended last.
                    result    = formatter.wq(row,this.parameters);
                    for(int i = 1;i<feeds.GetCount();i++)
                    {
                        row    = new RssItem((MirorelItem)feeds.GetAt(i));
                        result   += formatter.FormatValue(row);
                    }
                    result    += formatter.GetHeader();
                }
            }
            catch(System.Exception ex)
            {
                // Builds a label such as [ name | fmt("a", "b") ] when a formatter is named. When
                // none is named it gives [ name ]("a"), because the closing bracket is added
                // before the parameters in that case.
                bool    closed   = false;
                string  description   = "[ "+name;
                if(formatterName==null)
                {
                    description   +=" ]";
                    closed    = true;
                }
                else
                {
                    description   +=" | "+formatterName;
                }

                string parameterText    = "";
                if(parameterTemplates!=null)
                {
                    parameterText   +="(";
                    for(int i = 0;i<parameterTemplates.GetCount();i++)
                    {
                        if(i==0)
                            parameterText  +="\"";
                        else
                            parameterText  +=", \"";

                        // Each template is evaluated again on its own. A failure here is shown
                        // inline between FAILED markers and does not replace the original error.
                        try
                        {
                            parameterText  +=((FormatTemplate)parameterTemplates.GetAt(i)).Evaluate(context);
                        }
                        catch(System.Exception)
                        {
                            parameterText +=" FAILED -> "+((FormatTemplate)parameterTemplates.GetAt(i)).ToString()+" <- FAILED ";
                        }
                        parameterText  +="\"";
                    }
                    parameterText   +=")";
                }
                description   +=parameterText;

                if(!closed)
                    description   +=" ]";

                // Every exception, including the ParseFailures raised above, is wrapped again, so
                // the message always carries the label and the trimmed source.
                throw new ParseFailure("mirorel:format", "Formatter "+description+" failed in the evaluation of "+source.Trim()+". The error was:\n"+ ExceptionFormatter.L(ex),node );
            }

            return result;
        }

        public string EvaluateValue(RequestContext context, string value)
        {
            try
            {
                EvaluateParameters(context);

                // Looks the handler up by formatterName and passes the value as a one-element
                // array, together with the evaluated parameters.
                IAttributeFormatter formatter    = context.FindHandler(formatterName);
                string[] values   = new string[1];
                values[0]      = value;

                return formatter.aX(values,this.parameters);
            }
            catch(System.Exception ex)
            {
                throw CreateValueError(context,value,ex);
            }
        }

        private ParseFailure CreateValueError(RequestContext context, string value, System.Exception error)
        {
            // A null name is shown as a fixed label in this message only.
            string shownName    = formatterName;
            if(shownName==null)
                shownName    = "[] - ValueOf";

            string parameterText    = "";
            if(parameterTemplates!=null)
            {
                // Each parameter goes on its own line; one that fails to evaluate is shown by its
                // template text.
                for(int i=0;i<parameterTemplates.GetCount();i++)
                {
                    try
                    {
                        parameterText   +="\n";
                        parameterText   +=((FormatTemplate)parameterTemplates.GetAt(i)).Evaluate(context);
                    }
                    catch(System.Exception)
                    {
                        parameterText   +="Unable to evaluate: "+((FormatTemplate)parameterTemplates.GetAt(i)).ToString();
                    }
                }
            }

            return new ParseFailure("mirorel:format", "Formatter "+shownName+" failed in the evaluation of "+source.Trim()+". The error was:\n"+ExceptionFormatter.L(error)+"\nValue: "+value+"\nParameters: "+parameterText,node );
        }

        public string CallStatic(    RequestContext     context,
        string  className,
        string  functionName)
        {
            try
            {
                EvaluateParameters(context);
                // A given class name is doubled, so "Tools" becomes "Tools.Tools"; a null class
                // name selects a fixed default class.
                if( className!=null )
                {
                    className    = className+"."+className;
                }
                else
                {
                    className    = "MelmeTro.MirorelOps.MIRORELFunctions";
                }

                object value  = context.InvokeFunction(className,functionName,this.parameters);
                // A null result stays null; anything else is turned into text with ToString.
                return value==null ? null : value.ToString();
            }
            catch(System.Exception ex)
            {
                // By this point className holds the expanded name, so the error shows the class
                // that was actually invoked.
                throw CreateStaticError(context,className,functionName,ex);
            }
        }

        private ParseFailure CreateStaticError(RequestContext context, string className, string functionName, System.Exception error)
        {
            // The label always ends with " ]" after the parameter list, e.g. [ A.A.f("1", "2") ].
            string description    = "[ "+className+"."+functionName;
            string parameterText    = "";
            if(parameterTemplates!=null)
            {
                parameterText   +="(";
                for(int i=0;i<parameterTemplates.GetCount();i++)
                {
                    if(i==0)
                        parameterText  +="\"";
                    else
                        parameterText  +=", \"";

                    try
                    {
                        parameterText  +=((FormatTemplate)parameterTemplates.GetAt(i)).Evaluate(context);
                    }
                    catch(System.Exception)
                    {
                        parameterText +=" FAILED -> "+((FormatTemplate)parameterTemplates.GetAt(i)).ToString()+" <- FAILED ";
                    }
                    parameterText    +="\"";
                }
                parameterText   +=")";
            }
            description   +=parameterText;
            description   +=" ]";

            return        new ParseFailure("mirorel:format","Static function "+description+" failed in the evaluation of "+source.Trim()+". The error was:\n"+ExceptionFormatter.L(error),node);
        }
    }
}
