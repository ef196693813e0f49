/*
 * Stores string-keyed rows in a single file, reading and rewriting the whole file on every access.
 * The file holds one record per row, each written by ConnectionStringWriter and ended by a "\0"
 * character. A record holds the row key under "key", followed by the row's non-null fields. GetRow
 * and PutRow parse the full content into a key-to-row table, and PutRow changes one entry and
 * writes everything back. Open must be called before any access, and a static lock serializes
 * access among all instances within the process.
 */
using System;
using System.IO;
using System.Text;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class FileStorage : IRowStore
    {
        /// <summary>
        /// This lock is shared by every instance, so two FileStorage objects on the same path in
        /// one process cannot interleave their read-modify-write steps.
        /// </summary>
        private static readonly object syncRoot = new object();
        private FileStream stream;
        private string filePath;

        public FileStorage(string FilePath)
        {
            stream = null;
            filePath = FilePath;
        }

        public void Open()
        {
            try
            {
                // Reopening closes any earlier stream first, so only one handle is held.
                if (stream != null)
                {
                    stream.Close();
                }

                // OpenOrCreate makes a missing file start empty. FileShare.ReadWrite lets other
                // handles open the file at the same time, so exclusion between processes is not
                // provided here.
                stream = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            }
            catch (IOException exception)
            {
                throw new DetailedException("SharedStorage", Utilities.GetExceptionMessage(exception), exception);
            }
        }

        public void Close()
        {
            try
            {
                if (stream != null)
                {
                    stream.Close();
                    // Clearing the field makes a second Close do nothing.
                    stream = null;
                }
            }
            catch (IOException exception)
            {
                throw new DetailedException("SharedStorage", Utilities.GetExceptionMessage(exception), exception);
            }
        }

        public ResultRow GetRow(string key)
        {
            lock (syncRoot)
            {
                string value = ReadContent();
                TypedHashtable<string, ResultRow> rows = ParseRows(value);
                if (rows.ContainsKey(key))
                {
                    return rows.GetItem(key);
                }

                return null;
            }
        }

        /// <summary>
        /// Performs a read-modify-write of the whole file: a missing key is added, an existing one
        /// is replaced, and all other rows are written back.
        /// </summary>
        public void PutRow(string key, ResultRow value)
        {
            lock (syncRoot)
            {
                string value2 = ReadContent();
                TypedHashtable<string, ResultRow> rows = ParseRows(value2);
                rows.SetItem(key, value);
                value2 = SerializeRows(rows);
                WriteContent(value2);
            }
        }

        private TypedHashtable<string, ResultRow> ParseRows(string strMapList)
        {
            TypedHashtable<string, ResultRow> rows = new TypedHashtable<string, ResultRow>();
            try
            {
                string[] array = StringSlicer.g(strMapList, "\0");
                string[] array2 = array;
                for (int i = 0; i < array2.Length; i++)
                {
                    string text = array2[i];
                    ConnectionStringParser parser = new ConnectionStringParser(text);
                    // The first pair of each record supplies the row key from its Tertiary value.
                    // Later pairs give field names (Secondary) and values (Tertiary).
                    ColumnNames pair = parser.ParseNext();
                    if (pair != null)
                    {
                        string key = pair.Tertiary;
                        ResultRow oMap = RecordFactory.CreateEmpty();
                        while (true)
                        {
                            pair = parser.ParseNext();
                            if (pair == null)
                            {
                                break;
                            }

                            // Pairs with a null value are skipped, which matches SerializeRows
                            // never writing null fields.
                            if (pair.Tertiary != null)
                            {
                                oMap.SetField(pair.Secondary, pair.Tertiary);
                            }
                        }

                        // A record without a key value is dropped, and when a key appears twice
                        // the later record wins.
                        if (key != null)
                        {
                            rows.SetItem(key, oMap);
                        }
                    }
                }

                return rows;
            }
            catch (Exception exception)
            {
                throw new DetailedException("ShareStorage", ExceptionFormatter.L(exception), exception);
            }
        }

        private string SerializeRows(TypedHashtable<string, ResultRow> mapList)
        {
            StringBuilder stringBuilder = new StringBuilder();
            IObjectHolder keys = mapList.GetKeyList();
            while (keys.IsDirty())
            {
                ConnectionStringWriter writer = new ConnectionStringWriter();
                string key = (string)keys.GetObject();
                // The key is written first so that ParseRows reads it as the record's key pair.
                writer.Append("key", key);
                ResultRow oMap = mapList.GetItem(key);
                string[] array = oMap.GetFieldNames();
                string[] array2 = array;
                for (int i = 0; i < array2.Length; i++)
                {
                    string text = array2[i];
                    string text2 = oMap.GetValueByName(text);
                    if (text2 != null)
                    {
                        writer.Append(text, text2);
                    }
                }

                stringBuilder.Append(writer.Build() + "\0");
            }

            return stringBuilder.ToString();
        }

        private string ReadContent()
        {
            try
            {
                stream.Seek(0L, SeekOrigin.Begin);
                // Reads from the start in 255-byte chunks until Read returns 0, then decodes the
                // collected bytes as UTF-8, the same encoding WriteContent uses.
                byte[] array = new byte[255];
                ByteBuffer buffer = new ByteBuffer();
                int num;
                while ((num = stream.Read(array, 0, 255)) != 0)
                {
                    buffer.Xo(array, 0, num);
                }

                return Encoding.UTF8.GetString(buffer.h());
            }
            catch (IOException exception)
            {
                throw new DetailedException("ShareStorage", ExceptionFormatter.L(exception), exception);
            }
        }

        private void WriteContent(string value)
        {
            try
            {
                stream.Seek(0L, SeekOrigin.Begin);
                // Truncating before writing keeps shorter new content from leaving bytes of the
                // old content at the end of the file.
                stream.SetLength(0L);
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
            }
            catch (IOException exception)
            {
                throw new DetailedException("ShareStorage", ExceptionFormatter.L(exception), exception);
            }
        }
    }
}
