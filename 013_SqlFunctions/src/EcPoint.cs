/*
 * Represents a curve point by its two affine coordinates, with one shared instance standing for
 * the point at infinity, whose coordinates are both null. The public constructor requires both
 * coordinates, so the null pair exists only in that shared Infinity object, and other code tests
 * for infinity by comparing against it.
 */
using System;

namespace SqlFunctions
{
    internal sealed class EcPoint
    {

        /// <summary>
        /// Represents the x-coordinate. 
        /// </summary>
        public BigInteger AffineX()
        {
            return affineX;
        }



        /// <summary>
        /// Represents the y-coordinate.
        /// </summary>
        public BigInteger AffineY()
        {
            return affineY;
        }


        #region Constructors
        // Constructs the point at infinity.
        private EcPoint()
        {
            affineX = affineY = null;
        }

        /// <summary>
        /// Constructs a point with the given affine coordinates.
        /// </summary>
        /// <param name="x">
        /// The x-coordinate.
        /// </param> 
        /// <param name="y">
        /// The y-coordinate.
        /// </param> 
        public EcPoint(BigInteger x, BigInteger y)
        {
            // Rejecting null keeps the null coordinate pair reserved for Infinity.
            if (x == null || y == null)
            {
                throw new NullReferenceException("Affine coordinate x or y is null");
            }
            affineX = x;
            affineY = y;
        }
        #endregion

        #region Override
        /// <summary>
        /// The reference check runs before the Infinity check, so Infinity equals only itself. Any
        /// other comparison made on Infinity returns false before reaching the coordinate
        /// comparison, which would dereference its null x.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(null, obj))
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (object.ReferenceEquals(this, Infinity))
            {
                return false;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            EcPoint other = (EcPoint)obj;
            return affineX.Equals(other.affineX) && affineY.Equals(other.affineY);
        }

        public override int GetHashCode()
        {
            // For Infinity itself, Equals succeeds on the reference check, so it hashes to 0.
            if (Equals(Infinity))
            {
                return 0;
            }

            return affineX.GetHashCode() << 5 + affineY.GetHashCode();
        }
        #endregion

        #region Shared Data
        /// <summary>
        /// Point at infinity.
        /// </summary>
        public static readonly EcPoint Infinity = new EcPoint();
        #endregion

        #region Protected Data
        private BigInteger affineX = null;
        private BigInteger affineY = null;
        #endregion
    }
}
