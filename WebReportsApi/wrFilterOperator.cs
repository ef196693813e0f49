namespace WebReports.Api
{
    /// <summary>Comparison of a report filter. The later names are other spellings of the same values.</summary>
    public enum wrFilterOperator
    {
        EqualTo = 0, NotEqualTo = 1, GreaterThan = 2, GreaterThanOrEqualTo = 3, LessThan = 4, LessThanOrEqualTo = 5,
        Between = 6, NotBetween = 7, OneOf = 8, NotOneOf = 9, StartsWith = 10, NotStartsWith = 11,
        EndsWith = 12, NotEndsWith = 13, Contains = 14, NotContains = 15,
        Equal = EqualTo, Equals = EqualTo, NotEqual = NotEqualTo, GreaterThanEqual = GreaterThanOrEqualTo,
        LessThanEqual = LessThanOrEqualTo, valueLessThanEqual = LessThanOrEqualTo, InList = OneOf, NotInList = NotOneOf,
        contains = Contains
    }
}
