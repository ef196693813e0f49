using System;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net;
using System.Windows.Forms;
using System.IO;
using System.Reflection.Emit;
using System.Runtime.Remoting.Messaging;
using System.Net.Sockets;
using System.Management;
using System.Linq;
using System.Xml.Serialization;

namespace SqlFunctions
{
	/// Reads an MIROREL element that is an @restrict keyword and checks whether
	/// the current request may run the script or the block it controls.
	/// 
	///  
	/// Syntax:
	/// 
	/// @restrict user='usernameXXX' [role='roleXXX'] [ authtoken='tokenNameXXX' ] 
	///      [visibility='local|any'] [authscheme='basic|ntlm|negotiate|digest']
	/// 
	/// usernameXXX - The username for authentication, may be an element reference.
	/// roleXXX - The role for authentication, may be an element reference.
	/// tokenName - Authentication token(s) for the user.
	/// visibility - Web Server will be restricted to local only,by default it's any.
	/// authscheme - Authentication scheme, may be basic, ntlm, negotiate or digest, basic by default

	internal sealed class RestrictFilter : IDataBinding, IQueryVisitor
	{
		internal static KeywordScope Keyword = new KeywordScope("restrict", "mirorel:restrict", "api:restrict", "arc:restrict", new string[0]);
		private ScriptNode element; // Track the @restrict element's position in the code.
		private IDataBinding elseBlock = null; // The @else block to run when the request is not authorized.
		private string name = null; // Our name for use in error messages.
		public int Phase = 0; // 1 when this element controls a block of child elements, 0 at the top of the script.
		public bool IsPublic = true; // False when visibility is local.
		private FormatTemplate userTemplate = null; // Our @restrict@user attribute text.
		private FormatTemplate roleTemplate = null; // Our @restrict@role attribute text.
		private FormatTemplate authTokenTemplate = null; // Our @restrict@authtoken attribute text.
		private FormatTemplate authSchemeTemplate = null; // Our @restrict@authscheme attribute text.
		private string errorMessage = "";
		private string errorCode = "";
		private string basePath = null;

		/// <summary>
		/// This creates the keyword. The main thing that it does is read 
		/// the user, role, authtoken, visibility and authscheme attributes.
		/// </summary>
		/// <param name="node">The @restrict element.</param>

		public RestrictFilter(ScriptNode node)
		{
			element = node;
			name = Keyword.QualifiedName(node);
			basePath = element.bzo.cao;

			ObjectList children = element.L();
			if (children != null && children.GetCount() > 0) // This element controls 1+ subelements.
				Phase = 1; // Mark this element as a block.
			if (Phase == 0)
			{
				// Make sure this keyword appears at the top of the script.
				OperationFactory.Create(node.f());
				if (!(node.f().bzn is ScriptNode2))
				{
					throw new ParseFailure(GetKeywordName(), GetKeywordName() + " can only appear at the top of the script.", node);
				}
			}
			for (IObjectHolder enumer = node.bzh.CreateIterator(); enumer.IsDirty(); )
			{
				TagAttribute att = (TagAttribute)enumer.GetObject();
				string attn = att.J();
				if (attn.ToLower().StartsWith("user"))
				{
					userTemplate = new FormatTemplate(att.y(), element);
					continue;
				}
				else if (StringSlicer.t(attn, "role"))
				{
					roleTemplate = new FormatTemplate(att.y(), element);
					continue;
				}
				else if (StringSlicer.t(attn, "authtoken"))
				{
					authTokenTemplate = new FormatTemplate(att.y(), element);
					continue;
				}
				else if (StringSlicer.t(attn, "visibility"))
				{
					IsPublic = !StringSlicer.t(att.y(), "local");
					continue;
				}
				else if (StringSlicer.t(attn, "authscheme"))
				{
					authSchemeTemplate = new FormatTemplate(att.y(), element);
					continue;
				}
				throw new ParseFailure(GetKeywordName(), "Unknown attribute " + attn + ".", node);
			}
		}

