/*
 * Static helpers that turn parsed SQL pieces into BSON query parts through a BsonWriter:
 * conditions, IN lists, LIKE patterns as anchored regular expressions, projections, $size
 * expressions and group operators. Integer type codes decide both the element type written and how
 * a value is turned into text or an object. Column types come from connection metadata and fall
 * back to a default. WriteComparison is the main predicate builder. It sends IN and NOT IN to
 * WriteInList, equality, IS and LIKE to WriteValueCondition, and every other operator to a nested
 * operator subdocument named by GetComparisonOperator.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;


using EvdeFen;
using EvdeFen.Sql;

namespace MongoDbProvider {
	/// <summary>Helpers that translate SQL conditions, projections and aggregates into query documents.<para>(Kind: File, Scope: Internal)</para></summary>
	internal sealed class MongoQueryHelpers {
		/// <summary>Lookup column type.<para>(Kind: File, Scope: Internal)</para></summary>
		public static int ResolveColumnType (EvdeFen.Sql.IDataConnection c, string str_catalog, string table_name, string column_name, int default_type ) {
			EvdeFen.Sql.ColumnInfo col = null;
			if ( null != c ) {
				// Any failure while reading metadata is swallowed, so an error falls back to
				// default_type just as a missing column does.
				try {
					TableMetadata head = DataTypeMapper.T( c, null, str_catalog, table_name );
					col = head.Y( column_name ); // it can be null
				}
				catch ( Exception ) { }
			}
			if ( null != col ) {
				// A type name, when present, takes priority over the numeric data type.
				if ( null != col.GetDataTypeName() ) {
					return MetadataProviderBase.u( col.GetDataTypeName() );
				}
				else {
					return MetadataProviderBase.MapToSqlType( col.GetDataType() );
				}
			}
			else {
				return MetadataProviderBase.MapToSqlType( default_type ); // by default
			}
		}

		public static int MapColumnType ( EvdeFen.Sql.ColumnInfo ci ) {
			// When the numeric type is 16, the type name decides instead. A null column returns 2
			// directly, without mapping through MapToSqlType as ResolveColumnType does for its
			// default.
			if ( null != ci && 16 != ci.GetDataType() ) {
				return MetadataProviderBase.MapToSqlType( ci.GetDataType() );
			} else if ( null != ci ) {
				return MetadataProviderBase.u( ci.GetDataTypeName() );
			}
			else {
				return 2; // by default
			}
		}

		/// <summary>Resolves the type used to write the given value.<para>(Kind: File, Scope: Internal)</para></summary>
		public static int ResolveValueType ( int t, EvdeFen.Sql.SqlValue value, ObjectIdFormat l ) {
			int tt = t;
			// Only type 7 combined with the SQL_LITERAL format is reconsidered; every other type
			// is returned unchanged. A string value keeps type 7 only if it parses as an object
			// id; a non-string value takes its own mapped type.
			if ( 7 == t && ObjectIdFormat.SQL_LITERAL == l ) {
				if ( value.GetValueType() == SqlValueType.STRING ) {
					ObjectIdValue converter = ObjectIdValue.Parse ( value.GetValueAsString ( "" ), ObjectIdFormat.SQL_LITERAL );
					if ( null == converter ) { // Not convertible
						tt = 2; // Change the type to string
					}
				}
				else {
					tt = MetadataProviderBase.MapToSqlType ( value.GetDataType() );
				}
			}
			return tt;
		}

		/// <summary>Returns the operator name of a logical operator.<para>(Kind: Class member, Scope: Internal)</para></summary>
		public static string LogicalOperatorName ( EvdeFen.Sql.SqlLogicalOperator sLogicalOp ) {
			// Every operator other than And maps to $or.
			if ( EvdeFen.Sql.SqlLogicalOperator.And == sLogicalOp )
				return "$and";
			else
				return "$or";
		}

		private static string GetComparisonOperator (EvdeFen.Sql.ComparisonType opt) {
			// EQUAL and IS give an empty name because WriteComparison writes them as plain field
			// values. Operators not listed here also give an empty name.
			if ( ComparisonType.EQUAL == opt ) {
				return "";
			} else if ( ComparisonType.IS == opt ) {
				return "";
			} else if ( ComparisonType.NOT_EQUAL == opt ) {
				return "$ne";
			} else if ( ComparisonType.IS_NOT == opt ) {
				return "$ne";
			} else if ( ComparisonType.BIGGER == opt ) {
				return "$gt";
			} else if ( ComparisonType.SMALLER == opt ) {
				return "$lt";
			} else if ( ComparisonType.BIGGER_EQUAL == opt ) {
				return "$gte";
			} else if ( ComparisonType.SMALLER_EQUAL == opt ) {
				return "$lte";
			}
			return "";
		}
		/// <summary>Represents getValueAsString.<para>(Kind: Class member, Scope: Internal)</para></summary>
		public static string FormatValue ( EvdeFen.Sql.SqlValue val, int dtype, bool like ) {
			string ret = "";
			// Binary values take their bytes from a byte[] or a BinaryValue. Any other object
			// leaves an empty array, which is still passed to StringUtil.oj.
			if ( 5 == dtype ) {
				byte[] bytes = new byte[ 0 ];
				object obj = val.GetOriginalValue();
				if ( obj is byte[] ) {
					bytes = (byte[])(obj);
				} else if ( obj is BinaryValue ) {
					bytes = ((BinaryValue)(obj)).D();
				}
				ret = StringUtil.oj ( bytes );
			}
			else if ( 9 == dtype ) {
				object obj = val.GetOriginalValue();
				// A DateTimeValue is used directly. Any other value is read as a string, run
				// through the converter, and parsed as an ISO date.
				if ( obj is DateTimeValue ) {
					ret = ""+((DateTimeValue)(obj)).tH();
				}
				else {
					object parsed = BsonOptions.ValueConverter.T ( val.GetValueAsString("") , 6, 255 );
					ret = ""+BsonTimeConverter.ParseIsoDate ( (string)(BsonOptions.ValueConverter.IT ( parsed ))  );
				}
			}
			else if ( 17 == dtype ) {
				// Type 17 casts the original value straight to DateTimeValue, with no string
				// fallback.
				ret = ""+BsonTimeConverter.ToTimestamp ( (DateTimeValue)(val.GetOriginalValue()) );
			}
			else if ( 7 == dtype ) {
				string v = val.GetValueAsString("");
				// A string that parses as an object id is rewritten in HEX format; otherwise the
				// text passes through unchanged.
				ObjectIdValue pivot = ObjectIdValue.FromString ( v );
				if ( null != pivot ) {
					ret = pivot.Format( ObjectIdFormat.HEX );
				} else {
					ret = v;
				}
			}
			else {
				ret = val.GetValueAsString((string)null);
				if ( like ) {
					// For LIKE, the plain text is converted to a regular expression and returned
					// at once.
					return LikeToRegex ( ret );
				}
			}
			return ret;
		}

		/// <summary>Represents getObjectAsString.<para>(Kind: Class member, Scope: Internal)</para></summary>
		public static object ConvertValue ( object val, int dtype, bool like ) {
			// Object-returning counterpart of FormatValue. Binary values stay as raw bytes, type
			// 17 strings are parsed with ParseTimestamp, and any other date value that is not a
			// DateTimeValue is cast to string before ISO parsing.
			object ret = null;
			if ( 5 == dtype ) {
				byte[] bytes = new byte[ 0 ];
				object obj = val;
				if ( obj is byte[] ) {
					bytes = (byte[])(obj);
				} else if ( obj is BinaryValue ) {
					bytes = ((BinaryValue)(obj)).D();
				}
				ret = bytes;
			}
			else if ( 9 == dtype ) {
				if ( val is DateTimeValue ) {
					ret = ((DateTimeValue)(val)).tH();
				}
				else {
					ret = BsonTimeConverter.ParseIsoDate ( (string)(val) );
				}
			}
			else if ( 17 == dtype ) {
				ret = BsonTimeConverter.ParseTimestamp ( (string)(val ) );
			}
			else if ( 7 == dtype ) {
				ObjectIdValue pivot = ObjectIdValue.FromString ( (string)(val) );
				if ( null != pivot ) {
					ret = pivot.Format( ObjectIdFormat.HEX );
				} else {
					ret = val;
				}
			}
			else {
				if ( like ) {
					return LikeToRegex ( (string)(val) );
				}
				else {
					ret = val;
				}
			}
			return ret;
		}

		/// <summary>
		/// Builds an anchored pattern in which % becomes .* and _ becomes a dot, and regex
		/// metacharacters get a backslash. For example, "a%b_c." becomes "^a.*b.c\.$". A single
		/// backslash writes nothing and makes the next % or _ literal, so "50\%" becomes "^50%$".
		/// Metacharacters are escaped whether or not a backslash precedes them.
		/// </summary>
		private static string LikeToRegex(string str) {
			string tokens = "^$[].-+*?/()|{}";
			TextBuffer wr = new TextBuffer();
			wr.lz("^");
			bool flag = false;
			for(int i = 0; i < str.Length; ++i) {
				char c = str[i];
				if ( c == '\\' ) {
					flag = !flag;
					if ( !flag ) {
						wr.lz(c);
					}
				} else if ( tokens.IndexOf(c) > -1 ) {
					wr.lz("\\");
					wr.lz(c);
				} else if ( !flag && c == '%' ) {
					wr.lz(".*");
				} else if ( !flag && c == '_' ) {
					wr.lz(".");
				} else {
					wr.lz(c);
				}
				// Any character other than a backslash ends the escape, so a backslash affects
				// only the character right after it.
				if ( c != '\\' ) {
					flag = false;
				}
			}
			wr.lz("$");
			return wr.ToString();
		}

		public static void WriteNode ( ElementNode parent, BsonWriter writer ) {
			// Types 3 and 4 are written as containers and their children are written recursively.
			// Any other node becomes one element whose value is stringified, and a null value
			// becomes an empty string.
			if (parent.Type == 3 || parent.Type == 4) {
				writer.WriteStartElement ( parent.Name, (int)(parent.Type) );
				for ( int i = 0; i < parent.GetChildCount(); ++i ) {
					ElementNode child = parent.GetChild(i);
					MongoQueryHelpers.WriteNode ( child, writer );
				}
				writer.CloseElement();
			} else {
				writer.WriteStartElement ( parent.Name, (int)(parent.Type) );
				writer.SetValue( parent.Value + "" );
				writer.CloseElement();
			}
		}

		/// <summary>Bulding blocks of where predicates.<para>(Kind: Class member, Scope: Internal)</para></summary>
		public static void WriteComparison (string key_param, EvdeFen.Sql.ComparisonType opt, EvdeFen.Sql.SqlExpression expr, int dtype, BsonWriter jrw) {
			// NOT IN is written as {key: {$not: {$in: [...]}}} and IN as {key: {$in: [...]}}.
			// Either way the expression must be an SqlExpressionList.
			if ( ComparisonType.NOT_IN == opt ) {
				jrw.WriteStartElement ( key_param, 3);
					jrw.WriteStartElement ( "$not", 3 );
						MongoQueryHelpers.WriteInList ( ( (EvdeFen.Sql.SqlExpressionList)( expr ) ).GetExprList(), dtype, jrw ) ;
					jrw.CloseElement();
				jrw.CloseElement();
			} else if ( ComparisonType.IN == opt ) {
				jrw.WriteStartElement ( key_param, 3 );
					MongoQueryHelpers.WriteInList ( ( (EvdeFen.Sql.SqlExpressionList)( expr ) ).GetExprList(), dtype, jrw ) ;
				jrw.CloseElement();
			} else { // others
				// A null value is written with the null type
				EvdeFen.Sql.SqlValue v =  expr.Evaluate();
				// Null is detected either by the shared null instance or by a NULL value type, and
				// both switch the written type to 10.
				if ( (Object)v == EvdeFen.Sql.SqlValue.GetNullValueInstance() || EvdeFen.Sql.SqlValueType.NULL == v.GetValueType()) {
					dtype = 10;
				}
				if ( ComparisonType.LIKE == opt ) {
					// LIKE always writes the fixed type 11 and formats the value as a regex,
					// whatever the column type.
					MongoQueryHelpers.WriteValueCondition ( key_param, v, 11, true, jrw );
				}
				else if ( ComparisonType.EQUAL == opt ) {
					MongoQueryHelpers.WriteValueCondition ( key_param, v, dtype, false, jrw );
				}
				else if ( ComparisonType.IS == opt ) {
					MongoQueryHelpers.WriteValueCondition ( key_param, v, dtype, false, jrw );
				}
				else {
					string operator_token;
					// Any other operator produces {key: {op: value}}. When dtype is 4, the
					// operator element is written with no value.
					jrw.WriteStartElement ( key_param, 3 );
						operator_token = MongoQueryHelpers.GetComparisonOperator ( opt );
						jrw.WriteStartElement ( operator_token, dtype );
							if ( 4 != dtype ) {
								jrw.SetValue ( MongoQueryHelpers.FormatValue ( v, dtype, false ) );
							}
						jrw.CloseElement();
					jrw.CloseElement();
				}
			}
		}

		public static void WriteValueCondition(string left, EvdeFen.Sql.SqlValue value, int type, bool like, BsonWriter writer) {
			writer.WriteStartElement ( left, type );
				writer.SetValue( MongoQueryHelpers.FormatValue ( value, type, like ) );
			writer.CloseElement();
		}

		private static void WriteInList (EvdeFen.Sql.SqlExpression[] in_values, int dtype, BsonWriter jrw) {
			// Entries are keyed "0", "1" and so on, as BSON arrays require. A null entry is
			// written with type 10, but its text is still formatted with dtype.
			jrw.WriteStartElement ( "$in", 4);
			for ( int j=0; j < in_values.Length; j++ ) {
				EvdeFen.Sql.SqlExpression in_value  = in_values[ j ];
				EvdeFen.Sql.SqlValue value =  in_value.Evaluate();
				if ( value.GetValueType() != EvdeFen.Sql.SqlValueType.NULL ) {
					jrw.WriteStartElement ( j+"", dtype );
				} else {
					jrw.WriteStartElement ( j+"", 10 );
				}
				jrw.SetValue( MongoQueryHelpers.FormatValue ( value, dtype, false ) );
				jrw.CloseElement();
			}
			jrw.CloseElement();
		}

		// bulding blocks of project
		public static void WriteProjection ( BsonWriter writer, ItemList<ColumnEntry> rgsi ) {
			for (int i = 0; i < rgsi.MW(); ++i ) {
				ColumnEntry si = rgsi.sV(i);
				// Each column is written as name: "1", using the column's own data type for the
				// element.
				writer.WriteStartElement( si.Name, si.DataType );
				writer.SetValue("1");
				writer.CloseElement();
			}
		}
		// bulding blocks of match
		public static void WriteIdCondition (BsonWriter jrw, string key_param, string encoded_id) {
			// An _id key with a null id writes type 16 with value "0"; every other case writes
			// type 2 with encoded_id as the value.
			if ( StringUtil.eq ( "_id", key_param ) && null == encoded_id ) {
				jrw.WriteStartElement ( key_param, 16 ) ;
					jrw.SetValue ( "0" ) ;
				jrw.CloseElement () ;
			} else {
				jrw.WriteStartElement ( key_param, 2 ) ;
					jrw.SetValue ( encoded_id ) ;
				jrw.CloseElement () ;
			}
		}
		// bulding blocks of project
		public static void WriteArraySize ( BsonWriter jrw, string target_key, string source_key ) {
			// Always takes the plain $size form because multiple_allowed is passed as true.
			MongoQueryHelpers.WriteArraySizeFilter ( jrw, true, target_key, source_key );
		}

		// bulding blocks of project
		public static void WriteArraySizeFilter ( BsonWriter jrw, bool multiple_allowed, string target_key, string source_key ) {
			jrw.WriteStartElement ( target_key, 3 );
				if (multiple_allowed) {
					jrw.WriteStartElement ( "$size", 2 );
						jrw.SetValue ( source_key );
					jrw.CloseElement();
				} else {
					// Otherwise it counts only non-null elements: {target: {$size: {$filter:
					// {input: source, as: "element", cond: {$ne: ["$$element", null]}}}}}, where
					// the second $ne item is the empty type 10 element.
					jrw.WriteStartElement ( "$size", 3 );
						jrw.WriteStartElement ( "$filter", 3 );
							jrw.WriteStartElement ( "input", 2 );
								jrw.SetValue ( source_key );
							jrw.CloseElement();
							jrw.WriteStartElement ( "as", 2 );
								jrw.SetValue ( "element" );
							jrw.CloseElement();
							jrw.WriteStartElement ( "cond", 3 );
								jrw.WriteStartElement ( "$ne", 4 );
									jrw.WriteStartElement ( "0", 2 );
									jrw.SetValue ( "$$element" );
									jrw.CloseElement();
									jrw.WriteStartElement ( "1", 10 );
									jrw.CloseElement();
								jrw.CloseElement();
							jrw.CloseElement();
						jrw.CloseElement();
					jrw.CloseElement();
				}
			jrw.CloseElement();
		}

		public static void WriteFieldCondition ( BsonWriter jrw, string target_key, string source_key1, string source_key2 ) {
			// Produces {target: {key1: key2}}, with key2 written as type 2.
			MongoQueryHelpers.WriteOperatorCondition ( jrw, target_key, source_key1, 2, source_key2 );
		}

		public static void WriteOperatorCondition ( BsonWriter jrw, string target_key, string source_key1, int type, string source_key2 ) {
			jrw.WriteStartElement ( target_key, 3 );
				jrw.WriteStartElement ( source_key1, type );
					jrw.SetValue ( source_key2 );
				jrw.CloseElement();
			jrw.CloseElement();
		}

		// bulding blocks of group
		public static string ToAggregateOperator ( string aggr ) {
			if ( StringUtil.eq ( "sum" , aggr ) ) {
				return "$sum";
			} else if ( StringUtil.eq ( "avg" , aggr ) ) {
				return "$avg";
			} else if ( StringUtil.eq ( "max" , aggr ) ) {
				return "$max";
			} else if ( StringUtil.eq ( "min" , aggr ) ) {
				return "$min";
			} else if ( StringUtil.eq ( "count" , aggr ) ) {
				// count and count_distinct map to $push and $addToSet, which collect all values
				// and distinct values into arrays rather than counting. Unknown names give an
				// empty string.
				return "$push";
			} else if ( StringUtil.eq ( "count_distinct" , aggr ) ) {
				return "$addToSet";
			}
			return "";
		}

		/// <summary>Represents extractColumn.<para>(Kind: Class member, Scope: Internal)</para></summary>
		public static EvdeFen.Sql.SqlColumn FindMatchingColumn ( EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> projections, EvdeFen.Sql.SqlColumn column ) {
			EvdeFen.Sql.SqlColumn p = null;
			// Returns the first projection whose alias or name equals the column's name or alias,
			// so projection order decides ties. It returns null when nothing matches.
			foreach ( EvdeFen.Sql.SqlColumn column_in_prj in projections ) {
				if (   StringUtil.eq ( column_in_prj.GetAlias(), column.GetColumnName() )
					|| StringUtil.eq ( column_in_prj.GetColumnName(), column.GetColumnName() ) ) {
					p = column_in_prj;
					break;
				}
				if (   StringUtil.eq ( column_in_prj.GetAlias(), column.GetAlias() )
					|| StringUtil.eq ( column_in_prj.GetColumnName(), column.GetAlias() ) ) {
					p = column_in_prj;
					break;
				}
			}
			return p;
		}
	}
}
