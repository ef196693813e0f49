/*
 * Serves one combined, minified stylesheet picked by the "type" query value: "WebReports", with a
 * larger package list for mobile user agents, or "WebAdmin". Before the switch it scans the Css
 * folder and collects the base names of files that are not in a fixed exclusion list. GetCss
 * concatenates the package files in order, puts the escaped theme folder in place of
 * #ApplicationThemeFolder#, appends those extra files and strips comments and whitespace. The text
 * is UTF-8 encoded, gzipped when CanGZip allows, and sent as text/css. Any exception, including an
 * unknown type, gives a plain-text error body instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

using WebReports.Api.Common;

namespace WebReports.HttpResource {
	internal class CssResourceHttpHandler : IHttpHandler {
		
		/// <summary>
		/// Called for processing CSS passed in through context.
		/// </summary>
		/// <param name="context">Context.</param>
		public void ProcessRequest ( HttpContext context ) {
			HttpResponse response = context.Response;
			response.ContentEncoding = Encoding.UTF8;
			try {
				string cssType = context.Request.QueryString ["type"];
				string cssThemeName = context.Request.QueryString ["themeFolder"];
				string css = "";
				// Regex.IsMatch throws on a null user agent, so a request without one ends in the
				// catch block.
				bool isMobileBrowser = System.Text.RegularExpressions.Regex.IsMatch( HttpContext.Current.Request.UserAgent, "Mobile|iP(hone|od|ad)|Android|BlackBerry|IEMobile|Kindle|NetFront|Silk-Accelerated|(hpw|web)OS|Fennec|Minimo|Opera M(obi|ini)|Blazer|Dolfin|Dolphin|Skyfire|Zune", RegexOptions.IgnoreCase );

				//Add any projects here that are not part of the WebReports, WebAdmin and Wizard css packages to prevent duplicates
				string [] excludedFiles = {
					"Widget",
					"Splitter",
					"ToggleSwitch",
					"Dock",
					"Common",
					"DropDown",
					"Edits",
					"Components",
					"Grid",
					"PopupMenu",
					"Tab",
					"Toolbar",
					"ToolTip",
					"Tree",
					"Design",	
					"Dialog",
					"Main",
					"HtmlViewer",
					"Visualization",
					"CrossTab",
					"SimpleDesign",
					"ChainedDesign",
					"Maps",
					"DateTime",
					"Dashboard",
					"Canvas",
					"framework7",
					"framework7Overrides",
					"ChartWizard",
                    "MobileColorInput",
					"colourpicker",
                    "codemirror",
                    "CodeMirrorTheme",
					"Application",
					"Admin",
                    "Accordion",
                    "ListCtrl",
                    "ExpressView",
                    "RadialMenu",
                    "FormulaEditor",
                    "Tutorial"
				};

				List<string> customFiles = new List<string>();
				// MapPath(".") resolves against the folder of the current request, so the Css
				// folder is the one beside the handler's URL.
				DirectoryInfo customDir = new DirectoryInfo( PathInfo.RemoveCookielessSessionID( Path.Combine( context.Server.MapPath( "." ), "Css" ) ) );
				// A base name can be added twice, for example by Foo.css and Foo.min.css. A file
				// such as notes.txt adds "notes", which GetCss only reads if notes.css exists.
				foreach( FileInfo fi in customDir.GetFiles( "*.*" ) ){
					bool exists = true;
					// The base name is the text before the first dot, so "Grid.min.css"
					// compares as "Grid". A file name with no dot is taken whole as its
					// base name.
					int dotIndex = fi.Name.IndexOf( "." );
					string baseName = dotIndex < 0 ? fi.Name : fi.Name.Substring( 0, dotIndex );
					// The comparison is exact and case-sensitive, so grid.css is not excluded by
					// "Grid".
					foreach( string s in excludedFiles ) {
						if( s == baseName ) {
							exists = false;
						}
					}
					if( exists ) {
						customFiles.Add( baseName );
					}
				}


				// A null or unrecognised type falls to default, and its exception sends the
				// request to the catch block.
				switch ( cssType ) {
					case ( "WebReports" ): 
						if ( isMobileBrowser == true ) {
							// The mobile list adds framework7, framework7Overrides and
							// MobileColorInput to the desktop list. The order of a list is the
							// order of the rules in the output, and later rules win in the
							// cascade.
							css = GetCss( context, cssThemeName, new [] {
								"Widget",
								"Splitter",
								"ToggleSwitch",
								"Dock",
								"Common",
								"DropDown",
								"Edits",
								"Components",
								"Grid",
								"PopupMenu",
								"Tab",
								"Toolbar",
								"ToolTip",
								"Tree",
								"Design",	
								"Dialog",
								"Main",
								"HtmlViewer",
								"Visualization",
								"CrossTab",
								"SimpleDesign",
								"ChainedDesign",
								"Maps",
								"DateTime",
								"Dashboard",
								"Canvas",
								"framework7",
								"framework7Overrides",
								"ChartWizard",
                                "MobileColorInput",
                                "colourpicker",
                                "codemirror",
                                "CodeMirrorTheme",
                                "ExpressView",
                                "Accordion",
                                "ListCtrl",
                                "RadialMenu",
                                "FormulaEditor",
                                "Application",
                                "Tutorial"}, customFiles
							);
						} else {
							css = GetCss( context, cssThemeName, new [] {
								"Widget",
								"Splitter",
								"ToggleSwitch",
								"Dock",
								"Common",
								"DropDown",
								"Edits",
								"Components",
								"Grid",
								"PopupMenu",
								"Tab",
								"Toolbar",
								"ToolTip",
								"Tree",
								"Design",	
								"Dialog",
								"Main",
								"HtmlViewer",
								"Visualization",
								"CrossTab",
								"SimpleDesign",
								"ChainedDesign",
								"Maps",
								"DateTime",
								"Dashboard",
								"Canvas",
								"ChartWizard",
                                "colourpicker",
                                "codemirror",
                                "CodeMirrorTheme",
                                "ExpressView",
                                "Accordion",
                                "ListCtrl",
                                "RadialMenu",
                                "FormulaEditor",
                                "Application",
                                "Tutorial"}, customFiles
							);
						}
						break;
					case ( "WebAdmin" ): 
						css = GetCss( context, cssThemeName, new [] {
								"Splitter",
								"Common",
								"DropDown",
								"ToggleSwitch",
								"Edits",
								"Grid",
								"PopupMenu",
								"Tab",
								"Toolbar",
								"ToolTip",
								"Tree",
								"Dialog",	
								"Main",
								"Admin",
								"DateTime",
                                "codemirror",
                                "CodeMirrorTheme",
                                "FormulaEditor",
                                "Accordion",
                                "ListCtrl",
								"Application",
								"Components"}, customFiles
						);
						break;
					default:
						throw new Exception();
				}


				// Content-Length is set from the final array, so it counts compressed bytes when
				// gzip is used.
				byte [] data = Encoding.UTF8.GetBytes( css );

				if (CanGZip(context.Request))
				{
					data = Compress(data);
					response.AppendHeader("Content-Encoding", "gzip");
				}
				else
				{
					response.AppendHeader("Content-Encoding", "utf-8");
				}

				response.AppendHeader( "Content-Length", data.Length.ToString() );
				response.ContentType = "text/css";
				response.OutputStream.Write( data, 0, data.Length );
			}
			catch {
				response.ContentType = "text/plain";
				response.Write( "Error loading CSS; unable to continue properly" );
			}
			finally {
				response.Flush();
			}
		}

		/// <summary>
		/// Gets the an error string formatted for JavaScript
		/// </summary>
		/// <param name="errorMsg">Error message.</param>
		private string GetError(string errorMsg)
		{
			return string.Format("<script type='text/javascript'>alert('{0}');</script>", errorMsg);
		}

		/// <summary>
		/// Gets the specific CSS from the set of CSS
		/// </summary>
		private string GetCss( HttpContext context, string cssThemeName, string [] cssNames, List<string> customFiles ){
			StringBuilder output = new StringBuilder("");

			foreach ( string cssName in cssNames ) {
				string filePath = PathInfo.RemoveCookielessSessionID( context.Server.MapPath( string.Format( "Css/{0}.css", cssName ) ) );
				if ( File.Exists( filePath ) ) {
					
					string css = File.ReadAllText( filePath );
					output.Append( css );
				}
			}

			// A null or empty theme name comes back unchanged from EscapeCssValue.
			// StringBuilder.Replace treats a null replacement as removal.
			output.Replace( "#ApplicationThemeFolder#", EscapeCssValue( cssThemeName ) );

			foreach( string cf in customFiles ) {
				if( File.Exists( context.Server.MapPath( string.Format( "Css/{0}.css", cf ) ) ) ) {
				
					string css = File.ReadAllText( context.Server.MapPath( string.Format( "Css/{0}.css", cf ) ) );
					output.Append( css );
				}
			}

			// Newlines matching Environment.NewLine are removed first so that the comment pattern,
			// whose "." does not match a newline, can span what were several lines. Then runs of
			// whitespace collapse, comments go, and spaces around punctuation are dropped. For
			// example, "a {  color : red ; }" becomes "a { color : red ; }", then "a {color :red
			// ;}", then "a{color:red;}".
			return Regex.Replace(
						 Regex.Replace(
							Regex.Replace(
							 	Regex.Replace(
							 		output.ToString().Replace( Environment.NewLine, string.Empty ), @"\s{2,}", " "
								 ), @"/\*.*?\*/", string.Empty
							), @"([{};:!,])\s+", "$1"
						 ), @"\s+([{};:!,])", "$1"
					).Replace( "\t", string.Empty );
		}
		
		/// <summary>
		/// Escapes a value for insertion into a stylesheet using CSS hex escapes.
		/// </summary>
		private static string EscapeCssValue( string value ) {
			if ( string.IsNullOrEmpty( value ) ) {
				return value;
			}
			StringBuilder sb = new StringBuilder( value.Length );
			foreach ( char c in value ) {
				if ( ( c >= 'a' && c <= 'z' ) || ( c >= 'A' && c <= 'Z' ) || ( c >= '0' && c <= '9' ) ||
					c == '/' || c == '.' || c == '-' || c == '_' ||
					( c >= 0x80 && !char.IsWhiteSpace( c ) && !char.IsControl( c ) ) ) {
					sb.Append( c );
				} else {
					// A space (0x20) becomes "\000020" and a quote (0x27) becomes "\000027". Six
					// digits is the longest escape, so the character after it cannot be read as
					// part of it.
					sb.AppendFormat( "\\{0:x6}", (int)c );
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// This is a substring check, so any header naming gzip or deflate passes, and both are
		/// answered with gzip.
		/// </summary>
		public bool CanGZip(HttpRequest request)
		{
			string acceptEncoding = request.Headers["Accept-Encoding"];
			return !string.IsNullOrEmpty(acceptEncoding) && 
					(acceptEncoding.Contains("gzip") || 
					acceptEncoding.Contains("deflate"));
		}

		/// <summary>
		/// Close must run before ToArray so the gzip stream writes its final block and footer. The
		/// leaveOpen argument keeps compressStream open after that.
		/// </summary>
		public byte[] Compress(byte[] uncompressedBuffer)
		{
			using (MemoryStream compressStream = new MemoryStream())
			using (System.IO.Compression.GZipStream zipStream = new System.IO.Compression.GZipStream(compressStream, System.IO.Compression.CompressionMode.Compress, true))
			{
				zipStream.Write(uncompressedBuffer, 0, uncompressedBuffer.Length);
				zipStream.Close();
				return compressStream.ToArray();
			}
		}

		/// <summary>
		/// Returning false makes ASP.NET create a new handler for each request.
		/// </summary>
		public bool IsReusable {
			get {
				return false;
			}
		}
	}
}
