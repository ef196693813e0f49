/*
 * Picks one code from per-code counts, where counts[k] > 0 means code k occurred. The array needs
 * at least 20 entries, because indexes up to 19 are read. Resolve returns 2 when code 2 occurs,
 * when any of 1, 16, 18 or 19 occurs with any of 5, 7, 8, 9 or 17, or when two of the groups {8},
 * {5} and {9, 17} occur together. Otherwise it prefers 19, then 1, then 18, and falls back to
 * defaultCode: codes 1 and 19 alone give 19, and 16 alone gives defaultCode.
 */
using MongoDbProvider;
using EvdeFen;

namespace MongoDbProvider {
internal sealed class ReplyCodeResolver {
		private readonly int[] counts;

		private readonly int defaultCode;

		public ReplyCodeResolver(int[] b, int d) {
			this.counts = b;
			this.defaultCode = d;
		}

		private bool HasPrimaryCodes(int[] b) {
			bool d = this.HasCode1Or19(b) || this.HasCode16Or18(b);
			return d;
		}

		private bool HasCode1Or19(int[] b) {
			bool d = b[1] > 0 || b[19] > 0;
			return d;
		}

		private bool HasCode7(int[] b) {
			bool d = b[7] > 0;
			return d;
		}

		private bool HasCode16Or18(int[] b) {
			bool d = b[18] > 0 || b[16] > 0;
			return d;
		}

		private bool HasCode8(int[] b) {
			bool d = b[8] > 0;
			return d;
		}

		private bool HasCode9Or17(int[] b) {
			bool d = b[9] > 0 || b[17] > 0;
			return d;
		}

		private bool HasCode2(int[] b) {
			bool d = b[2] > 0;
			return d;
		}

		private bool HasCode5(int[] b) {
			bool d = b[5] > 0;
			return d;
		}

		public int Resolve() {
			int b;
			bool d = !this.HasCode2(this.counts);
			if (!d) {
				b = 2;
			} else {
				d = !this.HasPrimaryCodes(this.counts) || (!this.HasCode8(this.counts) && !this.HasCode5(this.counts) && !this.HasCode9Or17(this.counts) && !this.HasCode7(this.counts));
				if (!d) {
					b = 2;
				} else {
					d = !this.HasCode8(this.counts) || !this.HasCode5(this.counts);
					if (!d) {
						b = 2;
					} else {
						d = !this.HasCode8(this.counts) || !this.HasCode9Or17(this.counts);
						if (!d) {
							b = 2;
						} else {
							d = !this.HasCode5(this.counts) || !this.HasCode9Or17(this.counts);
							if (!d) {
								b = 2;
							} else {
								d = !this.HasCode1Or19(this.counts);
								if (!d) {
									d = this.counts[19] <= 0;
									if (!d) {
										b = 19;
										return b;
									}
									d = this.counts[1] <= 0;
									if (!d) {
										b = 1;
										return b;
									}
								}
								d = !this.HasCode16Or18(this.counts);
								if (!d) {
									d = this.counts[18] <= 0;
									if (!d) {
										b = 18;
										return b;
									}
								}
								b = this.defaultCode;
							}
						}
					}
				}
			}
			return b;
		}
	}
}
