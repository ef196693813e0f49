/*
 * Turns script text into a tree of elements and runs it. ParseScript creates a ScriptParseContext
 * with this object as its event handler. It passes the wrapper open tag, optional prefix, script,
 * optional suffix and closing tag to _scanner.e in that order. The callbacks build statements as
 * elements close and turn character data into mirorel:print elements. Callback errors collect in
 * _script_info and become one LogException after the input is consumed; done then takes the root,
 * whose ScriptElement Run visits.
 */
using System;

namespace SqlFunctions
{
	internal sealed class ScriptRunner: IFolderEvents, IValueHolder {

		private PrintKeyword _parser;
		private string _script_info;
		private ElementNode prev_parent;
		private string _script_filename;
		private ScriptParseContext _scanner;

		public ElementNode rootElement=null;
		public ScriptElement scriptRoot=null;// the root script element

		private string _target_datav=null;
		public bool wrapScript=true;
		private SqlTextBuilder _evdefen = new SqlTextBuilder();
		private bool _evdefen_inited = false;
		private string _script_block_start = "";
		private bool _started=false;
		private string _sname=null;
		private string temp_Vn=null;
		private string temp_uri=null;
		private bool _script_scan=true; // If "true", expressions within any char data will be processed.


		public ScriptRunner(String target){
			if (target != null)
			{
				_script_filename = TextUtil2.mw(null, target);
				_target_datav= TextUtil2.S(_script_filename);
			}
			else {
				target = null;
			}
			prev_parent = null;
			_parser = null;
		}

		public ScriptRunner(String target, String target_datav){
			_script_filename = target;
			_target_datav = target_datav;
			prev_parent = null;
			_parser = null;
		}

		public ScriptElement GetRunInfo(){
			return scriptRoot;
		}

		public void Run(RequestContext context){
			try{
				// The two context.R calls bracket the visit; the finally makes the second run even
				// when Visit throws.
				if (_target_datav != null)
					context.R.d(_target_datav);

				if (scriptRoot != null)
					scriptRoot.Visit(context);
			}
			finally {
				if (_target_datav != null)
					context.R.x();
			}
		}

		private void _parse(String target){
			string charset = null;
			// The value held in charset is what ParseScript passes to the scanner as the script
			// text.
			if(TextUtil2.l(_sname))
				charset = TextUtil2.b(null, target, NullValues.A);
			else
				charset = TextUtil2.e((IScriptContext)null, target, _sname);

			ParseScript(this._target_datav, target, charset, null, null);
		}

		private void flushEvdeFen()
		{
			// Only the first line of pending text is emitted: when _evdefen.M reports "\n", the
			// text before it is kept, less a '\r' just before the newline; otherwise all of it is
			// kept. Example: "ab\r\ncd" emits "ab".
			int index= _evdefen.M("\n");
			string encStr=null;
			if(index!=-1){
				if(index>0 && _evdefen.d(index-1)=='\r')
					index--;
				encStr= StringUtil2.r(_evdefen,0, index);
			}
			else encStr=_evdefen.ToString();
			printEvdeFenOutput(encStr);
		}

		private void printEvdeFenOutput(string _char)
		{
			try {
				ElementNode parent = _scanner.chi;

				if (parent == null)
					return;

				// Text under the same enclosing element is added to one PrintKeyword; a new print
				// element is created on the first call or when the enclosing element changes.
				if(prev_parent!=parent || _parser == null)
				{ // the enclosing element has changed or this is the first call, create mirorel:print
					ElementNode print= new ElementNode(parent, "http://www.melmetro.com/ns?MirorelOps/v2/", "mirorel:print", "mirorel", "print",
													   new ValueList(), new ValueList(), -1, -1, _scanner, _scanner.chr);
					print.g.Ym(_char);
					StatementFactory.Create(print);

					parent.a(print);
					prev_parent = parent;
					_parser= (PrintKeyword) print.cgp;
				} else {
					// use parser created for the prev. char data
					_parser.AppendContent(_char);
				}

			} catch(LogException Fe){
				// Errors are recorded rather than thrown, so parsing goes on and ParseScript
				// reports them all together.
				_script_info += "Code: " + Fe.GetSource() + "\nMessage: " + ExceptionFormatter.T(Fe) + "\n";
			}
		}

		public void AppendText(String _char)
		{
			// Text is ignored while scanning is off, which OnElementStart sets for elements
			// matched by ElementRules.c.
			if(!(_script_scan && _char != null && _char.Length != 0)){
				return;
			}
			_evdefen.Ym(_char);
			printEvdeFenOutput(_evdefen.ToString());
			_evdefen_inited = true;
			_evdefen.C(0);
		}

		public void OnComment(String _char)
		{}

		public void OnElementEnd(String _name, String _newprefix, String _uri, bool _isattr)
		{
			// Pending text is emitted before scanning is re-enabled and before the closing
			// element's statement is built.
			if(_evdefen_inited && _script_scan)
				flushEvdeFen();

			_script_scan=true;
			_evdefen.C(0);
			_evdefen_inited = false;

			ElementNode parent = _scanner.chi;
			try
			{
				// Clearing _parser makes the next text after this end tag start a new print
				// element.
				StatementFactory.Create(parent);
				if(_parser != null)
					_parser=null;
			}
			catch(LogException Ex)
			{
				_script_info+= Ex.GetSource() + " -- " + Ex.GetFullMessage() + " -- " + ExceptionFormatter.T(Ex) + "\n";
			}
		}

