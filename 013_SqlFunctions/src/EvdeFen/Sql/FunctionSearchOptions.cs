/*
 * Integer codes choosing whether functions are looked up automatically, on the client, or on the
 * server.
 */
namespace EvdeFen.Sql {
    public class FunctionSearchOptions
    {
        public const int SEARCH_OPTION_AUTO = 0;
        public const int SEARCH_OPTION_CLIENT = 1;
        public const int SEARCH_OPTION_SERVER = 2;
    }
}
