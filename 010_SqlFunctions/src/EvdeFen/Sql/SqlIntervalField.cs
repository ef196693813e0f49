/*
 * Describes one interval field as a field type plus an array of SqlValue parameters, and can make
 * a deep copy of itself.
 */
using System;
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
    public sealed class SqlIntervalField : ISqlCloneable
    {
        private SqlIntervalFieldTypes _fieldType;
        private SqlValue[] _paras;

        public SqlIntervalField(SqlIntervalFieldTypes fieldType, SqlValue[] paras)
        {
            _fieldType = fieldType;
            _paras = paras;
        }

        public SqlIntervalFieldTypes GetFieldType()
        {
            SqlIntervalFieldTypes retVal = _fieldType;
            return retVal;
        }

        /// <summary>
        /// Returns the stored array itself, so a change to one of its elements also changes this
        /// field.
        /// </summary>
        public SqlValue[] GetParas()
        {
            SqlValue[] retVal = _paras;
            return retVal;
        }

        public System.Object Clone()
        {
            // Each parameter is cloned on its own, so the copy shares no SqlValue objects with
            // this field; a null array or null element throws here.
            SqlValue[] newParas = new SqlValue[_paras.Length];
            for (int i = 0; i < _paras.Length; i++)
            {
                newParas[i] = (SqlValue)_paras[i].Clone();
            }
            SqlIntervalField copy = new SqlIntervalField(_fieldType, newParas);
            return copy;
        }
    }
}
