using System;
using System.Data;
using System.IO;
using SqlFunctions;

namespace SqlFunctions
{
	/// <summary>
	/// The &lt;info&gt; command allows one to embed information about a script,
	/// such as its description, title, keywords and properties.
	/// </summary>
	/// <remarks>
	/// <p>Attributes with the 'other' prefix are passed on unchanged; any other
	/// unrecognized attribute is reported as an error.
	/// </p>
	/// <p>The &lt;info&gt; command does nothing when it is executed.
	/// </p>
	/// </remarks>
	/// <example>
	/// We'll use &lt;info&gt; to declare the description for our Script:
	/// <code lang="C" escaped="true">
	/// &lt;info desc="A description here" &gt;
	/// </code>
	/// </example>

	internal sealed class InfoCommand : IDataBinding
	{
		private ScriptNode cmd;
		private string ___name = null;
		private EntityDefinition mIRet = null;

		public InfoCommand(ScriptNode cmd)
		{
			this.cmd = cmd;
			___name = InfoKeyword.QualifiedName(cmd);

			string desc = "";
			string keywords = "";
			string title = "";
			string treatas = "list";
			string url = "";
			string props = "";
			int validate = -1;
			string script = "";
			string connection = "";
			string restrictuser = "";
			string restrictrole = "";
			TypedHashtable<string, string> codeAttributes = new TypedHashtable<string, string>();

			// c o m p i l e r   i n f o r m a t i o n

			OperationFactory.Create(cmd.GetNode());

			TextBuilder otherAttStr;
			IObjectHolder attdoc = cmd.Attributes.CreateIterator();

			while(attdoc.IsDirty())
			{
				TagAttribute attr = (TagAttribute)attdoc.GetObject();
				string attrName = attr.GetName();
				string attrValue = attr.GetValue();

				if(attrName.StartsWith("desc"))
				{
					desc=attrValue;
				}
				else if(attrName.StartsWith("title"))
				{
					title=attrValue;
				}
				else if(attrName.StartsWith("url"))
				{
					url=attrValue;
				}
				else if(attrName.ToLower().Equals("treatas"))
				{
					treatas = attrValue;
				}
				else if(attrName.ToLower().Equals("keywords"))
				{
					keywords = attrValue;
				}
				else if(attrName.ToLower().StartsWith("prop"))
				{
					props = attrValue;
				}
				else if(attrName.ToLower().Equals("validate"))
				{
					validate = attrValue.ToLower().Equals("true") ? 1 : 0;
				}
				else if(attrName.ToLower().Equals("compileoptions"))
				{
					script = attrValue;
				}
				else if(attrName.ToLower().Equals("connection"))
				{
					connection = attrValue;
				}
				else if(attrName.ToLower().Equals("restrictuser"))
				{
					restrictuser = attrValue;
				}
				else if(attrName.ToLower().Equals("restrictrole"))
				{
					restrictrole = attrValue;
				}
				else if(attr.GetPrefix().Equals("other"))
				{
					codeAttributes.SetItem("other:"+attrName, attrValue);
				}
				else
				{
					throw new ParseFailure(GetKeywordName(), "Attribute "+attrName+" is not recognized by Info keyword.", cmd);
				}
			}
		
			try
			{
				otherAttStr = new TextBuilder();

				otherAttStr.Append("<").Append(GetKeywordName()).Append(" description=\"").Append(desc);
				otherAttStr.Append("\" keywords=\"").Append(keywords);
				otherAttStr.Append("\" title=\"").Append(title);
				otherAttStr.Append("\" treatas=\"").Append(treatas);
				otherAttStr.Append("\" url=\"").Append(url);
				otherAttStr.Append("\" properties=\"").Append(props);
				otherAttStr.Append("\" compileoptions=\"").Append(script);
				otherAttStr.Append("\" connection=\"").Append(connection);
				otherAttStr.Append("\" restrictuser=\"").Append(restrictuser);
				otherAttStr.Append("\" restrictrole=\"").Append(restrictrole);

				// Add the 'other' attribute names and values.
				IObjectHolder en = codeAttributes.GetKeyList();
				while(en.IsDirty())
				{
					string name = (string)en.GetObject();
					otherAttStr.Append("\" ")
						.Append(name).Append("=\"").Append(codeAttributes.GetItem(name));
				}
				otherAttStr.Append("\" ");
				// Validations
				if(validate != -1)
				{
					otherAttStr.Append("validate=\"").Append(validate == 1 ? "true" : "false").Append("\" ");
				}
				otherAttStr.Append(">");

				// Now add the tags found in the 'embedded' element
				ObjectList tags = cmd.GetChildren();
				IObjectHolder e = tags.CreateIterator();
				while(e.IsDirty())
				{
					ScriptNode tag = (ScriptNode)e.GetObject();

					if(tag.Command is PrintKeyword)
					{
						PrintKeyword aTag = (PrintKeyword)tag.Command;
						aTag.literal = true;
						otherAttStr.Append(PrintKeyword.GetContent(aTag, null));
					}
				}
				otherAttStr.Append("</").Append(GetKeywordName()).Append(">");
				mIRet = new EntityDefinition(GetKeywordName(), MelmeTroUtils.GetResolvedFileName(cmd.Document.FileName));

				mIRet.SetDefinition(otherAttStr.ToString());
			}
			catch(DetailedException rsie)
			{
				throw new ParseFailure(GetKeywordName(), rsie.GetMessage(), cmd);
			}
		}

		public void Execute2(RequestContext context)
		{
			context.SetDepth(cmd.Depth);

			context.NotifyBegin(this);
			context.NotifyEnd(this);
		}

		public EntityDefinition GetResult()
		{
			return mIRet;
		}

		public string GetKeywordName()
		{
			return ___name;
		}

		public void Serialize(CodeBuilder cb)
		{
			if(cb is DefaultCodeBuilder)
			{
				SerializeDefault((DefaultCodeBuilder)cb);
			}
			else
			{
				cb.Unsupported(GetKeywordName());
			}
		}

		private void SerializeDefault(DefaultCodeBuilder html)
		{
			if(cmd != null)
			{
				html.WriteSource(cmd).NewLine();
			}
			html.WriteComment("There is nothing to be done when Info Executes").NewLine();
		}

		internal static KeywordScope InfoKeyword = new KeywordScope("info", "mirorel:info", "api:info", "arc:info");
	}
}
