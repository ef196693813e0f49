/*
 * Rewrites a number from one base into another, with both bases between 2 and 36. The first column
 * gives the output base and the optional second the input base, which defaults to 10. Evaluate
 * checks both bases, parses the text into a long with Convert0, then renders it with convert. Any
 * failure during parsing or rendering is rethrown as a LogException.
 */
using System;

namespace SqlFunctions {
	internal class RadixConvertFormatter : FormatterBase, IPathResolver {
		/// <summary>
		/// Holds the 36 digit symbols with uppercase letters, then the same digits with lowercase
		/// letters. Half its length is therefore 36, the highest base, and a symbol in the second
		/// half maps to its value by subtracting 36.
		/// </summary>
		private static string NUM_STR = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789abcdefghijklmnopqrstuvwxyz";

		public new string GetFormatterInfo() {
			string s = "<mirorel:info "
				+ "title='[rss:attr | \" + Utilities.getClassName(this) + \"([outputformat][, inputformat])]' "
				+ "desc='Convert and radix base number to any other radix base number(between 2 and 36).'>"
				+ "<input name='inputformat' desc=''/>"
				+ "<input name='outputformat' desc=''/>"
				+ "<output desc=''/></mirorel:info>";
			return s;
		}

		public override string Evaluate(string valueString, string[] columns) {
			if (!(columns.Length >= 1)) {
				throw new LogException(StringUtil.qu(this), "You must set at least one parameter.");
			}
			int outputFormat = StringUtil.sv(columns[0], 0);
			// NUM_STR.Length / 2 is 36. StringUtil.sv receives the column and 0, so a result of 0
			// fails this check.
			if (!(outputFormat >= 2 && outputFormat <= NUM_STR.Length / 2)) {
				throw new LogException(StringUtil.qu(this), "The radix base number must between 2 and 36.");
			}
			// When the second column is absent the input base is 10, and that path parses through
			// StringUtil.sJ instead of the digit loop.
			int inputFormat = (columns.Length > 1) ? StringUtil.sv(columns[1], 10) : 10;
			if (!(inputFormat >= 2 && inputFormat <= NUM_STR.Length / 2)) {
				throw new LogException(StringUtil.qu(this), "The radix base number must between 2 and 36.");
			}
			try {
				long val = Convert0(valueString, inputFormat);
				string out1 = convert(val, outputFormat);
				return out1;
			} catch (Exception oEX) {
				throw new LogException(StringUtil.qu(this), StringUtil.qD(oEX));
			}

		}

		private string convert(long aaa, int radix) {
			// Base 10 skips the digit loop and is rendered by StringUtil.XL.
			if (radix == 10) {
				return StringUtil.XL(aaa);
			}

			long val = aaa;
			ItemQueue<string> digits = new ItemQueue<string>();
			SqlTextBuilder builder = new SqlTextBuilder(0);
			// Each pass takes val % radix as a digit symbol and then divides. For 255 in base 16
			// the remainders are 15 and 15, giving F and F before val reaches 0.
			while (val != 0) {
				digits.v(NUM_STR.Substring((int)(val % radix), 1));
				val /= radix;
			}
			while (digits.p() > 0) {
				builder.Ym(digits.T());
			}
			// For an input of 0 the first loop never runs, and this test chooses the "0" result.
			return builder.U() == 0 ? "0" : builder.ToString();
		}

		private long Convert0(string valueString, int radix) {
			if (radix == 10) {
				return StringUtil.sJ(valueString, 0L);
			}
			char[] chars = valueString.ToCharArray();
			int len = chars.Length;
			long ret = 0;
			long mult = 1;
			int offset = NUM_STR.Length / 2;
			// Digits are read right to left while mult grows by radix each step. "1f" in base 16
			// gives 15*1 + 1*16 = 31, because the lowercase f sits at 51 and is reduced by 36 to
			// 15.
			for (int i = len - 1; i >= 0; i--) {
				int val = NUM_STR.IndexOf(chars[i]);
				if (val >= offset) {
					val -= offset;
				}
				// A character missing from NUM_STR gives -1, and a digit too large for the base
				// fails as well, so "2" in base 2 raises a LogException.
				if (!(val >= 0 && val < radix)) {
					throw new LogException(StringUtil.qu(this), "Error parsing number [" + valueString + "].");
				}
				ret += val * mult;
				mult *= radix;
			}
			return ret;
		}
	}
}
