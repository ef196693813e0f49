/*
 * Pairs a data access option code with an optional data context Type. Default and EnhancedQuery
 * are shared preset instances for the two codes, both with no type.
 */
using System;

namespace EvdeFen.Sql {
    public class DataAccessOptions {
        public const int OPTION_TYPE_DEFAULT = 0;
        public const int OPTION_TYPE_ENHANCED_QUERY = 1;

        public static DataAccessOptions Default = new DataAccessOptions(OPTION_TYPE_DEFAULT, null);
        public static DataAccessOptions EnhancedQuery = new DataAccessOptions(OPTION_TYPE_ENHANCED_QUERY, null);

        public readonly int OptionType;
        public readonly Type DataContextClass; //may be null.

        public DataAccessOptions(int optionType, Type dataContextClass) {
            OptionType = optionType;
            DataContextClass = dataContextClass;
        }
    }
}
