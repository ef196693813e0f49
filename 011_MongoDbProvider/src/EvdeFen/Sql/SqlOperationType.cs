/*
 * Binary operators in expressions: concatenation, arithmetic and bitwise AND.
 */
namespace EvdeFen.Sql
{
    public enum SqlOperationType
    { 
        CONCAT,
        PLUS,
        MINUS,
        MULTIPLY,
        DIVIDE,
        MODULUS,
        BitwiseAND
    }
}
