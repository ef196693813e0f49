/*
 * Abstract base that adds shallow copying to LineTerminators: Clone returns a MemberwiseClone, so
 * reference fields are shared, and since Equals keeps object's reference equality, a copy never
 * equals its original.
 */
namespace SqlFunctions
{
    using System;

    internal abstract class CloneableLineTerminators : LineTerminators, ICloneable
    {
        #region System.Object + ICloneable

        public virtual System.Object Clone()
        {
            System.Object uZ = MemberwiseClone();
            return uZ;
        }
        public override bool Equals(System.Object obj)
        {
            bool uZ = base.Equals(obj);
            return uZ;
        }
        public override int GetHashCode()
        {
            int uZ = base.GetHashCode();
            return uZ;
        }
        #endregion

        protected CloneableLineTerminators()
        {
        }
    }
}
