/*
 * Codes for where a function is looked up: automatic (0), client (1) or server (2).
 */
namespace EvdeFen.Sql {
    public class FunctionSearchOptions {
        public const int SEARCH_OPTION_AUTO = 0;
        public const int SEARCH_OPTION_CLIENT = 1;
        public const int SEARCH_OPTION_SERVER = 2;
    }    
}
