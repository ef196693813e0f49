/*
 * Integer codes for how a command runs: default (0), schema only (2) or single row (8).
 */
namespace EvdeFen.Sql {
    public class CommandBehaviors {
        public const int DEFAULT = 0;
        public const int SCHEMA_ONLY = 2;
        public const int SINGLE_ROW = 8;
    }
}
