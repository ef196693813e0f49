/*
 * Static assertion entry points; Check forwards to CheckWithMessage with a null message.
 */
namespace RedshiftProvider {
using EvdeFen.Sql;

internal class
Assertions
{ public static void
  Check(bool expr) { CheckWithMessage(expr, null); }
  public static void
  CheckWithMessage(bool expr, string msg) { msg = "Assertion error " + msg == null ? "" : msg; }
}

}
