/*
 * Reuses all DB2 dialect behavior but reports a different provider name, and copies made by
 * CreateDialect keep that variant.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
internal sealed class Db2ClrDialect : Db2Dialect2 {
  public Db2ClrDialect() {
    SetProviderName("System.Data.CData.DB2");
  }

  public override string GetProviderName() {
    return "System.Data.CData.DB2";
  }

  protected internal override DialectSupport CreateDialect() {
    return new Db2ClrDialect();
  }
}
}
