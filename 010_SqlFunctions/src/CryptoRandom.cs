/*
 * Subclass of System.Random whose overrides all draw from bytes that CipherFactory.q writes using
 * the rng field. Next and NextDouble refill the shared four-byte scratch buffer through NextBytes
 * and read it as a uint, and both bounded Next overloads scale NextDouble.
 */
using System;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime;
using System.Security.Cryptography;
using System.Security.AccessControl;
using Microsoft.Win32;
using System.Management;

namespace SqlFunctions
{
	/* This provides a replacement for System.Random that draws its values
	from a cryptographic random number generator. */
	internal sealed class CryptoRandom : System.Random {
					
		private System.Security.Cryptography.RandomNumberGenerator rng = CipherFactory.K("RNG");
		private byte[] scratch = new byte[4];
		public override int Next() {
			this.NextBytes(this.scratch);
			// The four bytes are read as an unsigned int and reduced so the value lies in [0, Int32.MaxValue).
			int result = (int)(System.BitConverter.ToUInt32(this.scratch, 0) % (uint)int.MaxValue);
			return result;
		}
		public override int Next(int maxValue) {
			if(maxValue < 0) {
				throw new System.ArgumentOutOfRangeException("maxValue");
			}
			return this.Next(0, maxValue);
		}
		public override int Next(int minValue, int maxValue) {
			if(minValue > maxValue) {
				throw new System.ArgumentOutOfRangeException(
				"minValue is greater than maxValue.");
			}
			// Subtracting 0.5, rounding and clamping gives, with min 0 and max 10, NextDouble 0.02
			// giving -0.3 rounded to 0 and 0.999 giving 9.49 rounded to 9, so max comes back only
			// when min equals max.
			return (int)System.Math.Min(
			System.Math.Max(
			System.Math.Round(minValue + this.NextDouble() * (
			maxValue - minValue) - 0.5, 0, System.MidpointRounding.AwayFromZero),
			minValue), maxValue);
		}
        public override void NextBytes(byte[] buffer) {
			if(buffer == null) {
				throw new System.ArgumentOutOfRangeException("buffer");
			}
			CipherFactory.q(this.rng, buffer, 0, buffer.Length);
		}
        public override double NextDouble() {
			this.NextBytes(this.scratch);
			uint g = System.BitConverter.ToUInt32(this.scratch, 0);
			// Dividing by 2^32 keeps the result below 1, since the largest uint is 2^32 - 1.
			double result = g / 4294967296.0;
			return result;
		}
    }
}
