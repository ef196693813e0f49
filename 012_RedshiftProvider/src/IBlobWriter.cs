/*
 * Declares a writer whose five methods take data to write and return nothing: a byte blob with a
 * name, offset and index, a name array with a flag array, a range of table rows, an index mask,
 * and a limit.
 */
using RedshiftProvider;

using EvdeFen.Sql;

using System.Data.CData.Redshift;

#pragma warning disable 1418, 618
using CData;
using System.Linq.Expressions;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys.Internal;

namespace RedshiftProvider {
  internal interface IBlobWriter {
    void WriteBlob(byte[] data,string name,long offset,int index);

    void WriteFlags(string[] names,bool[] flags);

    void WriteRows(string table,int index,int count,string name,bool[] flags);

    void WriteMask(int index,bool[] mask);

    void WriteLimit(int limit);
    }
}
