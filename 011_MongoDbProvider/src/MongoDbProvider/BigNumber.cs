/*
 * Decodes big-endian two's-complement bytes into a signed integer of any size and renders it as
 * decimal text. A value that fits an int is kept in sign with bits null; a larger one keeps sign
 * at 1 or -1 and bits as its magnitude in 32-bit words, least significant first. The constructor
 * gets that magnitude through MakeTwosComplement, and ToString goes through FormatValue, which
 * uses SignificantLength and Combine.
 */
using System;

namespace MongoDbProvider
{
	internal class BigNumber
	{
		private int sign;

		private uint[] bits;

		public BigNumber(byte[] bytes)
		{
			if (bytes == null)
			{
				throw new System.ArgumentNullException("bytes");
			}

			// A little-endian copy puts the lowest byte at reversed[0] and leaves the caller's
			// array untouched.
			byte[] reversed = new byte[bytes.Length];
			bytes.CopyTo(reversed, 0);
			System.Array.Reverse((Array)reversed, 0, reversed.Length);

			int length = reversed.Length;
			// The sign is taken before leading zero bytes are trimmed, so {0x00, 0x80} is positive
			// 128.
			bool negative = (length > 0) && ((reversed[length - 1] & 128) == 128);

			while (length > 0 && reversed[length - 1] == 0)
			{
				length--;
			}

			if (length == 0)
			{
				sign = 0;
				this.bits = null;
			}
			else
			{
				if (length <= 4)
				{
					// Starting from -1 sign-extends short negative inputs: {0xFF, 0x85} gives
					// -123.
					if (negative)
					{
						sign = -1;
					}
					else
					{
						sign = 0;
					}

					int index = length - 1;

					while (index >= 0)
					{
						sign <<= 8;
						sign |= reversed[index];
						index--;
					}

					this.bits = null;

					// A trimmed positive value can still set bit 31, as {0x00, 0x80, 0, 0, 0}
					// does, so it moves to bits as 0x80000000 with sign 1.
					if (sign < 0 && !negative)
					{
						this.bits = new uint[1];
						this.bits[0] = (uint)sign;
						sign = 1;
					}
				}
				else
				{
					int remainder = length % 4;
					int wordCount = (length / 4) + ((remainder == 0) ? 0 : 1);
					uint[] words = new uint[wordCount];

					int byteIndex = 3;
					int wordIndex = 0;

					while (wordIndex < (wordCount - ((remainder == 0) ? 0 : 1)))
					{
						int step = 0;

						while (step < 4)
						{
							words[wordIndex] <<= 8;
							words[wordIndex] |= reversed[byteIndex];
							byteIndex--;
							step++;
						}

						// After filling a word, byteIndex is one below that group, so adding 8
						// lands on the next group's top byte.
						byteIndex += 8;
						wordIndex++;
					}

					if (remainder != 0)
					{
						if (negative)
						{
							// All ones sign-extends the partial top word, because shifting in the
							// remaining bytes leaves its upper bytes at 0xFF.
							words[wordCount - 1] = uint.MaxValue;
						}

						byteIndex = length - 1;

						while (byteIndex >= (length - remainder))
						{
							words[wordIndex] <<= 8;
							words[wordIndex] |= reversed[byteIndex];
							byteIndex--;
						}
					}

					if (negative)
					{
						MakeTwosComplement(words);
						int used = words.Length;

						while (used > 0 && words[used - 1] == 0u)
						{
							used--;
						}

						// A one-word magnitude up to 2^31 goes back into sign; for 0x80000000 the
						// unchecked product stays int.MinValue, which is exactly -2^31.
						if ((used == 1) && (words[0] != 0) && (words[0] <= 0x80000000u))
						{
							sign = -1 * (int)words[0];
							this.bits = null;
						}
						else
						{
							if (used != words.Length)
							{
								sign = -1;
								this.bits = new uint[used];
								System.Array.Copy(words, this.bits, used);
							}
							else
							{
								sign = -1;
								this.bits = words;
							}
						}
					}
					else
					{
						sign = 1;
						this.bits = words;
					}
				}
			}
		}

		public override string ToString()
		{
			string text = FormatValue(this);

			return text;
		}

