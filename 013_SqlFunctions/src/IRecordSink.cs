/*
 * Extends IFileUploader with catalog output. BeginEntry and EndEntry take an integer position.
 * Other members write metadata, table names, classes, objects, typed values with byte parameters,
 * maps with null flags, and column and type rows whose parameters are named after catalog fields.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IRecordSink : IFileUploader {
    void WriteMetadata(int epos, String metaData);
    void EndEntry(int epos);
    void WriteCatalogInfo(string catalog, int numrows, string revision);
    void BeginEntry(int epos);
    void WriteEntry(int epos, String objName);
    void WriteTableName(int epos, String schName, String tabName);
    void WriteClass(int epos, String vclass);
    void WriteObject(String objData, String objType);
    void WriteValue(int epos, long int64Value, int type, byte[] parameter);
    void WriteMap(String mapData,bool[] jQNulls);
    void WriteColumn(String TABLE_CAT, String TABLE_SCHEM, String TABLE_NAME, String COLUMN_NAME, String DATA_TYPE, bool nullable);
    void WriteType(String TABLE_CAT, int r, String JQType);
  }
}
