/*
 * Abstract ICryptoTransform whose subclasses supply the per-mode block routines and
 * TransformFinalBlock. The constructor copies the IV and records the block sizes, mode, padding
 * and feedback size. TransformBlock checks the array ends, then either hands everything to
 * TransformRaw or trims the length and dispatches by mode in TransformCore. For CTS,
 * TransformWithCarry holds bytes back in carryBuffer between calls. The other modes keep no data
 * across calls here. Disposal only sets a flag.
 */
using System;
using System.Security.Cryptography;

namespace RedshiftProvider
{
    /// <summary>
    /// Base class for AES (CFB/OFB/CBC/ECB) Transforms.
    /// </summary>
    internal abstract class CipherTransformBase : ICryptoTransform
    {

        /// <summary>
        /// b is the IV, c the input block size, d the output block size, e the mode, g the padding
        /// and h the feedback size in bits. The IV is cloned, so later changes to the caller's
        /// array do not reach this transform.
        /// </summary>
        protected CipherTransformBase(byte[] b, int c, int d, CipherMode e, PaddingMode g, int h)
        {
            inputBlockSize = c;

            outputBlockSize = d;

            feedbackBits = h;

            cipherMode = e;

            paddingMode = g;

            iv = b != null ? (byte[])b.Clone() : null;


            blockBuffer = new byte[inputBlockSize];

            // Sized to two blocks, the most TransformWithCarry ever leaves in it.
            carryBuffer = new byte[inputBlockSize * 2];

            carryLength = 0;
        }

        public virtual bool IsReusable()
        {
            bool b = reuseEnabled;
            return b;
        }

        public virtual bool AllowsMultipleBlocks()
        {
            bool b = multiBlockEnabled;
            return b;
        }

        public virtual int GetInputBlockSize()
        {
            int b = inputBlockSize;
            return b;
        }

        public virtual int GetOutputBlockSize()
        {
            int b = outputBlockSize;
            return b;
        }


        /// <summary>
        /// These ICryptoTransform properties go through the virtual Get/Is methods, so overriding
        /// either one changes what callers see.
        /// </summary>
        public virtual bool CanReuseTransform { get { bool d = IsReusable(); return d; } }

        public virtual bool CanTransformMultipleBlocks { get { bool d = AllowsMultipleBlocks(); return d; } }

        public virtual int InputBlockSize { get { int d = GetInputBlockSize(); return d; } }

        public virtual int OutputBlockSize { get { int d = GetOutputBlockSize(); return d; } }

        /// <summary>
        /// Only sets the disposed flag, whether called from Dispose or from the finalizer.
        /// </summary>
        protected virtual void ReleaseResources(bool b)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }

        /// <summary>
        /// Releases resources when the object is finalized.
        /// </summary>
        ~CipherTransformBase()
        {
            ReleaseResources(false);
        }

        public void Dispose()
        {
            ReleaseResources(true);
        }

        public abstract Byte[] TransformFinalBlock(byte[] b, int c, int d);

        protected abstract void TransformEcb(byte[] b, int c, int d, byte[] e, int f);

        protected abstract void TransformCbc(byte[] b, int c, int d, byte[] e, int f);

        /// <summary>
        /// OFB algorithm.
        /// </summary>
        protected abstract void TransformOfbBlocks(byte[] b, int c, int d, byte[] e, int f);

        /// <summary>
        /// OFB8 algorithm.
        /// </summary>
        protected abstract void TransformOfb8(byte[] b, int c, int d, byte[] e, int f);

        protected abstract void TransformCfbBlocks(byte[] b, int c, int d, byte[] e, int f);

        protected abstract void TransformCfb8(byte[] b, int c, int d, byte[] e, int f);

        protected abstract void TransformRaw(byte[] b, int c, int d, byte[] e, int f);

        protected abstract byte[] TransformFinal(byte[] b, int c, int d);