		public RestrictFilter(string user, string role, string authtoken)
		{
			if (!MelmeTroUtils.IsEmpty(user))
			{
				userTemplate = new FormatTemplate(user, (ScriptNode)null);
			}
			if (!MelmeTroUtils.IsEmpty(role))
			{
				roleTemplate = new FormatTemplate(role, (ScriptNode)null);
			}
			basePath = authtoken;
		}

		/// <summary>
		/// Runs the child elements of a block when the request is authorized,
		/// otherwise runs the @else block, if any.
		/// </summary>

		public void Execute2(RequestContext context)
		{
			if (Phase == 1)
			{ // Instance lives within parent control.
				if (IsAuthorized(context) == true)
				{ // Run the children.
					ObjectList children = element.L();
					IObjectHolder ix = children.CreateIterator();
					for (; ix.IsDirty(); )
					{
						IDataBinding child = (IDataBinding)((ScriptNode)ix.GetObject()).bzn;
						if (child != null)
							child.Execute2(context);
					}
				}
				else if (elseBlock != null)
				{
					elseBlock.Execute2(context);
				}
			}
		}

		/// <summary>
		///  Tests if the connection passes the restrict rules.
		/// </summary>
		/// <param name="context">The current request context.</param>
		/// <returns>True if the request is authorized.</returns>

