/*
 * Builds the text of a table schema script and hands it, with an output file name, to
 * StringUtil.c. Apply resolves the file name and title from script parameters, then runs a
 * SysTableColumnsQuery with this writer as the row handler. Register turns each returned row into
 * a ColumnInfo2 and raises the matching maxima in a ColumnWidths instance. Once all rows are in,
 * Apply writes one padded attr element per column so the attributes line up, followed by index and
 * type settings and the GET, POST, MERGE and DELETE script blocks. The columns list and widths are
 * instance state that Register fills and Apply reads.
 */
using System;
using System.Data;
using System.Collections.Generic;
namespace SqlFunctions {

	internal class SchemaWriter: CommandBase, ITextSource, IRowHandler {
	
        // List of columns
		
		private GrowList<ColumnInfo2> columns = new GrowList<ColumnInfo2> ();
	
        // measure columns

		private ColumnWidths widths = new ColumnWidths ();
		
		/// <summary>
		/// Starts from the SchemaName parameter in Apply; Register replaces it with the first row's
		/// BaseSchemaName when StringUtil.Xh holds for it, and the older-version branch writes it
		/// as es_index.
		/// </summary>
		private string schemaName = "";
	
		/// <summary>
		/// Runs the whole generation in order: resolve the path, collect the columns, check that at
		/// least one was found, render the text, add table settings, check the operation flag, then
		/// store the text and report the result.
		/// </summary>
		public void Apply (IScriptContext context)            
		{
			// Base setup for this command.
            o (context);
			
			schemaName = d.GetValue ("SchemaName");
			string tableName = d.GetValue("TableName");
			string fileName = d.GetValue("FileName");
			string title = tableName;
			
			// When StringUtil.Xh holds for FileName, the path comes from FileLocation or else from
			// cja.uI(), and a LogException is thrown if neither is usable. For a location that
			// StringUtil.sR leaves as C:\out and table orders, the result is C:\out\orders.rsd.
			if (StringUtil.Xh(fileName)) {
				if (!StringUtil.Xh(d.GetValue("FileLocation"))) {
					fileName = StringUtil.sR(d.GetValue("FileLocation"), "");
				} else if (!StringUtil.Xh(cja.uI())) {
					fileName = StringUtil.sR(cja.uI(), "");
				} else {
					throw new LogException("ElasticsearchCreateSchema", "You must set the FileLocation parameter for the schema file to be generated.");
				}
				// Adds a backslash when the location lacks one, so the table name becomes a file
				// inside that folder rather than being joined to the folder's last name.
				if (!fileName.EndsWith("\\")) {
					fileName += "\\";
				}
				fileName = fileName + tableName + ".rsd";
			} else {
		        try{
				    // Bounds the title by the position after the last backslash and the position
				    // of the last dot. If this call throws, title keeps the table name.
				    title = StringUtil2.U(fileName,(fileName.LastIndexOf('\\')+1),(fileName.LastIndexOf('.')));

			    } catch (System.Exception ex) {
			    }
			}
			
			// The schema and table values are stored under the names the column query reads before
			// it is started.
			d.SetValue("schema",schemaName);
			d.SetValue("table",tableName);
			
			// Passes this writer as the IRowHandler, whose handler method is Register. Register
			// fills columns and widths, which the count check and the rendering loop below depend
			// on.
			context.CallWithCallback(new SysTableColumnsQuery(), d, this);
			
			if (columns.I() == 0) {
			    throw new LogException("ElasticsearchCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the Schema and TableName values are correct.");
			}
			
            SqlTextBuilder sb = new SqlTextBuilder();
            
            string desc = "Generated schema file.";
            sb.Ym("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\n\n");
            sb.Ym("  <!-- See Column Definitions to specify column behavior and use XPaths to extract column values from JSON. -->\n");
			sb.Ym("  <api:info title=\"" + title + "\" desc=\"" + desc+ "\" other:version=\"20\">\n");
			sb.Ym("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");
			// Each column's attributes are collected in tgt and then appended whole to sb. The
			// padding in each column keeps the same attribute at the same offset on every line.
			for (int i = 0; i < columns.I(); i++) {
			    ColumnInfo2 column = columns.W(i);
			    SqlTextBuilder tgt = new SqlTextBuilder();

			    tgt.Ym("    <attr " + Pad("name", StringUtil.oa(column.ColumnName, false, true), widths.NameWidth));
				tgt.Ym(" " + Pad("xs:type", column.DataType, widths.TypeWidth));
				// readonly="true" is followed by a space because it is one character shorter than
				// readonly="false", so both branches give the same length. The analyzed,
				// searchable, flattenedArray and isDocMetadata flags below follow the same rule.
				if (column.IsReadOnly) {
				    tgt.Ym(" readonly=\"true\" ");
				}
				else {
				    tgt.Ym(" readonly=\"false\"");
				}
				String tgtype = "";
				String dtn = column.DataType;
				// The sizes are looked up by type code alone, with null for the three optional
				// arguments.
				int[] ch = SqlSchemaHelper.GetColumnSizes (cja, SqlSchemaHelper.GetDataTypeCode(dtn), null, null, null, false);
				if (dtn.Equals ("string")) {
				    tgtype = DataConnectionHelper.RenderSizeAttributes(SqlSchemaHelper.GetDataTypeCode(dtn), ch[0], ch[1],ch[2]);
				} else if ("int".Equals(dtn) || "double".Equals(dtn) || "decimal".Equals(dtn)) {
				    // For int, double and decimal, the first size argument is ch[0] plus two and
				    // the second is ch[0]. If ch[0] is 10, this passes 12 and 10. Other types pass
				    // ch[0] and ch[1] unchanged.
				    tgtype = DataConnectionHelper.RenderSizeAttributes(SqlSchemaHelper.GetDataTypeCode(dtn), ch[0]+2, ch[0],ch[2]);
				} else {
				    tgtype = DataConnectionHelper.RenderSizeAttributes(SqlSchemaHelper.GetDataTypeCode(dtn), ch[0], ch[1],ch[2]);
				}
				tgt.Ym(tgtype);
				
				// A non-key column gets spaces in place of the key attribute so that later
				// attributes stay aligned.
				if (column.IsKey) {
				    tgt.Ym(" key=\"true\"");
				}
				else {
				    tgt.Ym("           ");
				}
				
			    // An absent optional attribute is filled with blanks only if some other column has
			    // it. The constant equals the attribute name plus =, plus two quotes:
			    // references="" is 13 characters, so 13 + ReferencesWidth blanks take its full
			    // slot. The same rule gives 14, 20, 20, 15, 21, 18, 19 and 19 for the attributes
			    // that follow.
			    if (!StringUtil.Xh(column.References)) {
    				tgt.Ym(" " + Pad("references", column.References, widths.ReferencesWidth));
			    } else {
			        if (widths.ReferencesWidth > 0){
    				    tgt.Ym(" " + Pad("","",13+widths.ReferencesWidth));
			        }
			    }

			    if (!StringUtil.Xh (column.XPath)) {
	                    tgt.Ym (" " + Pad ("other:xPath", column.XPath, widths.XPathWidth));
	    		} else {
	    		    if (widths.XPathWidth > 0) {
            				tgt.Ym(" " + Pad ("","",14+widths.XPathWidth));
	    		    }
	    		}
	    		if (!StringUtil.Xh (column.ValueFormat)) {
    					tgt.Ym (" " + Pad ("other:valueFormat", column.ValueFormat, widths.ValueFormatWidth));
    	    	} else {
    	    	    if (widths.ValueFormatWidth> 0) {
            				tgt.Ym (" " + Pad ("","",20+widths.ValueFormatWidth));
    	    	    }
    	    	}

    	    	if(!StringUtil.Xh(column.SourceField)) {
    			    tgt.Ym (" " + Pad ("other:sourceField", column.SourceField, widths.SourceFieldWidth));
    			} else {
    	    	    if (widths.SourceFieldWidth > 0) {
            				tgt.Ym (" " + Pad ("","",20+widths.SourceFieldWidth));
    	    	    }

    			}

    			if (!StringUtil.Xh(column.EsType)) {
    					tgt.Ym (" " + Pad ("other:estype", column.EsType, widths.EsTypeWidth));
    			} else {
    	    	    if (widths.EsTypeWidth > 0) {
            				tgt.Ym (" " + Pad ("","",15+widths.EsTypeWidth));
    	    	    }

    			}
    			if (column.Analyzed) {
    			    tgt.Ym(" other:analyzed=\"true\" ");
    			}
    			else {
    			    tgt.Ym(" other:analyzed=\"false\"");
    			}
    			if (column.Searchable) {
    			    tgt.Ym(" other:searchable=\"true\" ");
    			}
    			else {
    			    tgt.Ym(" other:searchable=\"false\"");
    			}
    			if (column.FlattenedArray) {
    			    tgt.Ym(" other:flattenedArray=\"true\" ");
    			}
    			else {
    			    tgt.Ym(" other:flattenedArray=\"false\"");
    			}
    			if (!StringUtil.Xh(column.ServerFormat)) {
    					tgt.Ym (" " + Pad ("other:serverFormat", column.ServerFormat, widths.ServerFormatWidth));
    			} else {
    	    	    if (widths.ServerFormatWidth > 0) {
            				tgt.Ym (" " + Pad ("","",21+widths.ServerFormatWidth));
    	    	    }
    			}
    			if (!StringUtil.Xh(column.ArrayType)) {
    					tgt.Ym (" " + Pad ("other:arrayType", column.ArrayType, widths.ArrayTypeWidth));
    			} else {
    	    	    if (widths.ArrayTypeWidth > 0) {
            				tgt.Ym (" " + Pad ("","",18+widths.ArrayTypeWidth));
    	    	    }
    			}
    			if (column.IsDocMetadata) {
    			    tgt.Ym(" other:isDocMetadata=\"true\" ");
    			}
    			else {
    			    tgt.Ym(" other:isDocMetadata=\"false\"");
    			}
    			if (!StringUtil.Xh(column.FieldNames)) {
    					tgt.Ym (" " + Pad ("other:fieldNames", column.FieldNames, widths.FieldNamesWidth));
    			} else {
    	    	    if (widths.FieldNamesWidth > 0) {
            				tgt.Ym (" " + Pad ("","",19+widths.FieldNamesWidth));
    	    	    }
    			}
    			if (!StringUtil.Xh(column.FieldTypes)) {
    					tgt.Ym (" " + Pad ("other:fieldTypes", column.FieldTypes, widths.FieldTypesWidth));
    			} else {
    	    	    if (widths.FieldTypesWidth > 0) {
            				tgt.Ym (" " + Pad ("","",19+widths.FieldTypesWidth));
    	    	    }
    			}
    			tgt.Ym(" />\n");
    			sb.Ym(tgt.ToString());

		    }
			sb.Ym("\n");
			// The rows@next input is written into every schema whatever columns were found.
			sb.Ym("    <input name=\"rows@next\" desc=\"Internal attribute used for paging through data.\"  />\n");
			sb.Ym("  </api:info>\n\n");

			EvdeFen.Sql.TableInfo ti = null;
						
			// A table name with a dot after its first character takes its TableInfo from this.p,
			// and only es_index is written from it.
			if (tableName.IndexOf('.') > 0) {
				ti = this.p(tableName);
									
				sb.Ym("  <api:set attr=\"es_index\" value=\"" + ti.GetExtraInfo("es_index") + "\" />\n");
			} else {
					
			    // When B is at least ElasticsearchConnection2.Version6, es_index comes from the
			    // table's extra info, or from the table name if that fails the StringUtil.Xh test.
			    // Any exception from the lookup is caught, so ti may still be null afterwards.
			    if (this.B >= ElasticsearchConnection2.Version6) {
    				try {
    					ti = DataConnectionHelper.ListTableInfo(cja, null, schemaName, tableName, true, false);
    					if (!StringUtil.Xh(ti.GetExtraInfo("es_index"))) {
    						sb.Ym("  <api:set attr=\"es_index\" value=\"" + ti.GetExtraInfo("es_index") + "\" />\n");
    					} else if (!StringUtil.Xh(tableName)) {
    						sb.Ym("  <api:set attr=\"es_index\" value=\"" + tableName + "\" />\n");
    					}
    					// es_type is written only for tables whose type is not VIEW and that have
    					// an es_type value.
    					if (!ti.GetTableType().ToUpper().Equals("VIEW") &&  (!StringUtil.Xh(ti.GetExtraInfo("es_type")))) {
    							sb.Ym("  <api:set attr=\"es_type\" value=\"" + ti.GetExtraInfo("es_type") + "\" />\n");
    					}
    				} catch (System.Exception ex) {

    				}
    			} else { 
    				// In this branch ti stays null, so the data model block below is skipped and
    				// only the schema and table names are written.
    				if (!StringUtil.Xh (schemaName)) {
    					sb.Ym ("  <api:set attr=\"es_index\" value=\"" + schemaName + "\" />\n");
    				}
    				if (!StringUtil.Xh (tableName)) {
    					sb.Ym ("  <api:set attr=\"es_type\" value=\"" + tableName + "\" />\n");
    				}
    			}
			}

			sb.Ym("\n");

			// Of the data model values, only FLATTENEDDOCUMENTS and RELATIONAL produce a DataModel
			// setting. The JSONPath and parent table settings are written only when present.
			if (ti != null) {
				string ji = StringUtil.sR(ti.GetExtraInfo("datamodel"), "DOCUMENT");
				if (ji.Equals("FLATTENEDDOCUMENTS") || ji.Equals("RELATIONAL")) {
					sb.Ym("  <api:set attr=\"DataModel\" value=\"" + ji + "\" />\n");
				}
				if (!StringUtil.Xh(ti.GetExtraInfo("jsonpath"))) {
					sb.Ym("  <api:set attr=\"JSONPath\" value=\"" + ti.GetExtraInfo("jsonpath") + "\" />\n");
				}
				if (!StringUtil.Xh(ti.GetExtraInfo("parenttablename"))) {
					sb.Ym("  <api:set attr=\"ParentTableName\" value=\"" + ti.GetExtraInfo("parenttablename") + "\" />\n");
				}
				if (!StringUtil.Xh(ti.GetExtraInfo("parenttablepath"))) {
					sb.Ym("  <api:set attr=\"ParentTablePath\" value=\"" + ti.GetExtraInfo("parenttablepath") + "\" />\n");
				}
				sb.Ym("\n");
			}
			
			// GET calls the select operation, while POST, MERGE and DELETE all call the same
			// modify operation.
			sb.Ym("  <api:script method=\"GET\">\n");
			sb.Ym("    <api:call op=\"elasticsearchadoSelect\">\n" );
			sb.Ym("      <api:push/>\n");
			sb.Ym("    </api:call>\n");
			sb.Ym("  </api:script>\n\n");

			sb.Ym("  <api:script method=\"POST\">\n");
			sb.Ym("    <api:call op=\"elasticsearchadoModify\">\n" );
			sb.Ym("      <api:push/>\n");
			sb.Ym("    </api:call>\n");
			sb.Ym("  </api:script>\n\n");

			sb.Ym("  <api:script method=\"MERGE\">\n");
			sb.Ym("    <api:call op=\"elasticsearchadoModify\">\n" );
			sb.Ym("      <api:push/>\n");
			sb.Ym("    </api:call>\n");
			sb.Ym("  </api:script>\n\n");
			
			sb.Ym("  <api:script method=\"DELETE\">\n");
			sb.Ym("    <api:call op=\"elasticsearchadoModify\">\n" );
			sb.Ym("      <api:push/>\n");
			sb.Ym("    </api:call>\n");
			sb.Ym("  </api:script>\n\n");
			
			sb.Ym("</api:script>");

            // The file name is rebuilt from three pieces: the text before the last occurrence of
            // the token from StringUtil.p, that token, and StringUtil.v of the original name.
            String orig = fileName;
			try {
			    String lastToken = StringUtil.p(fileName);
			    int tPos = fileName.LastIndexOf(lastToken);
			    String tgtd = StringUtil2.U(fileName, 0, tPos);
			    fileName = tgtd + lastToken + StringUtil.v(orig);
            	// If cja.XP reports that the create-schema flag is not set, the error from
            	// ErrorFactory.o is thrown. The catch below handles only System.IO.IOException.
            	if (!cja.XP(OperationFlags.CreateSchemaFlag)) {
            		throw ErrorFactory.o("Create Schema operation", "The provider does not allow the \"{0}\" operation.", "Create Schema operation");
            	}
			}
			catch (System.IO.IOException ex) {
			}

            // After the text is handed to StringUtil.c, the context gets result Success and a
            // titled message naming the file.
            StringUtil.c(context, sb.ToString(), fileName, false);
            context.SetItemValue("result", "Success");
            context.PushTitled("Schema: " + title + ".rsd", "The schema " + fileName + " was created.");
		}
		
