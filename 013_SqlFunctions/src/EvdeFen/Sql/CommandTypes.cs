/*
 * Integer codes for what a command's text names: plain text, a table, or a procedure.
 */
namespace EvdeFen.Sql {
    public class CommandTypes
    {
        public const int TEXT = 1;
        public const int TABLE = 512;
        public const int PROCEDURE = 4;
    }
}
