/*
 * Holds a long and two ints and passes them as decimal strings to StringUtil.th with the pattern
 * "{0}:{1}:{2}", ordered first, second, sequence, so new CompositeKey(7, 1, 2) supplies "1", "2",
 * "7".
 */
using EvdeFen;

namespace MongoDbProvider {
internal class CompositeKey {
		private long sequence;

		private static readonly string KeyFormat = "{0}:{1}:{2}";

		private int first;

		private int second;

		protected internal CompositeKey(long a, int c, int d) {
			this.sequence = a;
			this.first = c;
			this.second = d;
		}

		public override string ToString() {
			string format = CompositeKey.KeyFormat;
			string result = StringUtil.th(format, new string[]
			{
				"" + this.first,
				"" + this.second,
				"" + this.sequence
			});
			return result;
		}
	}
}