		public bool IsAuthorized(RequestContext context)
		{
			bool authorized = false;
			string user, role, token = null;
			string[] roles;
			IDocumentModel request = NullProviderFactory.Create();
			string userName = null;
			bool tokenFromUrl = false;

			user = userTemplate != null ? userTemplate.Evaluate(context) : null;
			role = roleTemplate != null ? roleTemplate.Evaluate(context) : null;
			roles = SplitNames(role);
			string[] tokens = authTokenTemplate != null ? Utilities.SplitByChars(authTokenTemplate.Evaluate(context), true, new char[] { ',', ';', ' ', '\t', '\n' }, true, true) : null;

			// Read the user and the auth token of the current request:
			if (request != null)
			{
				userName = request.GetPath();
				token = request.GetConfig().a(AuthSettingNames.EvdefenAuthTokenHeader);
				if (token == null) token = request.GetConfig().a(AuthSettingNames.MelmetroAuthTokenHeader);
				if (token == null) token = request.GetConfig().a(AuthSettingNames.ArcesbAuthTokenHeader);
				if (token == null)
				{
					token = request.GetConfig().j("@" + AuthSettingNames.AuthTokenParam);
					tokenFromUrl = request.GetConfig().R().IndexOf("@" + AuthSettingNames.AuthTokenParam) > 0;
				}
				if (token == null)
				{
					token = ExtractPathKey(request);
					if (token != null)
						tokenFromUrl = true;
				}
			}
			if (token == null)
			{
				token = context.bol.P;
			}

			if (user != null && !MelmeTroUtils.IsEmpty(userName))
			{
				authorized = Utilities.MatchesArgumentFlags(userName, SplitNames(user));
			}
			if (roles != null && !authorized && !MelmeTroUtils.IsEmpty(userName))
			{
				for (int i = 0; i < roles.Length; i++)
				{
					if (request.HasKey(roles[i]))
					{
						authorized = true;
						break;
					}
				}
			}
			if (tokens != null && !authorized && !MelmeTroUtils.IsEmpty(token))
			{ // If we have authtoken(s) to check and a token was supplied:
				for (int i = 0; i < tokens.Length; i++)
				{
					if (token.Equals(tokens[i]))
					{
						authorized = true;
						break;
					}
				}
			}
			if (!authorized)
			{
				RequestContext scope = context.CloneFresh(context.GetCallback(), context.a, context.M);
				scope.bol = FeatureFlags.x(context.bol);
				scope.bol.k = null;
				ISchemaEditor caller = new OperationCall(scope);
				string scriptName = MelmeTroUtils.NormalizeSlashes(this.basePath);
				string rootPath = MelmeTroUtils.NormalizeSlashes(context.bol.bir);
				if (scriptName.IndexOf(rootPath) != -1 && rootPath.Length < scriptName.Length)
					scriptName = StringSlicer.c(scriptName, rootPath.Length);

				if (!Utilities.IsNullOrEmpty(GatewayClient.DefaultPath))
				{
					ResultRow parameters = caller.CreateReadOnlyItem();
					parameters.Tn(AuthSettingNames.UserParam, userName);
					parameters.Tn(AuthSettingNames.RolesParam, "");

					if (request != null)
					{
						parameters.Tn(AuthSettingNames.MethodParam, request.GetConfig().j());
						parameters.Tn(AuthSettingNames.IpAddressParam, request.GetConfig().f());
					}
					else
					{
						parameters.Tn(AuthSettingNames.MethodParam, context.PeekItem().GetAttribute(""));
					}
					parameters.Tn(AuthSettingNames.ScriptParam, scriptName);
					parameters.Tn(AuthSettingNames.AuthTokenParam, token);
					parameters.Tn(AuthSettingNames.AllowedUsersParam, user);
					parameters.Tn(AuthSettingNames.AllowedRolesParam, role);
					ResultRow[] results = caller.QueryWithOutput(GatewayClient.DefaultPath, parameters, caller.GetOutputItem());
					if (results != null && results.Length > 0)
					{
						ResultRow result = results[0];

						string allow = result.uT(AuthSettingNames.AllowParam);
						errorMessage = result.uT(AuthSettingNames.ErrorMessageParam);
						errorCode = result.uT(AuthSettingNames.ErrorCodeParam);

						if (allow != null && StringSlicer.t(allow, "true"))
						{
							authorized = true;
						}
					}
				}
				//
				// Check for HTTP Basic auth credentials:
				//
				if (!authorized)
				{
					string password = "", basicUser = userName, scheme = "";
					if (request != null)
					{
						MirorelItem headers = context.GetItem("");
						string header = headers.GetAttribute("Authorization");
						if (header != null && header.Length > 0)
						{
							string[] parts = StringSlicer.g(header, " ");
							if (parts.Length > 1)
							{
								scheme = parts[0];		// Get the type string.
								string credentials = parts[1]; // Which should be the value tag:
								if (scheme.ToLower().Equals("basic"))
								{
									basicUser = MelmeTroUtils.DecodeText(credentials);
									int colon = basicUser.IndexOf(':');
									if (colon >= 0)
									{
										password = StringSlicer.c(basicUser, colon + 1);
										basicUser = StringSlicer.g(basicUser, 0, colon);
									}
								}
							}
						}
					}
					if (!Utilities.IsNullOrEmpty(GatewayClient.DefaultHost) && !(MelmeTroUtils.IsEmpty(basicUser) && MelmeTroUtils.IsEmpty(token)))
					{
						ResultRow parameters = caller.CreateReadOnlyItem();
						parameters.Tn(AuthSettingNames.UserParam, basicUser);
						parameters.Tn(AuthSettingNames.PasswordParam, password);
						parameters.Tn(AuthSettingNames.AuthMethodParam, scheme);
						parameters.Tn(AuthSettingNames.AuthTokenParam, token);
						parameters.Tn(AuthSettingNames.AuthTokenFromUrlParam, Convert.ToString(tokenFromUrl));
						ResultRow[] results = caller.QueryWithOutput(GatewayClient.DefaultHost, parameters, caller.GetOutputItem());

						if (results != null && results.Length > 0)
						{
							ResultRow result = results[0];
							string allow = result.uT(AuthSettingNames.AllowParam);
							errorMessage = result.uT(AuthSettingNames.ErrorMessageParam);
							errorCode = result.uT(AuthSettingNames.ErrorCodeParam);

							if (allow != null && StringSlicer.t(allow, "true"))
							{
								if (request != null)
								{
									userName = request.GetPath(); // Recapture a possibly updated user.
								}
								if (MelmeTroUtils.IsEmpty(userName))
								{ // Use the username we've received from the basic auth scheme:
									userName = result.uT(AuthSettingNames.UserParam);
								}
							}
						}
					}
					if (!Utilities.IsNullOrEmpty(GatewayClient.DefaultPath) && !(MelmeTroUtils.IsEmpty(userName) && MelmeTroUtils.IsEmpty(token)))
					{
						ResultRow parameters = caller.CreateReadOnlyItem();
						parameters.Tn(AuthSettingNames.UserParam, userName);
						parameters.Tn(AuthSettingNames.RolesParam, "");

						if (request != null)
						{
							parameters.Tn(AuthSettingNames.MethodParam, request.GetConfig().j());
							parameters.Tn(AuthSettingNames.IpAddressParam, request.GetConfig().f());
						}
						else
						{
							parameters.Tn(AuthSettingNames.MethodParam, context.PeekItem().GetAttribute(""));
						}
						parameters.Tn(AuthSettingNames.ScriptParam, scriptName);
						parameters.Tn(AuthSettingNames.AllowedUsersParam, user);
						parameters.Tn(AuthSettingNames.AllowedRolesParam, role);
						ResultRow[] results = caller.QueryWithOutput(GatewayClient.DefaultPath, parameters, caller.GetOutputItem());
						if (results != null && results.Length > 0)
						{
							ResultRow result = results[0];

							string allow = result.uT(AuthSettingNames.AllowParam);
							errorMessage = result.uT(AuthSettingNames.ErrorMessageParam);
							errorCode = result.uT(AuthSettingNames.ErrorCodeParam);

							if (allow != null && StringSlicer.t(allow, "true"))
							{
								authorized = true;
							}
						}
					}
				}
			}
			//
			// Save the verified username for later use.
			//
			if (authorized && !MelmeTroUtils.IsEmpty(userName))
			{
				ScriptProvider provider = (ScriptProvider)context.items.p("_mirorel");
				provider.DefaultUser = userName;
			}
			//
			// If the request is not authorized,
			//	ask the user to authenticate.
			//
			if (!authorized && request != null)
			{
				MirorelItem headers = context.GetItem("");
				String authscheme = authSchemeTemplate == null ? "Basic" : authSchemeTemplate.Evaluate(context);
				if (Utilities.EqualsInvariant(authscheme, "Basic"))
				{
					headers.SetAttr("WWW-Authenticate", "Basic realm=\"EvdeFen Web Server\"");
				}
				if (Utilities.EqualsInvariant(authscheme, "NTLM"))
				{
					headers.SetAttr("WWW-Authenticate", "NTLM");
				}
				if (Utilities.EqualsInvariant(authscheme, "Negotiate"))
				{
					headers.SetAttr("WWW-Authenticate", "Negotiate");
				}
				if (Utilities.EqualsInvariant(authscheme, "Digest"))
				{
					headers.SetAttr("WWW-Authenticate", "Digest");
				}
				MirorelItem res = context.GetItem("_response");
				if (MelmeTroUtils.IsEmpty(userName))
				{
					res.SetAttr("statuscode", "401");
					res.SetAttr("statusdescription", "Unauthorized.");
					request.GetBuffer().a(401, "Unauthorized.");
				}
				else
				{
					res.SetAttr("statuscode", "403");
					res.SetAttr("statusdescription", "Forbidden.");
					request.GetBuffer().a(403, "Forbidden.");
				}
			}
			return authorized;
		}

