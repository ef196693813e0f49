using System;

namespace SqlFunctions{
    /// <summary>
    /// Keyword removing an item, an attribute or a namespace declaration
    /// </summary>
    internal sealed class UnsetKeyword:IDocumentVisitor{
        /// <summary>
        /// definition registering the keyword unset
        /// </summary>
        internal static KeywordDefinition Definition=new KeywordDefinition("unset","mirorel:unset","api:unset","arc:unset", new string[0]);

        /// <summary>
        /// the element holding the keyword
        /// </summary>
        private ElementNode element=null;

        /// <summary>
        /// cache for the existing item attribute
        /// </summary>
        private AttributeValue itemArg=null;

        /// <summary>
        /// cache for the existing attr attribute
        /// </summary>
        private AttributeValue attrArg=null;

        /// <summary>
        /// cache for the existing ns attribute
        /// </summary>
        private AttributeValue nsArg=null;

        /// <summary>
        /// store the name
        /// </summary>
        private string name = null;

        /// <summary>
        /// constructor for the unset keyword
        /// 
        /// @param odlKeyWord the associated element
        /// </summary>
        public UnsetKeyword(ElementNode odlKeyWord){
            // store the element
            element=odlKeyWord;

            // set the name
            name=Definition.ResolveName(odlKeyWord);

            // parse each child
            IValueSource h=element.cgh.x();
            // Every child is cast to AttributeNode, so the element is expected to hold only
            // attribute children.
            while(h.YO()){
                AttributeNode child=(AttributeNode)h.Yi();

                // get the value and the name
                string attrName = child.J();
                string val = child.q();

                // Attribute names are matched with StringUtil2.J, while the validate keyword
                // lowercases names and compares them exactly.
                if (StringUtil2.J(attrName,"item")){
                    itemArg=new AttributeValue(val,element);
                } else if (StringUtil2.J(attrName,"attr")){
                    attrArg=new AttributeValue(val,element);
                } else if (StringUtil2.J(attrName,"ns")){
                    nsArg=new AttributeValue(val,element);
                } else{
                    // An unrecognised attribute fails at construction, so a misspelt argument is
                    // reported before the script runs.
                    throw new ScriptException(this.GetName(),"Unknown attribute \"" + attrName + "\".",element);
                }
            }

        }

        /// <summary>
        /// Perform the keyword on the given context
        /// 
        /// @param script the context to execute on
        /// </summary>
        public void Visit(RequestContext script){
            // Put the current element on top
            script.eG(element.P);

            // push the keyword on top
            script.o(this);

            // The pushed keyword is always popped in finally, and a LogException is reported
            // through F before it is rethrown.
            try{
                Apply(this, script);
            }catch(LogException e){
                // logic exception
                script.F(this, e);
                throw;
            }finally{
                script.G(this);
            }

        }

        /// <summary>
        /// Execute the keyword on a given context.
        /// 
        /// @param keyWord the unset keyword
        /// @param script the context to execute on
        /// </summary>
        public static void Apply(UnsetKeyword keyWord, RequestContext script){

            // get the value of the existing path attribute
            AttributeItem path=null;
            // It stays null unless attr is given, and then selects between clearing an attribute
            // and removing the whole item.
            string attr=null;

            // compute the path of the current branch first
            if (keyWord.itemArg!=null){
                // With no item argument the current item from l() is the target.
                path=script.eb(keyWord.itemArg.a(script));
            } else{
                path=script.l();
            }

            //compute path within the object
            if (keyWord.attrArg!=null){
                attr=keyWord.attrArg.a(script);

                // allow for a namespace
                int p=-1;
                // Only the first dot splits the value: "a.b.c" gives the item "a" and the
                // attribute "b.c", and an item argument is overridden.
                if ((p=attr.IndexOf('.'))!=-1){
                    path=script.eb(StringUtil2.U(attr,0,p));
                    attr=StringUtil2.d(attr,p+1);
                }
            }


            // remove the namespace
            if (keyWord.nsArg!=null){
                // Removing a namespace needs a resolved item, so it is skipped when path is
                // null.
                NamespaceDecl def=new NamespaceDecl(keyWord.nsArg.a(script));
                if (path!=null){
                    path.RemoveProperty(def.a,def.y);
                }
            }

            // unset the item
            if (path!=null){
                // When neither item nor attr is given, only the namespace removal can take effect.
                if (attr!=null){
                    path.ClearAttr(attr);
                }else{
                    if (keyWord.itemArg!=null){
                        // A name that starts with "_" is refused before removal, so those items
                        // cannot be deleted through this keyword.
                        if (keyWord.itemArg.a(script).StartsWith("_")){
                            throw new ScriptException(keyWord.GetName(), "You cannot delete an item whose name start with _ :" + keyWord.itemArg.a(script), keyWord.element);
                        }
                        // explicitly remove the variable
                        script.n(keyWord.itemArg.a(script));
                    }
                }
            }

        }

        /// <summary>
        /// return the name of the current keyword
        /// </summary>
        /// <returns>the name</returns>
        public string GetName(){
            string ret=name;
            return ret;
        }

        /// <summary>
        /// Write the code performing the unset operation
        /// 
        /// @param sb the builder to write to
        /// </summary>
        public void Compile(CodeBuilder sb){
            // Only DefaultCodeBuilder can emit this keyword; any other builder is told that it is
            // not supported.
            if (sb is DefaultCodeBuilder){
                WriteCode((DefaultCodeBuilder)sb);
            }else{
                sb.NotSupported(this.GetName());
            }
        }

        /// <summary>
        /// Create the code to perform the unset operation
        /// 
        /// @param sb the builder to write to
        /// </summary>
        private void WriteCode(DefaultCodeBuilder sb){
            // The source element is written above the call, when it is present.
            if (element!=null){
                sb.AppendRaw(element).NewLine();
            }

            sb.Append("MIRORELUnsetKeyWord.Exec(");

            // The argument order of name, item, attr and ns is what the generated Exec call
            // receives.
            sb.AppendInvocation("MIRORELUnsetKeyWord", new object[]{this.GetName(), itemArg, attrArg, nsArg}).Append(", ");
            sb.AppendContext().Append(")").EndStatement();

        }
    }
}