		/// <summary>
		/// Writes name="value" when name is not empty, then pads with spaces until the value part
		/// reaches width. Pad("name", "id", 5) gives name="id" followed by three spaces. With an
		/// empty name and value, it returns width spaces.
		/// </summary>
		private string Pad(string name, string value, int width)
		{
			int i;
			string result;
			SqlTextBuilder buf = new SqlTextBuilder();
			
			if (name.Length > 0) {
			    buf.Ym(name + "=\"" + value + "\"");
			}
			// A value as long as or longer than width gets no padding.
			for (i = value.Length; i < width; i ++) {
			    buf.Ym(" ");
		    }
		    result = buf.ToString();
		    return result;
		}
	    
        /// <summary>
        /// Returns the text of a newly created SqlTextBuilder, separate from the columns gathered
        /// by Register.
        /// </summary>
        public string GetText()
		{
            SqlTextBuilder sb = new SqlTextBuilder();
            
            string js = sb.ToString();
            return js;
	    }
    	
		// Metadata
		
		public void Register(IValueNode row)
		{

		    // Only the first row that arrives while schemaName passes the StringUtil.Xh test sets
		    // the schema name.
		    if (StringUtil.Xh(schemaName)) {
			    schemaName = row.GetValue("BaseSchemaName");
		    }
		    
		    ColumnInfo2 column = new ColumnInfo2();

			column.ColumnName = row.GetValue("ColumnName");
			
			column.DataType = row.GetValue("DataTypeName");
			// The second argument to StringUtil.su is true for analyzed and searchable and false
			// for the other flags.
			column.IsReadOnly = StringUtil.su(row.GetValue("IsReadOnly"), false);
			column.IsKey = StringUtil.su(row.GetValue("IsKey"), false);
			column.References = row.GetValue("References");
			column.XPath = row.GetValue("other:xPath");
			column.ValueFormat = row.GetValue("other:valueFormat");
			column.SourceField = row.GetValue("other:sourceField");
			column.EsType = row.GetValue("other:estype");
			column.Analyzed = StringUtil.su(row.GetValue("other:analyzed"),true);
			column.Searchable = StringUtil.su(row.GetValue("other:searchable"),true);
			column.ServerFormat = row.GetValue("other:serverFormat");
			column.ArrayType = row.GetValue("other:arrayType");
			column.FlattenedArray = StringUtil.su(row.GetValue("other:flattenedarray"), false);
			column.FieldNames = row.GetValue("other:fieldNames");
			column.FieldTypes = row.GetValue ("other:fieldTypes");
			column.IsDocMetadata = StringUtil.su (row.GetValue ("other:isDocMetadata"), false);

			// store the max length measurements  

			if (column.ColumnName != null && column.ColumnName.Length > widths.NameWidth) {
					widths.NameWidth = column.ColumnName.Length;
			}

			// Each width keeps the longest non-null value seen so far for its attribute. For names
			// id and customer_name, NameWidth ends at 13. A width left at 0 tells Apply to emit no
			// blanks for that attribute.
			if (column.DataType != null && column.DataType.Length > widths.TypeWidth) {
					widths.TypeWidth = column.DataType.Length;
			}

			if (column.References != null && column.References.Length > widths.ReferencesWidth) {
					widths.ReferencesWidth = column.References.Length;
			}

			if (column.XPath != null && column.XPath.Length > widths.XPathWidth) {
					widths.XPathWidth = column.XPath.Length;
			}

			if (column.ValueFormat != null && column.ValueFormat.Length > widths.ValueFormatWidth) {
					widths.ValueFormatWidth = column.ValueFormat.Length;
			}

			if (column.SourceField != null && column.SourceField.Length > widths.SourceFieldWidth) {
					widths.SourceFieldWidth = column.SourceField.Length;
			}

			if (column.EsType != null && column.EsType.Length > widths.EsTypeWidth) {
					widths.EsTypeWidth = column.EsType.Length;
			}

			if (column.ServerFormat != null && column.ServerFormat.Length > widths.ServerFormatWidth) {
					widths.ServerFormatWidth = column.ServerFormat.Length;
			}

			if (column.ArrayType != null && column.ArrayType.Length > widths.ArrayTypeWidth) {
					widths.ArrayTypeWidth = column.ArrayType.Length;
			}
			if (column.FieldNames != null && column.FieldNames.Length > widths.FieldNamesWidth) {
					widths.FieldNamesWidth = column.FieldNames.Length;
			}

			if (column.FieldTypes != null && column.FieldTypes.Length > widths.FieldTypesWidth) {
					widths.FieldTypesWidth = column.FieldTypes.Length;
			}
			
			// Columns are kept in arrival order, which is the order Apply writes the attr
			// elements.
			columns.Add(column);

		}

	}