		/// <summary>
		/// Returns the error message of the last authentication call.
		/// </summary>

		public string GetAuthUser()
		{
			string u_ = errorMessage;
			return u_;
		}

		/// <summary>
		/// Returns the error code of the last authentication call.
		/// </summary>

		public string GetAuthMessage()
		{
			string u_ = errorCode;
			return u_;
		}

		public void Visit(ScriptNode node)
		{
			if (node.bzn is ElseBlock)
			{ // Capture the @else block that follows.
				element.g(node);
				elseBlock = (ElseBlock)node.bzn;
			}
		}

		public static string ExtractPathKey(IDocumentModel request)
		{
			string key = null, path, prefix, rest;
			string[] segments;
			if (request == null)
				return null;
			path = request.GetConfig().d(); // Look for an @token segment in the URL path.
			prefix = request.GetConfig().w();
			rest = StringSlicer.c(path, prefix.Length);
			if (rest.Length > 1)
			{
				segments = StringSlicer.g(rest, "/");
				foreach (string segment in segments)
				{
					if (segment.StartsWith("@") && segment.Length > 1)
					{
						key = StringSlicer.c(segment, 1);
						break;
					}
				}
			}
			return key;
		}

		private static string[] SplitNames(string y)
		{
			if (Utilities.IsNullOrEmpty(y))
				return null;
			string[] names, escaped;
			names = Utilities.SplitByChars(y, true, new char[] { ',', ';', ' ', '\t', '\n' }, true, true);
			if (y.IndexOf('\\') < 0)
			{ // Not Windows domain syntax
				return names;
			}
			else
			{
				escaped = Utilities.SplitByCharsEscape(y, true, new char[] { ',', ';', ' ', '\t', '\n' }, true, true, true);
				string[] us = new string[names.Length + escaped.Length];
				for (int i = 0; i < names.Length && i < escaped.Length; i++)
				{
					us[i * 2] = names[i];
					us[i * 2 + 1] = escaped[i];
				}
				return us;
			}
		}

