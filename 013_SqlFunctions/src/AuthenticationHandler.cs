/*
 * Runs one authentication request. Build first derives an account name from the url when none is
 * given, then picks a command by auth scheme and passes it to CallWithOptions, with this handler
 * as the IRowVisitor. Visit passes each row to the authResult item made at the start of Build.
 * WriteResult then moves authResult's uM() and dZ() values onto the context's input item. For
 * PRIVATEKEY, CreateJwtToken builds a token from the private key parameters, and the token is
 * stored as "jwt_token" before the same command used for PASSWORD runs. Any unknown scheme throws
 * before anything is written.
 */
using System;
using System.Data.CData.Snowflake;
using System.Windows.Forms;
using System.Net.Sockets;
using System.IO.Ports;
using System.Transactions;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using EvdeFen.Sql;
using EvdeFen.Sql.Data;

namespace SqlFunctions {
    internal class AuthenticationHandler : SnowflakeRequestHandler, IQueryBuilder, IRowVisitor {
    	/// <summary>
    	/// Created in Build before any command call. Visit writes into it, and WriteResult reads it
    	/// once the command call has returned.
    	/// </summary>
    	private ResultRow authResult;
    	public virtual String GetName() {
    		String name = null;
    		return name;
    	}
    	public virtual void Build(ISchemaEditor editor) {
    		this.Initialize(editor);
    		// Must exist before CallWithOptions, because Visit hands rows to it.
    		this.authResult = ((ResultRow)this.Context.CreateReadOnlyItem());
    		this.authResult.uu((Boolean)true);
    		String url = editor.GetMetadataValue("url");
    		String account = editor.GetMetadataValue("account");
    		if ((!Utilities.IsNullOrEmpty(url) && Utilities.IsNullOrEmpty(account))) {
    			Int32 schemeEnd = url.IndexOf("://");
    			Int32 firstDot = url.IndexOf(".");
    			if ((schemeEnd > 0 && firstDot > schemeEnd)) {
    				account = StringSlicer.g(url, (schemeEnd + 3), firstDot);
    				// The local account also feeds CreateJwtToken below, so this block has to stay
    				// ahead of the scheme dispatch.
    				if ((!Utilities.IsNullOrEmpty(account))) {
    					this.Parameters.Tn("account", account);
    				}
    			}
    		}
    		String authScheme = this.Parameters.uT("");
    		// Scheme names are compared case-insensitively, so "password" takes this branch too.
    		if ((Utilities.EqualsIgnoreCase(authScheme, "PASSWORD"))) {
    			this.Context.CallWithOptions(((IQueryBuilder)new Aoz()), this.Parameters, ((IRowVisitor)this));
    		}
    		else {
    			if ((Utilities.EqualsIgnoreCase(authScheme, "OKTA"))) {
    				this.Context.CallWithOptions(((IQueryBuilder)new AoV()), this.Parameters, ((IRowVisitor)this));
    			}
    			else {
    				// The token is stored before Aoz runs because the same parameters object is
    				// handed to CallWithOptions.
    				if ((Utilities.EqualsIgnoreCase(authScheme, "PRIVATEKEY"))) {
    					String token = this.CreateJwtToken(account, this.Parameters.uT("user"));
    					this.Parameters.Tn("jwt_token", token);
    					this.Context.CallWithOptions(((IQueryBuilder)new Aoz()), this.Parameters, ((IRowVisitor)this));
    				}
    				else {
    					// Any scheme other than the three above ends here, so WriteResult is not
    					// reached.
    					throw new DetailedException("CoreException", "Not Implemented");
    				}
    			}
    		}
    		this.WriteResult();
    	}
    	/// <summary>
    	/// Every row is handed to authResult.ud, so all rows go to the one item that WriteResult
    	/// later reads.
    	/// </summary>
    	public virtual void Visit(ResultRow row) {
    		this.authResult.ud(row);
    	}
    	/// <summary>
    	/// Sets uu(true) on the context's input item and passes authResult's uM() and dZ() to its
    	/// uG and uP. It then calls CountRows once per Build.
    	/// </summary>
    	private void WriteResult() {
    		ResultRow output = ((ResultRow)this.Context.GetInputItem());
    		output.uu((Boolean)true);
    		output.uG(this.authResult.uM());
    		output.uP(this.authResult.dZ());
    		this.Context.CountRows();
    	}
    	/// <summary>
    	/// Any failure here is rethrown as a DetailedException with "CoreException" and the
    	/// original message. That includes a null account or user reaching ToUpper.
    	/// </summary>
    	private String CreateJwtToken(String account, String user) {
    		String keyType;
    		String privateKey;
    		String keyPassword;
    		Certificate certificate;
    		All publicKey;
    		String fingerprint;
    		String subject;
    		String issuer;
    		try {
    			keyType = this.Parameters.uT("privatekeytype");
    			privateKey = this.Parameters.uT("privatekey");
    			keyPassword = this.Parameters.uT("privatekeypassword");
    			APU jwt = new APU();
    			jwt.W(keyType);
    			jwt.y(privateKey);
    			jwt.N(keyPassword);
    			// The Certificate gets the key store type GetKeyStoreType returns for keyType, the
    			// same private key and password given to jwt, and "*".
    			certificate = new Certificate(Utilities.GetKeyStoreType(keyType), privateKey, keyPassword, "*");
    			publicKey = certificate.MK();
    			// fingerprint is the Base64 text of CryptoHelper.r with "SHA256" over bv() of the
    			// key from MK(). It becomes the last part of issuer.
    			fingerprint = Utilities.EncodeBase64Bytes(CryptoHelper.r("SHA256", publicKey.bv()));
    			String[] subjectArgs = {account.ToUpper(), user.ToUpper()};
    			// Account and user are upper-cased. Example: "myacct" and "jdoe" give subject
    			// "MYACCT.JDOE" and issuer "MYACCT.JDOE.SHA256:" followed by fingerprint.
    			subject = Utilities.FormatWithArgs("{0}.{1}", subjectArgs);
    			String[] issuerArgs = {account.ToUpper(), user.ToUpper(), fingerprint};
    			issuer = Utilities.FormatWithArgs("{0}.{1}.SHA256:{2}", issuerArgs);
    			jwt.r("RS256");
    			jwt.c(issuer);
    			jwt.p(subject);
    			jwt.I("*");
    			String token = APF.J(jwt);
    			return token;
    		}
    		catch (Exception ex) {
    			throw new DetailedException("CoreException", Utilities.GetExceptionMessage(ex));
    		}
    	}
    }
}
