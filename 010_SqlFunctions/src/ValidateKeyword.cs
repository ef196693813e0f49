using System;

namespace SqlFunctions{
    /// <summary>
    /// Keyword checking that a required setting is present
    /// </summary>
    internal sealed class ValidateKeyword:IDocumentVisitor{
        /// <summary>
        /// definition registering the keyword validate
        /// </summary>
        internal static KeywordDefinition Definition=new KeywordDefinition("validate", "mirorel:validate", "api:validate", "arc:validate", new string[]{"assert"});

        /// <summary>
        /// the element holding the keyword
        /// </summary>
        protected internal ElementNode Context=null;

        /// <summary>
        /// store the name
        /// </summary>
        private string name=null;

        /// <summary>
        /// store the unparsed path
        /// </summary>
        protected internal AttributeValue ItemSelector=null;

        /// <summary>
        /// store the unparsed attr
        /// </summary>
        protected internal AttributeValue AttributeSelector=null;

        /// <summary>
        /// store the unparsed code
        /// </summary>
        protected internal AttributeValue CodeSelector=null;

        /// <summary>
        /// store the unparsed message
        /// </summary>
        protected internal AttributeValue MessageSelector=null;

        /// <summary>
        /// constructor for the validate keyword
        /// 
        /// @param odlKeyWord the associated element
        /// </summary>
        public ValidateKeyword(ElementNode odlKeyWord){
            Context=odlKeyWord;
            // set the name
            this.name=Definition.ResolveName(odlKeyWord);

            // parse each child
            IValueSource h=Context.cgh.x();
            // Every child is cast to AttributeNode, so the element is expected to hold only
            // attribute children.
            while(h.YO()){
                AttributeNode child=(AttributeNode)h.Yi();

                // get the value and the name
                string attrName = child.J().ToLower();
                string val = child.q();

                // The name is lowercased, so matching ignores case; "attr", "desc" and "mes"
                // accept any name that starts with them.
                if (attrName.Equals("item")){
                    //the path argument
                    ItemSelector=new AttributeValue(val,Context);
                } else if (attrName.StartsWith("attr")){
                    //the attribute argument
                    AttributeSelector=new AttributeValue(val,Context);
                } else if (attrName.Equals("code")){
                    //the code argument
                    CodeSelector=new AttributeValue(val,Context);
                } else if (attrName.StartsWith("desc") || attrName.StartsWith("mes")){
                    //the message argument
                    this.MessageSelector=new AttributeValue(val,Context);
                } else{
                    // An unrecognised attribute fails at construction, so a misspelt argument is
                    // reported before the script runs.
                    throw new ScriptException(this.GetName(), "Unknown attribute " + attrName + ".", Context);
                }
            }
            // Without item or attr there is nothing to check, so the keyword is refused when it is
            // built.
            if (AttributeSelector==null && ItemSelector==null){
                throw new ScriptException(this.GetName(),"Attribute 'item' or 'attr' must be specified for " + this.GetName() + ".", Context);
            }
        }

        /// <summary>
        /// Perform the keyword on the given context
        /// 
        /// @param scp the context to check
        /// </summary>
        public void Visit(RequestContext scp){
            // set the parent element
            scp.eG(Context.P);

            // set the parent keyword
            scp.o(this);

            // The pushed keyword is always popped in finally, and a LogException is reported
            // through F before it is rethrown.
            try{
                Validate(this, scp);
            }catch(LogException e){
                // logic exception
                scp.F(this, e);
                throw;
            }finally{
                scp.G(this);
            }

        }

        /// <summary>
        /// Check the setting and throw an error if it is missing
        /// 
        /// @param keyWord the validate keyword
        /// @param rscp the context to check
        /// </summary>
        public static void Validate(ValidateKeyword keyWord, RequestContext rscp){

            // Once valid is false it never becomes true again, so later checks are skipped.
            bool valid=true;

            // get the local values of arguments
            string val="";
            // It names the missing setting in the error when no attribute name is left.
            string fullName="";
            AttributeItem tree=null;
            if (keyWord.ItemSelector!=null){
                fullName= keyWord.ItemSelector.a(rscp);
                tree=rscp.eb(fullName);
            }

            if (keyWord.AttributeSelector!=null){
                val=keyWord.AttributeSelector.a(rscp);

                // locate the closest item
                int p=val.IndexOf('.');
                // Only the first dot splits the value: "conn.user" checks the attribute "user" on
                // the item "conn", replacing any item argument.
                if (p>=0){
                    // get the branch
                    fullName=StringUtil2.U(val, 0, p);
                    tree=rscp.eb(fullName);

                    // build the value
                    val=StringUtil2.d(val, p+1);
                } else {
                    if (keyWord.ItemSelector==null){
                        // A bare attribute name with no item argument is looked up on the item
                        // from y().
                        tree=rscp.y();
                    }
                }
            }

            // Is the value valid?
            if (valid && tree==null){
                valid=false;
            }
            // With an empty attribute name, the check is only that the item exists.
            if (valid && !TextUtil2.l(val)){
                // The attribute must have at least one value, and that value must not be empty.
                if (valid && tree.GetValueCount(val) <= 0){
                    valid=false;
                }
                if (valid){
                    valid=!TextUtil2.l(tree.GetAttr(val));
                }
            }

            // throw an error if it is not valid
            if (!valid){
                // The code argument, when present, replaces the keyword name as the error code.
                string message= keyWord.GetName();
                if (keyWord.CodeSelector!=null){
                    message= keyWord.CodeSelector.a(rscp);
                }

                string reason="The ";
                // The message names the attribute, or the item when no attribute was given.
                if (TextUtil2.l(val)){
                    reason+=fullName;
                }else {
                    reason+=val;
                }

                reason+=" setting is required.";

                // A custom message argument replaces the generated reason entirely.
                if (keyWord.MessageSelector!=null){
                    reason=keyWord.MessageSelector.a(rscp);
                }

                throw new ScriptException(message, reason, keyWord.Context);

            }

        }

        /// <summary>
        /// return the name of the current keyword
        /// </summary>
        /// <returns>the name</returns>
        public string GetName(){
            string ret=this.name;
            return ret;
        }

        /// <summary>
        /// Write the code equivalent to the given keyword
        /// 
        /// @param sb the builder to write to
        /// </summary>
        public void Compile(CodeBuilder sb){
            if (sb is DefaultCodeBuilder){
                WriteCode((DefaultCodeBuilder)sb);
            }else{
                sb.NotSupported(this.GetName());
            }
        }

        /// <summary>
        /// Creates the code equivalent to the given keyword
        /// 
        /// @param sb the builder to write to
        /// </summary>
        private void WriteCode(DefaultCodeBuilder sb){

            if (Context!=null){
                sb.AppendRaw(Context).NewLine();
            }

            sb.Append("MIRORELValidateKeyWord.Exec(");

            sb.AppendInvocation("MIRORELValidateKeyWord", new object[]{this.GetName(), ItemSelector, AttributeSelector, CodeSelector, this.MessageSelector}).Append(", ");
            sb.AppendContext().Append(")").EndStatement();
        }
    }
}
