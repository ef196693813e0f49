/*
 * Visits one ResultRow. The ISchemaEditor call variants take one as their listener.
 */
using EvdeFen.Sql;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace SqlFunctions {
  internal interface IRowVisitor {
    void Visit(ResultRow row);
  }
}
