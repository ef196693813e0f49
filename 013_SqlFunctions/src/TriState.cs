/*
 * Provides three shared TriState constants: True, False, and Unknown, which holds a null value.
 * Two static combiners map a pair of items onto these constants by comparing each item with Equals
 * against True and False.
 */
using System;
using System.Runtime.CompilerServices;

namespace SqlFunctions
{
    /// <summary>
    /// Three-valued boolean constant: true, false or unknown.
    /// </summary>
    internal class TriState : ConstantOperand
    {
        /// <summary>
        /// Returns True when either side equals True, False only when both equal False, and Unknown
        /// otherwise; True with Unknown gives True, False with Unknown gives Unknown.
        /// </summary>
        public static TriState CombineAnd(IComparableItem left, IComparableItem right)
        { 
            if( left.Equals(True) || right.Equals(True) )
            { return True; }
            if( left.Equals(False) && right.Equals(False) )
            { return False; } 
            return Unknown;
        }    
        /// <summary>
        /// Returns True only when both sides equal True, False when either equals False, and
        /// Unknown otherwise; False with Unknown gives False, True with Unknown gives Unknown.
        /// </summary>
        public static TriState CombineOr(IComparableItem left, IComparableItem right)
        { 
            if( left.Equals(True) && right.Equals(True) )
            { return True; } 
            if( left.Equals(False) || right.Equals(False) )
            { return False; } 
            return Unknown;
        }
        /// <summary> Private constructor; use the True, False or Unknown constants of the type </summary>
        private TriState()
        :base(null, null)
        { }
        private TriState(bool value) : base( value, value ? "true" : "false" )
        { }
        /// <summary>
        /// An unknown value prints the same text as ConstantOperand.Null.
        /// </summary>
        public override string ToString() 
        {
           object value;
           value = GetItem();
           if(value == null)
              return ConstantOperand.Null.ToString();
           return ( base.ToString() );
        }
        /// <summary>
        /// Builds a new instance with the same value rather than returning one of the shared
        /// constants.
        /// </summary>
        public override IComparableItem CloneWithLabel() 
        { 
           object value;
           value = GetItem();
           if(value == null)
              return(new TriState());
           return new TriState( (bool)value ); 
        }
        /// <summary>
        /// Unknown hashes to -0x7FFFFFFF, true to int.MaxValue and false to 0, giving the three
        /// states distinct codes.
        /// </summary>
        public override int GetHashCode()
        {
            object value;
            value = GetItem();
            if (value == null)
                return (int)-0x7FFFFFFF;
            return (bool)value ? int.MaxValue : 0;
        }

        /// <summary>
        /// Shared instances that CombineAnd and CombineOr return.
        /// </summary>
        public static TriState True = new TriState( true  ); 
        public static TriState False = new TriState( false ); 
        public static TriState Unknown = new TriState(); 
    }
}
