using System;

namespace SqlFunctions
{
    /// <summary>Immutable point class for affine coordinates.</summary>
    /// <remarks>
    /// Immutable point class for affine coordinates. It wraps two big numbers for
    /// the x and y coordinates. <see cref="Infinity"/> is the only predefined
    /// invalid point being defined.
    /// </remarks>
    internal sealed class EcPoint
    {
        private BigNumber xCoordinate = null;
        private BigNumber yCoordinate = null;

        /// <summary>The only predefined invalid point.</summary>
        /// <remarks>The only predefined invalid point.</remarks>
        public static readonly EcPoint Infinity = new EcPoint();

        /// <summary>
        /// Used only for Infinity, whose coordinates are both null.
        /// </summary>
        private EcPoint()
        {
            xCoordinate = yCoordinate = null;
        }

        /// <summary>
        /// Constructs the affine coordinates with x- and y- coordinate, both can't be <code>null</code>.
        /// </summary>
        /// <param name="x">x-coordinate, can't be <code>null</code>.</param>
        /// <param name="y">y-coordinate, can't be <code>null</code>.</param>
		
		public EcPoint(BigNumber x, BigNumber y)
		{
			bool check = x != null && y != null;
			if(!check)
			{
				throw new NullReferenceException("Affine coordinate x or y is null");
			}
			xCoordinate = x;
			yCoordinate = y;
		}
		
        /// <summary>Gets the x-coordinate.</summary>
        public BigNumber GetX()
        {
            BigNumber model = xCoordinate;
            return model;
        }

        /// <summary>Gets the y-coordinate.</summary>
        public BigNumber GetY()
        {
            BigNumber model = yCoordinate;
            return model;
        }

		public override bool Equals(object obj)
		{
			bool equal;
			bool check = !object.ReferenceEquals(null, obj);
			if(!check)
			{
				equal = false;
			}
			else
			{
				check = !object.ReferenceEquals(this, obj);
				if(!check)
				{
					equal = true;
				}
				else
				{
					// Infinity is never equal to another object, and getting here means obj is a
					// different reference; this also avoids comparing its null coordinates.
					check = !object.ReferenceEquals(this, Infinity);
					if(!check)
					{
						equal = false;
					}
					else
					{
						check = obj.GetType() == GetType();
						if(!check)
						{
							equal = false;
						}
						else
						{
							equal = xCoordinate.Equals(((EcPoint)obj).xCoordinate) && yCoordinate.Equals(((EcPoint)obj).yCoordinate);	
						}	
					}	
				}	
			}	
			return equal;
		}
		
        /// <summary>Calculates the hash code from the x and y coordinates.</summary>
        /// <returns>The hash code for Affine Coordinates.</returns>
        public override int GetHashCode()
        {
            int hash;
			// Infinity would throw on its null coordinates, so it hashes to 0.
			bool check = !Equals(Infinity);
			if(!check)
			{
				hash = 0;
			}
			else
			{
				// Because + binds tighter than <<, this shifts x's hash left by 5 plus y's hash.
				hash = xCoordinate.GetHashCode() << 5 + yCoordinate.GetHashCode();
			}
			return hash;	
        }
    }
}