	/// <summary>
	/// Holds one column's metadata as read by Register. Strings start empty and flags start false
	/// until a row sets them.
	/// </summary>
	internal sealed class ColumnInfo2 {

        internal string ColumnName = "";
        internal string DataType = "";
        internal bool IsKey = false;
        internal bool IsReadOnly = false;
        internal string References = "";
        internal string XPath = "";
        internal string ValueFormat = "";
        internal string SourceField = "";
        internal string EsType = "";
        internal bool Analyzed = false;
        internal bool Searchable = false;
        internal string ServerFormat = "";
        internal string ArrayType = "";
        internal bool FlattenedArray = false;
        internal string FieldNames = "";
        internal string FieldTypes = "";
        internal bool IsDocMetadata = false;

	}
	
	/// <summary>
	/// Per-attribute maximum value lengths across all registered columns, each starting at 0. Apply
	/// uses them as padding targets.
	/// </summary>
	internal sealed class ColumnWidths {
			
        internal int NameWidth = 0;
        internal int TypeWidth = 0;
        internal int ReferencesWidth = 0;
        internal int XPathWidth = 0;
        internal int ValueFormatWidth = 0;
        internal int SourceFieldWidth = 0;
        internal int EsTypeWidth = 0;
        internal int ArrayTypeWidth = 0;
        internal int ServerFormatWidth = 0;
        internal int FieldNamesWidth = 0;
        internal int FieldTypesWidth = 0;

	}
		
	/// <summary>
	/// Carries a single string Value that starts null. Release does nothing.
	/// </summary>
	internal sealed class TextHolder: ICleanable {
	
        public void Release () {}

		public string Value = null;
		
	}
}