        public int TransformBlock(byte[] b, int c, int d, byte[] e, int g)
        {
            int h;
            if (c + d > b.Length)
            {
                throw new Exception("Input offset and length combination goes beyond bounds of array.");
            }
            if (g + d > e.Length)
            {
                throw new Exception("Output offset and length combination goes beyond bounds of array.");
            }
            if (useRawTransform)
            {
                TransformRaw(b, c, d, e, g);
                h = d;
            }
            else
            {
                if (!(cipherMode == CipherMode.CFB || cipherMode == CipherMode.OFB))
                {
                    // Every mode except CFB and OFB, CTS included, gets only whole blocks. For
                    // example, 40 bytes with 16-byte blocks becomes 32, and the remaining 8 are
                    // neither transformed nor counted.
                    d = d / inputBlockSize * inputBlockSize;
                }
                h = TransformCore(b, c, d, e, g);
            }

            return h;
        }


        /// <summary>
        /// Returns the byte count reported as produced. Every mode except CTS reports the full d,
        /// while CTS reports only what TransformWithCarry passed to TransformCbc. A feedbackBits
        /// value of 8 picks the byte-wise routines; any other value picks the block routines.
        /// </summary>
        public int TransformCore(byte[] b, int c, int d, byte[] e, int g)
        {

            int h;
            if (cipherMode == CipherMode.ECB)
            {

                TransformEcb(b, c, d, e, g);
            }
            else if (cipherMode == CipherMode.CBC)
            {

                TransformCbc(b, c, d, e, g);
            }
            else if (cipherMode == CipherMode.OFB)
            {
                if (feedbackBits == 8)
                {
                    TransformOfb8(b, c, d, e, g);
                }
                else
                {
                    TransformOfbBlocks(b, c, d, e, g);
                }
            }
            else if (cipherMode == CipherMode.CFB)
            {
                if (feedbackBits == 8)
                {
                    TransformCfb8(b, c, d, e, g);
                }
                else
                {
                    TransformCfbBlocks(b, c, d, e, g);
                }
            }
            else if (cipherMode == CipherMode.CTS)
            {
                h = TransformWithCarry(b, c, d, e, g);
                return h;
            }
            h = d;
            return h;
        }


        /// <summary>
        /// Never holds more than two blocks. Whenever it transforms, it keeps more than one block
        /// back. Example with 16-byte blocks: an empty carry plus 16 bytes does not exceed 32, so
        /// all 16 are stored and 0 is returned. A following 24 bytes gives a total of 40, so the
        /// loop stops at h = 16. The first 16 bytes of carry-then-input go through TransformCbc
        /// into e, and the other 24 are kept.
        /// </summary>
        protected int TransformWithCarry(byte[] b, int c, int d, byte[] e, int g)
        {
            int h = 0;

            while (carryLength + d - h > 2 * inputBlockSize)
            {

                h += inputBlockSize;
            }
            if (h > 0)
            {
                byte[] j = new byte[carryLength + d];

                Array.Copy(carryBuffer, 0, j, 0, carryLength);

                Array.Copy(b, c, j, carryLength, d);

                TransformCbc(j, 0, h, e, g);

                // The tail is taken from the combined array, so carried bytes stay ahead of new
                // ones.
                carryLength = j.Length - h;

                Array.Copy(j, h, carryBuffer, 0, carryLength);
            }
            else
            {
                // Nothing is written to e in this branch, and 0 is returned.
                Array.Copy(b, c, carryBuffer, carryLength, d);
                carryLength += d;
            }

            int m = h;

            return m;
        }

        /// <summary>
        /// Value returned by CanReuseTransform.
        /// </summary>
        protected bool reuseEnabled = false;

        /// <summary>
        /// Value returned by CanTransformMultipleBlocks.
        /// </summary>
        protected bool multiBlockEnabled = false;

        /// <summary>
        /// InputBlockSize.
        /// </summary>
        protected int inputBlockSize = 0;

        /// <summary>
        /// OutputBlockSize.
        /// </summary>
        protected int outputBlockSize = 0;

        protected int feedbackBits = 0;

        protected Byte[] blockBuffer = null;

        protected Byte[] iv = null;

        protected CipherMode cipherMode = CipherMode.ECB;

        protected PaddingMode paddingMode = PaddingMode.None;

        /// <summary>
        /// When true, TransformBlock skips trimming and mode dispatch and reports the full input
        /// length.
        /// </summary>
        protected Boolean useRawTransform = false;

        /// <summary>
        /// Holds bytes between TransformWithCarry calls; carryLength counts the valid prefix.
        /// </summary>
        protected Byte[] carryBuffer = null;

        protected int carryLength = 0;

        private bool disposed = false;
    }
}