		public void OnDocumentStart(String _name)
		{ }

		public void OnError(int _line, String _uri)
		{ }

		public void OnAttributes(String name, String[] values)
		{ }

		public void OnProcessing(String _char)
		{ _evdefen.Ym(_char); }

		public void OnDeclaration(String _char)
		{
		// Declarations are kept as print elements wrapping the text in "<!" and ">"; empty text or
		// no current element adds nothing.
		if(_char == null || _char.Length == 0)
				return;
		ElementNode parent = _scanner.chi;
		if(parent == null)
                return;

        try
        {
        	ElementNode print= new ElementNode(parent, "http://www.melmetro.com/ns?MirorelOps/v2/", "mirorel:print", "mirorel", "print",
											   new ValueList(), new ValueList(),
											   -1, -1, _scanner, _scanner.chr);
			print.g.Ym("<!" + _char +">");
			StatementFactory.Create(print);
			parent.a(print);
		}
		catch(LogException Fe)
		{
			_script_info+= "Code: " + Fe.GetSource() + "\nMessage: " + ExceptionFormatter.T(Fe) + "\n";
		}

		_evdefen_inited = true;
		}

		public void OnWhitespace(String _char)//processing-instruction
		{
		// Works like OnDeclaration, but wraps the text in "<?" and "?>".
		if(_char == null || _char.Length == 0)
			return;

		ElementNode parent = _scanner.chi;
		if(parent == null)
            return;

        try
        {
          	ElementNode print= new ElementNode(parent, "http://www.melmetro.com/ns?MirorelOps/v2/", "mirorel:print", "mirorel", "print",
											   new ValueList(), new ValueList(),
											   -1, -1, _scanner, _scanner.chr);
			print.g.Ym("<?" + _char +"?>");
			StatementFactory.Create(print);
			parent.a(print);
		}
		catch(LogException Fe)
		{
			_script_info+= "Code: " + Fe.GetSource() + "\nMessage: " + ExceptionFormatter.T(Fe) + "\n";
		}

		_evdefen_inited = true;
		}

		public void OnEntity(String name, String value)
		{}

		public void OnElementStart(String _element, String _fc, String _uri, bool _empty)//ELEMENT
		{
		if(_evdefen_inited && _script_scan)
			flushEvdeFen();

		// Matching elements switch scanning off until the next end tag turns it back on.
		if(ElementRules.c.Matches(_fc))
		{
			_script_scan=false;
		}
		_evdefen.C(0);
		_evdefen_inited = false;
		}

		public void OnNamespace(string _uri, string _local)//NSURI
		{    }

		public bool ScriptFileExists(){
			if(_script_filename != null && !_script_filename.Equals(""))
			{
				IStorageFileSystem fio = new FileResolver(null);
				try {
					// Any exception from the check counts as the file not existing.
					return fio.Lm(_script_filename, "");
				}
				catch(System.Exception) {
					return false;
				}
			} else {
				return false;
			}
		}

		public void LoadScript() {
			if(_script_filename == null ||_script_filename.Equals(""))
	      		throw new LogException("mirorel:parse",  "The script filename should be specified.");

		 	if(!ScriptFileExists())
				throw new LogException("mirorel:parse", "The file '" + _script_filename + "' does not exist.");

	   	 	_parse(_script_filename);
		}

		public void ParseScript(String lib, String _flin, String _script, String _prevFun, String _postFun){
			try{
				_target_datav=lib;
				_scanner = new ScriptParseContext(this, this);

				_scanner.K(_started);
				_scanner.l(true);
				if(_flin==null)
					_flin="";

				_scanner.chu=_flin;
				_scanner.w=lib;

				KeywordDefinition.RegisterPrefixes(_scanner);
				this._script_info = "";
				this._script_block_start = _script;

				// With wrapScript set, the input is enclosed in a mirorel:script element declaring
				// both prefixes, so a script with several top-level elements still has one root.
				if(wrapScript)
		    		_scanner.e("<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?MirorelOps/v2/\" xmlns:MIROREL=\"http://www.melmetro.com/ns?MirorelOps/v2/\">");

				if(_prevFun!=null)
		    		_scanner.e(_prevFun);

		    	_scanner.chs= _scanner.chr - 1;
		    	_scanner.cht= _scanner.chp;
		    	_script_scan=true;

				_scanner.e(_script);
				if(_postFun!=null)
					_scanner.e(_postFun);
				if(wrapScript)
		   	 		_scanner.e("</mirorel:script>");

				// Callback errors are raised only after the whole input is consumed; this and
				// every other exception here is rewrapped by the catch below, with _script_info
				// prepended.
				if(!(_script_info.Equals("")))
					throw new LogException("mirorel:parse", "\n" + _script_info);

				done();
				if(GetRunInfo() == null)
					throw new LogException("mirorel:parse", "The MIRORELScript being parsed is not a well structured XML document.");
			}
			catch(System.Exception e)
			{
				throw new LogException("mirorel:parse", "\n" + _script_info + "\n "	+ ExceptionFormatter.T(e));
			}
		}

		private void done()
		{
			// After the ss call, the scanner's current element is taken as the root; a root whose
			// cgp is not a ScriptElement fails the cast, which the catch in ParseScript also
			// rewraps.
			_scanner.ss("/");
			rootElement = _scanner.chi; // current element is the root
			scriptRoot = (ScriptElement)rootElement.cgp;
		}
	}
}
