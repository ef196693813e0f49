/*
 * Holds a named procedure and its parameter list, with index-based read access for the table
 * definition dialog. Each per-parameter getter returns null or false for an index outside 0 to
 * count-1 instead of throwing. SplitWords turns camel-case names into spaced display text;
 * ToString uses it for the selector and the dialog uses it for labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

#pragma warning disable CS0108, CS0219, CS0693, CS0168, CS0169
namespace RedshiftProvider
{
	internal class Procedure
	{
		private struct ParameterInfo2
		{
			public string Name;

			public string Options;

			public string DefaultValue;

			public string Tooltip;

			public bool Required;
		}

		private string name;

		private List<RedshiftProvider.Procedure.ParameterInfo2> parameters;

		/// <summary>
		/// Inserts a space before each uppercase letter, then trims the leading space that an
		/// initial capital produces. "TableName" gives "Table Name" and "ID" gives "I D". Null or
		/// empty input gives null.
		/// </summary>
		public static string SplitWords(string b)
		{
			bool flag = !string.IsNullOrEmpty(b);
			string result;
			if (flag)
			{
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
				string text = b;
				for (int i = 0; i < text.Length; i++)
				{
					char c = text[i];
					if (char.IsUpper(c))
					{
						stringBuilder.Append(" ");
					}
					stringBuilder.Append(c);
				}
				result = stringBuilder.ToString().Trim(new char[]
				{
					' '
				});
			}
			else
			{
				result = null;
			}
			return result;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public string GetName()
		{
			string result = this.name;
			return result;
		}

		public int GetParameterCount()
		{
			int result = this.parameters.Count;
			return result;
		}

		public string GetParameterName(int b)
		{
			string result;
			if (b > -1 && b < this.parameters.Count)
			{
				result = this.parameters[b].Name;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Splits the comma-separated list and trims spaces from each entry, so "a, b ,c" gives a,
		/// b and c. A null list or an out-of-range index gives null, which makes the dialog use a
		/// text box.
		/// </summary>
		public string[] GetParameterOptions(int b)
		{
			bool flag = b > -1 && b < this.parameters.Count;
			string[] result;
			if (flag)
			{
				string options = this.parameters[b].Options;
				flag = (options != null);
				if (flag)
				{
					string[] array = options.Split(new char[]
					{
						','
					});
					List<string> list = new List<string>();
					string[] array2 = array;
					for (int i = 0; i < array2.Length; i++)
					{
						string item = array2[i];
						list.Add(item.Trim(new char[]
						{
							' '
						}));
					}
					result = list.ToArray();
					return result;
				}
			}
			result = null;
			return result;
		}

		public string GetDefaultValue(int b)
		{
			bool flag = b > -1 && b < this.parameters.Count;
			string result;
			if (flag)
			{
				result = this.parameters[b].DefaultValue;
			}
			else
			{
				result = null;
			}
			return result;
		}

		public string GetTooltip(int b)
		{
			bool flag = b > -1 && b < this.parameters.Count;
			string result;
			if (flag)
			{
				result = this.parameters[b].Tooltip;
			}
			else
			{
				result = null;
			}
			return result;
		}

		public bool IsRequired(int b)
		{
			bool flag = b > -1 && b < this.parameters.Count;
			bool result;
			if (flag)
			{
				result = this.parameters[b].Required;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public override string ToString()
		{
			// This text is what the procedure combo box displays and measures for its width.
			string result = RedshiftProvider.Procedure.SplitWords(this.name);
			return result;
		}
	}
}
