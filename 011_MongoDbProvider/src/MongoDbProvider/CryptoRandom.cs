using System;
using System.Security.Cryptography;

namespace MongoDbProvider
{
    /// <summary>
    /// Random subclass whose overrides draw their bytes through CryptoProvider.v with a
    /// RandomNumberGenerator instead of Random's built-in sequence.
    /// </summary>
    internal sealed class CryptoRandom : Random
    {
        public override int Next()
        {
            // The same four-byte scratch array is reused on every draw rather than allocating a
            // new one.
            this.NextBytes(this.scratch);
            // The four bytes are read as an unsigned int and reduced so the value lies in [0, Int32.MaxValue).
            int num = (int)(BitConverter.ToUInt32(this.scratch, 0) % (uint)int.MaxValue);
            return num;
        }

        public override int Next(int maxValue)
        {
            if (maxValue < 0)
            {
                throw new ArgumentOutOfRangeException("maxValue");
            }
            // A single bound becomes the range [0, maxValue) handled by the two-argument overload.
            int num = this.Next(0, maxValue);
            return num;
        }

        public override int Next(int minValue, int maxValue)
        {
            if (minValue > maxValue)
            {
                throw new ArgumentOutOfRangeException("minValue is greater than maxValue.");
            }
            // Shifting by -0.5 and rounding away from zero, then clamping to [minValue, maxValue],
            // gives the result; for 0..10 a NextDouble of 0.37 gives 3.7 - 0.5 = 3.2, rounded to
            // 3, and 0.0 gives -0.5, rounded to -1, then clamped to 0.
            int result = (int)Math.Min(Math.Max(Math.Round((double)minValue + this.NextDouble() * (double)(maxValue - minValue) - 0.5, 0, MidpointRounding.AwayFromZero), (double)minValue), (double)maxValue);
            return result;
        }

        public override void NextBytes(byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentOutOfRangeException("buffer");
            }
            CryptoProvider.v(this.generator, buffer, 0, buffer.Length);
        }

        public override double NextDouble()
        {
            this.NextBytes(this.scratch);
            uint num = BitConverter.ToUInt32(this.scratch, 0);
            // Dividing a uint by 2^32 maps it into [0, 1), so 1.0 itself is never returned.
            double result = (double)num / 4.294967296E+09;
            return result;
        }

        private RandomNumberGenerator generator = CryptoProvider.H("RNG");

        private byte[] scratch = new byte[4];
    }
    internal sealed class ScaledTerm : TermBase
    {
        /// <summary>
        /// Starts at 1 and only changes when a multiply takes the base.T branch, which multiplies
        /// it by that call's result.
        /// </summary>
        internal int Scale = 1;

        internal ScaledTerm()
        {
        }
        internal ScaledTerm(int ptype) : base(ptype)
        {
        }

        internal void MultiplyWith(ScaledTerm px)
        {
            if (this.Scale == px.Scale)
            {
                base.D(px);
            }
            else
            {
                this.Scale *= base.T((TermBase)px);
            }
        }
        /// <summary>
        /// A plain TermBase carries no Scale, so this compares the own Scale with 1 instead.
        /// </summary>
        internal void MultiplyByTerm(TermBase px)
        {
            if (this.Scale == 1)
            {
                base.D(px);
            }
            else
            {
                this.Scale *= base.T(px);
            }
        }

        /// <summary>
        /// Same branches as MultiplyWith, with the test reversed.
        /// </summary>
        internal void MultiplyAlternate(ScaledTerm px)
        {
            if (this.Scale == px.Scale)
            {
                this.Scale *= base.T((TermBase)px);
            }
            else
            {
                base.D(px);
            }
        }
        public override string ToString()
        {
            // The text comes from an Asn1Integer built from both this term and its Scale.
            Asn1Integer encoder = new Asn1Integer((TermBase)this, this.Scale);
            string result = encoder.ToString();
            return result;
        }
    }
}
