/*
 * Parses an Oracle-style parameter string of NAME=VALUE pairs into a tree of Parameter objects. A
 * value is either a single token or one or more parenthesized (NAME=VALUE) groups. Parse runs a
 * Tokenizer over the text and calls ParseValue, which recurses through ParseList for groups.
 * Top-level parameters are stored under their uppercased names for Get, and any syntax mismatch
 * found by Expect throws an Exception quoting the whole input.
 */
using System;
namespace SqlFunctions
{
	internal sealed class ParameterDescriptor
	{
		internal string Name;
		internal string Value;
		internal string Hint;
		public ParameterDescriptor()
		{
		}
	}
	internal sealed class OracleParameterParser
	{
		private string text;
		private RecordList<string> names;
		private TypedHashtable<string, Parameter> parameters;
		public void Parse(string a)
		{
			this.text = a;
			this.names = new RecordList<string>();
			this.parameters = new TypedHashtable<string, Parameter>();
			OracleParameterParser.Tokenizer tokenizer = new OracleParameterParser.Tokenizer(a);
			string name;
			// Trailing whitespace yields an empty token rather than null, which the length check
			// below turns into a stop instead of a failed Expect.
			while ((name = tokenizer.ReadToken()) != null)
			{
				this.Expect(tokenizer, "=");
				object value = this.ParseValue(tokenizer);
				if (name == null || name.Length <= 0 || value == null)
				{
					break;
				}
				Parameter parameter = new Parameter(name.ToUpper(), value);
				this.names.Add(parameter.Name());
				this.parameters.Put(parameter.Name(), parameter);
			}
		}
		public Parameter Get(string a)
		{
			Parameter parameter = this.parameters.GetItem(a);
			return parameter;
		}
		/// <summary>
		/// Reads adjacent (NAME=VALUE) groups until the next token is not "(", so "(A=1)(B=2)"
		/// returns a list of two Parameters; nested values make nested lists.
		/// </summary>
		private ValueList ParseList(OracleParameterParser.Tokenizer a)
		{
			ValueList list = new ValueList();
			while (true)
			{
				this.Expect(a, "(");
				string next;
				string name = a.ReadToken();
				this.Expect(a, "=");
				object value = this.ParseValue(a);
				this.Expect(a, ")");
				Parameter parameter = new Parameter(name.ToUpper(), value);
				list.Add((object)parameter);
				next = a.PeekToken();
				if (next == null || !next.Equals("("))
				{
					break;
				}
			}
			ValueList result = list;
			return result;
		}
		private object ParseValue(OracleParameterParser.Tokenizer a)
		{
			string token = a.PeekToken();
			bool flag = StringUtil.Xh(token);
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				// A leading "(" marks a group list; anything else is a single token value.
				flag = !token.Equals("(");
				ValueList list;
				if (flag)
				{
					result = a.ReadToken();
				}
				else
				{
					list = this.ParseList(a);
					result = list;
				}
			}
			return result;
		}
		/// <summary>
		/// Consumes one token and throws through Fail if it is absent or differs from d; the
		/// reported position is the one after that token.
		/// </summary>
		private void Expect(OracleParameterParser.Tokenizer a, string d)
		{
			string found = a.ReadToken();
			bool flag = found == null || !found.Equals(d);
			if (!flag)
			{
				return;
			}
			string[] array = new string[]
			{
				d,
				found,
				a.GetPosition().ToString()
			};
			this.Fail(StringUtil.KM("Expected {0} but found {1} instead at position {2}.", array));
		}
		private void Fail(string a)
		{
			throw new Exception("Malformed Oracle Parameters: " + this.text + "\r\n " + a);
		}
		internal sealed class Tokenizer
		{
			private string text;
			private int position;
			private SqlTextBuilder buffer;
			public Tokenizer(string a)
			{
				this.text = a;
				this.position = 0;
				this.buffer = new SqlTextBuilder();
			}
			public string PeekToken()
			{
				int saved = this.position;
				string token = this.ReadToken();
				this.position = saved;
				return token;
			}
			/// <summary>
			/// Whitespace is dropped, not treated as a separator, so "A B" reads as "AB"; a token
			/// ends only at =, ( or ), which is returned on its own when nothing precedes it, so
			/// "X=(A=1)" yields X, =, (, A, =, 1, ).
			/// </summary>
			public string ReadToken()
			{
				bool flag = this.position >= this.text.Length;
				string result;
				if (flag)
				{
					result = null;
				}
				else
				{
					do
					{
						char c = this.text[this.position];
						bool flag2 = c == ' ' || c == '\r' || c == '\n' || c == '\t';
						if (flag2)
						{
							this.position++;
							continue;
						}
						flag2 = (c == '=' || c == '(' || c == ')');
						if (flag2)
						{
							flag2 = (this.buffer.U() == 0);
							if (flag2)
							{
								this.buffer.Ym(c);
								this.position++;
							}
							// A delimiter after collected text is left unconsumed so the next call
							// returns it.
							break;
						}
						this.buffer.Ym(c);
						this.position++;
					}
					while (this.position < this.text.Length);
					string token = this.buffer.ToString();
					this.buffer.C(0);
					result = token;
				}
				return result;
			}
			public int GetPosition()
			{
				return this.position;
			}
		}
	}
	internal sealed class Parameter
	{
		private string name;
		private object value;
		public Parameter(string a, object c)
		{
			this.name = a;
			this.value = c;
		}
		public string Name()
		{
			return this.name;
		}
		public bool IsString()
		{
			return this.value is string;
		}
		public int Count()
		{
			bool flag = this.value is ValueList;
			int result;
			if (flag)
			{
				result = ((ValueList)this.value).T();
			}
			else
			{
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Valid only when the value is a list, so check Count first; a string value makes the cast
		/// throw.
		/// </summary>
		public Parameter GetChild(int a)
		{
			return (Parameter)((ValueList)this.value).S(a);
		}
		public string AsString()
		{
			bool flag = this.value is string;
			string result;
			if (flag)
			{
				result = (string)this.value;
			}
			else
			{
				result = null;
			}
			return result;
		}
	}
}
