/*
 * Codes for imported (0x1) and exported (0x2) foreign keys, each its own bit.
 */
namespace EvdeFen.Sql {
    public class ForeignKeyTypes {
        public const int IMPORT_KEY = 0x1;
        public const int EXPORT_KEY = 0x2;
    }
}
