/*
 * Integer codes for a command's kind: text (0x1), table (0x200) or procedure (0x4).
 */
namespace EvdeFen.Sql {
    public class CommandTypes {
        public const int TEXT = 0x1;
        public const int TABLE = 0x200;
        public const int PROCEDURE = 0x4;
    }
}
