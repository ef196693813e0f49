/*
 * Base for the stages that build the server-side query statement from a QueryTranslator's
 * analysis. CreateStage picks a concrete subclass from the translator's final pushdown rank.
 * GetQueryStatement calls that subclass's BuildStatement on first use and caches the result for
 * later calls. MakeUnique hands out names suffixed from a counter that all stages share.
 */
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// パーシャル実行（サーバーサイド実行）クエリ生成の共通ヘルパークラス。
    /// </summary>
    internal abstract class QueryStage
    {
        /// <summary>
        /// パーシャル実行（サーバーサイド実行）クエリ分析クラス
        /// </summary>
        private QueryTranslator translator;

        /// <summary>
        /// パーシャル実行では未サポートの問合せ文のパートを
        /// ローカルで実行するため、対象外のパート（クエリ）を取り除いた
        /// 問い合わせ文。
        /// </summary>
        private SqlQueryStatement statement;

        /// <summary>
        /// The translator is only stored here; BuildStatement reads it the first time
        /// GetQueryStatement is called.
        /// </summary>
        public QueryStage(QueryTranslator translator)
        {
            this.translator = translator;
        }

        /// <summary>
        /// サーバーサイド実行で実行する問い合せ文を取得する。
        /// </summary>
        public SqlQueryStatement GetQueryStatement()
        {
            SqlQueryStatement result;
            // The null check makes the build lazy and one-time; a BuildStatement that returned
            // null would be called again on every request.
            if (statement == null)
            {
                statement = BuildQueryStatement();
            }
            result = statement;
            return result;
        }

        private SqlQueryStatement BuildQueryStatement()
        {
            SqlQueryStatement result = BuildStatement(translator);
            return result;
        }

        /// <summary>
        /// このパーシャル問い合わせ文を実行したあとに、
        /// ローカルにフェッチを行うかを取得する。
        /// </summary>
        public virtual bool CanCache()
        {
            // Subclasses override this to opt out of the local fetch; the base answer is always
            // true.
            bool result = true;
            return result;
        }

        protected abstract SqlQueryStatement BuildStatement(QueryTranslator translator);

        /// <summary>
        /// ドライバー、生成しようとしたパーシャル実行文、
        /// 生成しようとしたパーシャル実行文へのサポート状態
        /// に基づくパーシャル実行文の各環境を構築する。
        /// </summary>
        public static QueryStage CreateStage(QueryTranslator translator)
        {
            QueryStage stage;
            // Each listed rank maps to exactly one stage. Any rank not listed, such as None, falls
            // to the default SelectListRewriter. Full is the rank that stays when nothing is
            // unsupported, and it maps to FinalNullRewriter.
            switch (translator.GetPushdownRank())
            {
                case OperationRank.Where:
                    stage = new ExtendedJoinRewriter(translator);
                    break;
                case OperationRank.Join:
                    stage = new JoinEliminationRewriter(translator);
                    break;
                case OperationRank.Grouping:
                    stage = new AggregateRewriter(translator);
                    break;
                case OperationRank.Having:
                    stage = new DerivedTableRewriter(translator);
                    break;
                case OperationRank.OrderBy:
                    stage = new OrderByRewriter(translator);
                    break;
                case OperationRank.Offset:
                    stage = new LimitAdjustRewriter(translator);
                    break;
                case OperationRank.Limit:
                    stage = new LimitOffsetRewriter(translator);
                    break;
                case OperationRank.SubSelect:
                    stage = new NullRewriter(translator);
                    break;
                case OperationRank.Union:
                    stage = new ChainedNullRewriter(translator);
                    break;
                case OperationRank.SelectListItem:
                    stage = new DerivedNullRewriter(translator);
                    break;
                case OperationRank.Full:
                    stage = new FinalNullRewriter(translator);
                    break;
                default:
                    stage = new SelectListRewriter(translator);
                    break;
            }
            return stage;
        }

        public static string MakeUnique(string name)
        {
            // The counter is static, so suffixes differ across all stages and calls. The
            // post-increment uses the value before the increment: the first call with "t" yields
            // "t1000" and the next yields "t1001".
            string result = (name + counter++);
            return result;
        }

        private static int counter = 1000;
    }
}