		/// <summary>
		/// Expects a non-empty array and looks only at the top word, so at most one zero word is
		/// dropped.
		/// </summary>
		internal static int SignificantLength(uint[] words)
		{
			int length = words.Length;

			int result;

			if (words[length - 1] != 0)
			{
				result = length;
			}
			else
			{
				result = (length - 1);
			}

			return result;
		}

		private string FormatValue(BigNumber number)
		{
			if (number.bits == null)
			{
				return number.sign.ToString("D", System.Globalization.NumberFormatInfo.CurrentInfo);
			}

			int length = BigNumber.SignificantLength(number.bits);

			int capacity;

			try
			{
				capacity = checked((length * 10) / 9 + 2);
			}
			catch (System.OverflowException ex)
			{
				throw new System.FormatException("Format_TooLarge", ex);
			}

			uint[] chunks = new uint[capacity];

			int chunkCount = 0;
			// Each pass multiplies the chunks by 2^32 and adds the next word, keeping every chunk
			// below 10^9. For bits {0, 1}, the second pass turns chunk 1 into 294967296 with carry
			// 4, giving chunks {294967296, 4} and the text 4294967296.
			int wordIndex = length - 1;

			while (wordIndex >= 0)
			{
				uint carry = number.bits[wordIndex];

				int index = 0;

				while (index < chunkCount)
				{
					ulong combined = Combine(chunks[index], carry);
					chunks[index] = (uint)(combined % 1000000000uL);
					carry = (uint)(combined / 1000000000uL);
					index++;
				}

				if (carry != 0)
				{
					chunks[chunkCount++] = carry % 1000000000u;
					carry /= 1000000000u;

					if (carry != 0)
					{
						chunks[chunkCount++] = carry;
					}
				}

				wordIndex--;
			}

			int charCount;
			char[] chars;

			try
			{
				charCount = checked(chunkCount * 9);

				if (number.sign < 0)
				{
					charCount = checked(charCount + 1);
				}

				chars = new char[checked(charCount + 1)];
			}
			catch (System.OverflowException ex)
			{
				throw new System.FormatException("Format_TooLarge", ex);
			}

			int position = charCount;
			int chunkIndex = 0;

			// Lower chunks are written as exactly nine digits with their leading zeros; only the
			// top chunk drops them.
			while (chunkIndex < chunkCount - 1)
			{
				uint chunk = chunks[chunkIndex];
				int digitCount = 9;

				while (digitCount-- > 0)
				{
					chars[--position] = (char)(48u + (chunk % 10u));
					chunk /= 10u;
				}

				chunkIndex++;
			}

			uint top = chunks[chunkCount - 1];

			while (top != 0)
			{
				chars[--position] = (char)(48u + (top % 10u));
				top /= 10u;
			}

			if (number.sign < 0)
			{
				char minus = '-';
				chars[--position] = minus;
			}

			string text = new string(chars, position, charCount - position);

			return text;
		}

		/// <summary>
		/// Negates in place: adds one into the lowest words while they come out zero, then inverts
		/// the rest. If every word is zero, a new array one word longer ending in 1 is returned
		/// instead. {0, 5} becomes {0, 0xFFFFFFFB}.
		/// </summary>
		public static uint[] MakeTwosComplement(uint[] words)
		{
			int index = 0;
			uint value = 0u;

			while (index < words.Length)
			{
				value = (~words[index]) + 1;
				words[index] = value;

				if (value != 0)
				{
					index++;

					break;
				}

				index++;
			}

			if (value != 0)
			{
				while (index < words.Length)
				{
					words[index] = ~words[index];
					index++;
				}
			}
			else
			{
				words = Resize(words, words.Length + 1);
				words[words.Length - 1] = 1;
			}

			uint[] result = words;

			return result;
		}

		public static uint[] Resize(uint[] source, int size)
		{
			uint[] result;

			if (source.Length == size)
			{
				result = source;
			}
			else
			{
				uint[] resized = new uint[size];

				int count = System.Math.Min(source.Length, size);

				int index = 0;

				while (index < count)
				{
					resized[index] = source[index];
					index++;
				}

				result = resized;
			}

			return result;
		}

		public static ulong Combine(uint high, uint low)
		{
			ulong value = (ulong)high << 32 | low;

			return value;
		}
	}
}
