using System;

namespace MongoDbProvider
{
    /// <summary>
    /// [KO] 응답 메시지의 Wire data를 읽어 파서에 전달하는 기본 클래스입니다.
    /// [EN] Base class that reads the wire data of reply messages and passes it to a parser.
    /// </summary>
    internal abstract class ResponseReaderBase
    {
        private readonly MongoConnectionSettings settings;
        private readonly byte[] buffer = new byte[4096];

        protected internal ResponseReaderBase(MongoConnectionSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// [KO] 수신 버퍼의 데이터를 모두 읽어 파서에 전달합니다.
        /// [EN] Reads all data of the receive buffer and passes it to the parser.
        /// </summary>
        protected internal void FeedParser(StreamBuffer stream, ResponseParser parser, ReplyHeader header)
        {
            // Reads until the stream reports -1; a read of 0 loops again without feeding the
            // parser.
            while (true)
            {
                int read = stream.Read(buffer);
                if (read > 0)
                {
                    try
                    {
                        parser.Write(buffer, 0, read);
                    }
                    catch (Exception e)
                    {
                        // Any parser failure is rethrown as a ResolverException carrying the
                        // original error text.
                        throw new ResolverException("feedData2Parser", StringUtil.Pd(e));
                    }
                }

                if (read == -1)
                {
                    break;
                }
            }

            // Data left unread after -1 means the reply was not fully consumed, which is reported
            // as an error naming the reply's owner.
            if (!stream.IsDrained())
            {
                throw MessageResources.CreateException(null, "Unable to read the documents of reply message response to {0}.", new object[] { header.GetOwner().w() });
            }
        }

        /// <summary>
        /// [KO] 응답 문서에 오류 정보가 있는지 확인하고, 읽기 위치를 되돌립니다.
        /// [EN] Checks the reply document for error information and restores the read position.
        /// </summary>
        protected internal void ReadReply(StreamBuffer stream, ReplyHeader header)
        {
            // Parses the first reply document only for code, $err and errmsg, then rewinds so the
            // real parser can read the same bytes again.
            IRowBatch rows = new ResultRowBuffer();
            PathNode[] paths = PathNode.ParseDotRecords("code, $err, errmsg", "code, $err, errmsg");
            DocumentWriter writer = new DocumentWriter(settings, rows, paths);
            int start = stream.GetCurrentIndex();
            this.FeedParser(stream, writer, header);

            if (rows.RowCount() == 0)
            {
                // No document parsed: rewind anyway so the caller's parser starts at the same
                // place.
                stream.SetCurrentIndex(start);
            }
            else
            {
                object[] row = rows.GetRow(0);
                object code = row[0];
                string err = (string)row[1];
                string errmsg = (string)row[2];

                // $err is checked before errmsg, so when both are set only $err is reported.
                if (!StringUtil.IsEmpty(err))
                {
                    throw MessageResources.CreateException("ReplyResultSet", "Error code: [{0}] - \"{1}\".", new object[] { code, err });
                }

                if (!StringUtil.IsEmpty(errmsg))
                {
                    throw MessageResources.CreateException("ReplyResultSet", "Error code: [{0}] - \"{1}\".", new object[] { code, errmsg });
                }

                stream.SetCurrentIndex(start);
            }
        }
    }
}
