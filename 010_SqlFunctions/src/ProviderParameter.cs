using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace SqlFunctions
{
	/// <summary>
	/// The base class for all command parameters.
	/// </summary>
	public abstract class ProviderParameter : DbParameter
	{
		/// <summary>
		/// The <see cref="T:System.Data.DbType">DbType</see> of the parameter.
		/// </summary>
		internal DbType ParamDbType;

		/// <summary>
		/// Indicates whether the parameter is input-only, output-only, bidirectional, or a stored procedure return value parameter.
		/// </summary>
		internal ParameterDirection ParamDirection;

		/// <summary>
		/// Indicates whether the parameter accepts null values.
		/// </summary>
		internal bool NullableFlag;

		/// <summary>
		/// The name of the <see cref="T:System.Data.DataColumn"></see>.
		/// </summary>
		internal string SourceColumnName;

		/// <summary>
		/// The length of the data, or -1 when it is taken from the value.
		/// </summary>
		internal int Size2;

		/// <summary>
		/// The database column name which an output parameter retrieves from the returned records.
		/// </summary>
		internal string SourceColumnText;

		/// <summary>
		/// Indicates whether the source column is nullable.
		/// </summary>
		internal bool SourceNullMapping;

		/// <summary>
		/// The <see cref="T:System.Data.DataRowVersion"></see> to use when loading Value.
		/// </summary>
		internal DataRowVersion RowVersionValue;

		/// <summary>
		/// The value of the parameter.
		/// </summary>
		internal object StoredValue;

		/// <summary>
		/// Indicates whether the paramter type has been explicit set.
		/// </summary>
		internal bool IsTypeExplicit;

		/// <summary>
		/// Initializes a new instance of the ProviderParameter class.
		/// </summary>
		public ProviderParameter()
		{
			// Size2 starts at -1, so the size follows the value until SetSize is called.
			Size2 = -1;
			IsTypeExplicit = false;
		}

		/// <summary>
		/// Gets the <see cref="T:System.Data.DbType">DbType</see> of the parameter.
		/// </summary>
		internal DbType GetParamDbType()
		{
			DbType result = ParamDbType;
			return result;
		}

		/// <summary>
		/// Sets the <see cref="T:System.Data.DbType">DbType</see> of the parameter.
		/// </summary>
		internal void SetParamDbType(DbType value)
		{
			// Any DbType set through this path counts as explicit, so SetValue stops inferring the
			// type from later values.
			SetParamDbTypeWithFlag(value, true);
		}

		/// <summary>
		/// Sets the DbType to the specified value and records whether it was set explicitly.
		/// </summary>
		/// <param name="value">The DbType to use for the current parameter object.</param>
		/// <param name="isExplicitSet">Indicates if this parameter is explicit set the DbType.</param>
		internal void SetParamDbTypeWithFlag(DbType value, bool isExplicitSet)
		{
			ParamDbType = value;
			IsTypeExplicit = isExplicitSet;
		}

		/// <summary>
		/// Gets a value indicating whether the parameter is input-only, output-only, bidirectional, or a stored procedure return value parameter.
		/// </summary>
		/// <returns>One of the <see cref="T:System.Data.ParameterDirection"></see> values.</returns>
		internal ParameterDirection GetParamDirection()
		{
			ParameterDirection result = ParamDirection;
			return result;
		}

		/// <summary>
		/// Sets a value indicating whether the parameter is input-only, output-only, bidirectional, or a stored procedure return value parameter.
		/// </summary>
		internal void SetParamDirection(ParameterDirection value)
		{
			ParamDirection = value;
		}

		/// <summary>
		/// Gets a value indicating whether the parameter accepts null values.
		/// </summary>
		internal bool GetNullableFlag()
		{
			bool result = NullableFlag;
			return result;
		}

		/// <summary>
		/// Sets a value indicating whether the parameter accepts null values.
		/// </summary>
		internal void SetNullableFlag(bool value)
		{
			NullableFlag = value;
		}

		/// <summary>
		/// Gets the name of the <see cref="T:System.Data.DataColumn"></see>.
		/// </summary>
		internal string GetSourceColumnName()
		{
			string result = SourceColumnName;
			return result;
		}

		/// <summary>
		/// Sets the name of the <see cref="T:System.Data.DataColumn"></see>.
		/// </summary>
		internal void SetSourceColumnName(string value)
		{
			SourceColumnName = value;
		}

		/// <summary>
		/// Gets the length of data.
		/// </summary>
		/// <returns>The set length, or the length of Value when no length was set.</returns>
		internal int ComputeSize()
		{
			int size;
			bool check = Size2 == -1;
			if (check)
			{
				check = StoredValue is string;
				if (check)
				{
					size = ((string)StoredValue).Length;
				}
				else
				{
					check = StoredValue is byte[];
					if (check)
					{
						size = ((byte[])StoredValue).Length;
					}
					else
					{
						// The range check comes before the cast, so a stream over 2147483647 bytes
						// yields 0 instead of a wrapped negative int.
						check = StoredValue is Stream && ((Stream)StoredValue).Length <= 2147483647L;
						if (check)
						{
							size = (int)((Stream)StoredValue).Length;
						}
						else
						{
							size = 0;
						}
					}
				}
			}
			else
			{
				size = Size2;
			}
			return size;
		}

		/// <summary>
		/// Sets the length of data.
		/// </summary>
		internal void SetSize(int value)
		{
			Size2 = value;
		}

		/// <summary>
		/// Gets the database column name which will retrieve to the returned records by this paramter, it is just for <see cref="T:DbParameter">DbParameter</see> with output .
		/// </summary>
		internal string GetSourceColumnText()
		{
			string result = SourceColumnText;
			return result;
		}

		/// <summary>
		/// Sets the database column name which will retrieve to the returned records by this paramter, it is just for <see cref="T:DbParameter">DbParameter</see> with output .
		/// </summary>
		internal void SetSourceColumnText(string value)
		{
			SourceColumnText = value;
		}

		/// <summary>
		/// Gets a value indicating whether the source column is nullable.
		/// </summary>
		internal bool GetSourceNullMapping()
		{
			bool result = SourceNullMapping;
			return result;
		}

		/// <summary>
		/// Sets a value indicating whether the source column is nullable.
		/// </summary>
		internal void SetSourceNullMapping(bool value)
		{
			SourceNullMapping = value;
		}

		/// <summary>
		/// Gets the <see cref="T:System.Data.DataRowVersion"></see> to use when loading Value.
		/// </summary>
		internal DataRowVersion GetRowVersion()
		{
			DataRowVersion result = RowVersionValue;
			return result;
		}

		/// <summary>
		/// Sets the <see cref="T:System.Data.DataRowVersion"></see> to use when loading Value.
		/// </summary>
		internal void SetRowVersion(DataRowVersion value)
		{
			RowVersionValue = value;
		}

		/// <summary>
		/// Gets the value of the parameter.
		/// </summary>
		internal object GetStoredValue()
		{
			object result = StoredValue;
			return result;
		}

		/// <summary>
		/// Resets the DbType property to its original settings.
		/// </summary>
		public override void ResetDbType()
		{
			// Object is the same type SetValue infers for a null value.
			ParamDbType = DbType.Object;
			IsTypeExplicit = false;
		}

		/// <summary>
		/// Determines whether the specified name starts with "@".
		/// </summary>
		/// <param name="name">name</param>
		/// <returns>true if starts with "@"; otherwise false</returns>
		internal static bool HasAtPrefix(string name)
		{
			bool result;
			bool check = string.IsNullOrEmpty(name);
			if (check)
			{
				throw new ArgumentNullException("name");
			}
			result = name.StartsWith("@");
			return result;
		}

		/// <summary>
		/// Strips off leading '@' character if present.
		/// </summary>
		/// <returns>the parameter name stripped of its leading '@' character</returns>
		internal string GetBareParameterName()
		{
			string result;
			bool check = string.IsNullOrEmpty(ParameterName);
			if (check)
			{
				result = ParameterName;
			}
			else
			{
				check = ParameterName[0] == '@';
				if (check)
				{
					result = ParameterName.Substring(1);
				}
				else
				{
					result = ParameterName;
				}
			}
			return result;
		}

		/// <summary>
		/// Sets the value of the parameter and, unless the type was set explicitly, derives the DbType from it.
		/// </summary>
		/// <param name="value">value</param>
		internal void SetValue(object value)
		{
			byte[] bytes;
			int newLength;
			bool check = Size2 != -1;
			if (check)
			{
				check = value != null && value is byte[];
				if (check)
				{
					bytes = (byte[])value;
					check = bytes.Length == Size2;
					if (!check)
					{
						newLength = ((Size2 < bytes.Length) ? Size2 : bytes.Length);
						Array.Resize<byte>(ref bytes, newLength);
						value = bytes;
					}
				}
			}
			StoredValue = value;
			// An explicit type is never overwritten by the value's type. Only an explicit Binary
			// changes the stored value, by wrapping a byte array or a stream; any other value is
			// stored as given.
			check = IsTypeExplicit;
			if (check)
			{
				check = ParamDbType == DbType.Binary;
				if (check)
				{
					check = value is byte[];
					if (check)
					{
						// The byte array is wrapped after truncation, so the stream holds at most
						// Size2 bytes.
						StoredValue = new StreamWrapper(new MemoryStream((byte[])value));
						return;
					}
					check = value is Stream;
					if (check)
					{
						StoredValue = new StreamWrapper((Stream)value);
					}
					return;
				}
				return;
			}
			// The remaining branches infer the type. None of them sets IsTypeExplicit, so the next
			// value can infer again.
			check = value == null;
			if (check)
			{
				ParamDbType = DbType.Object;
				return;
			}
			// Streams and byte arrays are both stored as a StreamWrapper, so binary values always
			// reach later code as a stream.
			check = value is Stream;
			if (check)
			{
				ParamDbType = DbType.Binary;
				StoredValue = new StreamWrapper((Stream)value);
				return;
			}
			check = value is byte[];
			if (check)
			{
				ParamDbType = DbType.Binary;
				StoredValue = new StreamWrapper(new MemoryStream((byte[])value));
				return;
			}
			// Every other CLR type is mapped by its runtime type; a null value was already handled
			// above.
			ParamDbType = DataConnectionHelper.ToDbType(value.GetType());
		}
	}
}
