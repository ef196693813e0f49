/*
 * Produces random bytes from one of five selectable sources and returns them, optionally
 * re-encoded. Setters and AddEntropy only record values and clear the initialized flag. The next
 * FillBytes then builds the chosen source from the seed, sizes output to bytesLength and
 * overwrites it with fresh bytes. FinishOutput must follow FillBytes to get the result, which
 * passes through HashUtilities.ConvertEncoding using the OutputEncoding setting.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal sealed class RandomGenerator : CryptoSettingsBase
    {
        private int algorithm;

        private ByteBuffer4 seed = new ByteBuffer4();
        private int maxValue;
        private int minValue;
        private int bytesLength;
        private int counter;
        private int initialized;
        private ArcFourState arcFour;
        private ByteBuffer3 output = new ByteBuffer3();
        private ByteBuffer3 encodedOutput = new ByteBuffer3();
        private HashRandomGenerator hashRandom;
        private RandomNumberGenerator rng;
        internal System.Random RandomSource;
        private RNGCryptoServiceProvider cryptoProvider;
        private int outputEncoding;
        private IIndexedSink listener = null;

        /// <summary>
        /// The listener is kept only when it implements IIndexedSink. outputEncoding is set here
        /// rather than in Reset, so Reset leaves the encoding as it was.
        /// </summary>
        public RandomGenerator(object listener, object owner) : base(owner)
        {
            if (listener is IIndexedSink)
            {
                this.listener = (IIndexedSink)listener;
            }

            Reset();
            outputEncoding = 0;
        }

        /// <summary>
        /// Setting the same value again keeps the already-built source, so its sequence continues
        /// instead of restarting from the seed.
        /// </summary>
        public void SetAlgorithm(int value)
        {
            if (algorithm != value)
            {
                Invalidate();
                algorithm = value;
            }
        }

        public void SetMaxValue(int value)
        {
            maxValue = value;
        }

        public void SetMinValue(int value)
        {
            minValue = value;
        }

        public void SetBytesLength(int value)
        {
            bytesLength = value;
        }

        /// <summary>
        /// Clearing the initialized flag makes the next FillBytes rebuild the source from the
        /// updated seed.
        /// </summary>
        public void AddEntropy(byte[] entropy)
        {
            Invalidate();
            this.seed.b(entropy);
        }

        /// <summary>
        /// Resetting encodedOutput first makes each call start from an empty buffer, whichever
        /// encoding path ConvertEncoding takes.
        /// </summary>
        public byte[] FinishOutput()
        {
            encodedOutput.Reset();
            HashUtilities.ConvertEncoding(output, outputEncoding, encodedOutput);
            return encodedOutput.GetBytes();
        }

        /// <summary>
        /// The initialized flag is set only after Initialize returns, so a failing Initialize (for
        /// example min 5, max 5) is attempted again on the next call. Output is resized only when
        /// its length differs from bytesLength; its bytes are then handed to the selected source to
        /// be overwritten.
        /// </summary>
        public void FillBytes()
        {
            if (bytesLength < 0)
            {
                throw new CryptoException(105, "RandBytesLength must not be negative.");
            }

            if (initialized == 0)
            {
                this.Initialize();
                initialized = 1;
            }

            if (output.GetLength() != bytesLength)
            {
                output.PadTo(bytesLength);
            }

            byte[] data = output.GetBytes();
            switch (algorithm)
            {
            case 1:
                // Like the other cases, this replaces the content with the filled array.
                CipherFactory.q(rng, data, 0, data.Length);
                output.SetContent(data);
                break;
            case 0:
                // The array is passed by reference, so data may refer to a different array
                // afterwards; storing it back keeps output in step.
                arcFour.W(ref data);
                output.SetContent(data);
                break;
            case 2:
                RandomSource.NextBytes(data);
                output.SetContent(data);
                break;
            case 3:
                cryptoProvider.GetBytes(data);
                output.SetContent(data);
                break;
            case 4:
                this.hashRandom.GetBytes(data);
                output.SetContent(data);
                break;
            default:
                // Reached for any algorithm outside 0 to 4, for which Initialize built no source.
                throw new CryptoException(101, "Unsupported algorithm.");
            }
        }

        /// <summary>
        /// RC4SArray is read-only: an assignment to it is ignored and returns an empty string.
        /// OutputEncoding accepts any integer here; an unsupported value fails only later, when
        /// FinishOutput calls ConvertEncoding.
        /// </summary>
        protected internal override string GetSetting(IniSetting setting)
        {
            if (setting.KeyMatches("RC4SArray"))
            {
                if (setting.HasNoAssignment())
                {
                    ByteBuffer4 buffer = new ByteBuffer4();
                    AppendRc4State(buffer);
                    return buffer.o() ?? "";
                }
            }
            else if (setting.KeyMatches("OutputEncoding"))
            {
                if (setting.HasNoAssignment())
                {
                    return string.Concat(outputEncoding);
                }

                outputEncoding = setting.GetInt();
            }
            else
            {
                return base.GetSetting(setting);
            }

            return "";
        }

        /// <summary>
        /// Clears the initialized flag so the next FillBytes rebuilds its source, and restores min
        /// 0, max 100 and a length of 16 bytes.
        /// </summary>
        protected internal void Reset()
        {
            Invalidate();
            maxValue = 100;
            minValue = 0;
            this.seed.q();
            bytesLength = 16;
            counter = 0;
            output.Reset();
        }

        /// <summary>
        /// An empty seed gets the integer 256 written into it, so algorithms 0, 2 and 4, which read
        /// the seed, have input.
        /// </summary>
        private void EnsureSeed()
        {
            if (this.seed.y() <= 0)
            {
                HashUtilities.WriteInt(this.seed, 256);
            }
        }

        /// <summary>
        /// Bounds are checked first, so equal or inverted min and max fail with error 105 before
        /// any source is built. Algorithm 2 seeds System.Random with the seed's integer when that
        /// is nonzero, and otherwise with a value StringHelper.d derives from the seed bytes.
        /// </summary>
        private void Initialize()
        {
            if (minValue >= maxValue)
            {
                throw new CryptoException(105, "Min must be less than max.");
            }

            this.EnsureSeed();
            if (algorithm == 0)
            {
                if (arcFour == null)
                {
                    arcFour = new ArcFourState();
                }

                arcFour.b(this.seed.n());
            }
            else if (algorithm == 2)
            {
                RandomSource = new System.Random(this.seed.C() != 0 ? this.seed.C() : StringHelper.d(this.seed.n(), 0, this.seed.y()));
            }
            else if (algorithm == 3)
            {
                cryptoProvider = new System.Security.Cryptography.RNGCryptoServiceProvider();
            }
            else if (algorithm == 4)
            {
                this.hashRandom = new HashRandomGenerator();
                this.hashRandom.J(this.seed.n());
            }
            else if (algorithm == 1)
            {
                rng = CipherFactory.K("RNG");
            }
        }

        private void Invalidate()
        {
            initialized = 0;
        }

        /// <summary>
        /// Writes nothing unless algorithm is 4. Before initialization, a throwaway generator is
        /// seeded from the current seed, so reading this setting does not initialize the object.
        /// Each of the first 256 state entries keeps only its low 8 bits before encoding; for
        /// example, 300 &amp; 255 gives 44.
        /// </summary>
        private void AppendRc4State(ByteBuffer4 target)
        {
            if (algorithm != 4)
            {
                return;
            }

            int[] state = null;
            HashRandomGenerator generator = new HashRandomGenerator();
            if (initialized == 0)
            {
                generator.J(this.seed.n());
                state = generator.W();
            }
            else
            {
                state = this.hashRandom.W();
            }

            if (state != null)
            {
                byte[] bytes = new byte[256];
                for (int i = 0; i < 256; i++)
                {
                    bytes[i] = (byte) (state[i] & 255);
                }

                HashUtilities.AppendEncodedBytes(bytes, 256, target);
            }
        }
    }
}