		/// <summary>
		/// This method returns the name and line number of the
		/// keyword begin executed for use in error messages.
		/// </summary>
		/// <returns>
		/// The method returns the name and line number of this keyword
		/// as a string for use in error messages.
		/// </returns>

		public string GetKeywordName()
		{
			string retval_c = name;
			return retval_c;
		}


		/// <summary>
		/// Writes the code for a block that runs its children only when
		/// the request is authorized.
		/// </summary>
		/// <param name="lb">The code builder.</param>

		public void Serialize(CodeBuilder lb)
		{
			if (Phase == 0)
			{ // Instance lives at the top of the file.
				throw new DetailedException(KeywordScope.Qualify(GetKeywordName(), "compile"), "The file MIRORELRestrictKeyWord only should be compiled via MIRORELRootKeyWord.");
			}
			if (lb is DefaultCodeBuilder)
			{
				WriteBlock((DefaultCodeBuilder)lb);
			}
			else
			{
				lb.Unsupported(GetKeywordName());
			}
		}

		private void WriteBlock(DefaultCodeBuilder lb)
		{
			if (element != null)
				lb.WriteSource(element).NewLine();
			lb.Write("if (");
			lb.WriteConstructorCall("MIRORELRestrictKeyWord", new object[] { GetKeywordName(), Phase, userTemplate, roleTemplate, authTokenTemplate,
				  IsPublic, authSchemeTemplate, "getFileBeingParsed()" })
			  .Write(".isAuthorized(");
			lb.WriteContext().Write(")) {").NewLine().Indent();

			ObjectList children = element.L();
			IObjectHolder ix = children.CreateIterator();
			for (; ix.IsDirty(); )
			{
				IDataBinding child = (IDataBinding)((ScriptNode)ix.GetObject()).bzn;
				if (child != null)
					child.Serialize(lb);
			}
			if (elseBlock != null)
			{
				lb.Outdent().Write("} else {").NewLine().Indent();
				elseBlock.Serialize(lb);
			}
			lb.Outdent().Write("}").NewLine();
		}

		/// <summary>
		/// Writes the declaration of this keyword at the top of the file
		/// and returns the name of the declared variable.
		/// </summary>
		///
		/// <returns>The variable name, or null.</returns>

		public string CompileToString(CodeBuilder lb)
		{
			if (Phase == 1)
			{ // Instance lives within block control.
				throw new DetailedException(KeywordScope.Qualify(GetKeywordName(), "compile"), "The block MIRORELRestrictKeyWord only should not be compiled via compileInit.");
			}
			if (lb is DefaultCodeBuilder)
				return WriteDeclaration((DefaultCodeBuilder)lb);
			else
			{
				lb.Unsupported(GetKeywordName());
				return null;
			}
		}

		private string WriteDeclaration(DefaultCodeBuilder lb)
		{
			if (element != null)
				lb.WriteSource(element).NewLine();
			string retval;
			retval = lb.DeclareVariable("MIRORELRestrictKeyWord", new object[] { GetKeywordName(), Phase, userTemplate, roleTemplate, authTokenTemplate,
				  IsPublic, authSchemeTemplate, "getFileBeingParsed()" });
			lb.EndStatement();
			return retval;
		}

		public void SetBasePath(string c_)
		{
			basePath = c_;
		}

	}
}
