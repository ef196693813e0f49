/*
 * Turns a calc engine's postfix token list into a tree of function and value nodes, then renders
 * that tree as SQL text by substituting each node's translated arguments into a per-function
 * format string looked up in a lowercase-keyed dictionary. The constructor reverses the tokens,
 * flags function names missing from the dictionary, builds the tree right away and, when every
 * function is known, checks each call's argument count against the available formats. Tree
 * building walks the reversed list once through a shared cursor, so GetNextToken calls must follow
 * the tree's depth-first order.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using Infragistics.WebUI.CalcEngine;
using System.Web;

namespace Infragistics.WebUI.UltraWebCalcManager
{
    //We should have one of these per formula, based on the token list
    public class FormulaParser
    {
        private List<string> formulaArguments = new List<string>();

        private Tree<string> ast;

        public List<IUltraCalcFormulaToken> TokenList;

        /// <summary>
        /// Maps lowercase function names to alternative format strings, one per supported argument
        /// count; when null, the unknown-function and argument-count checks are skipped.
        /// </summary>
        private Dictionary<string, string[]> dbConnectFunctionDictionary;

        /// <summary>
        /// Cursor into the reversed TokenList; it starts at -1 so the first GetNextToken reads
        /// index 0.
        /// </summary>
        private int currentTokenidx;

        public bool ContainsInvalidFunction;

        public bool InvalidArgCount;

        public static Regex VariableRegex = new Regex(@"vtok!:\d+", RegexOptions.Compiled);
        public static Regex ParameterRegex = new Regex(@"ptok!:\d+", RegexOptions.Compiled);
        /// <summary>
        /// Matches placeholders such as {0}; distinct matches are counted to learn how many
        /// arguments a format string takes.
        /// </summary>
        public static Regex ArgumentCountRegex = new Regex(@"{([0-9]+?)}", RegexOptions.Compiled);
        public static Regex MonthNameArgRegex = new Regex(@"'CalendarMonth([0-9]+)'", RegexOptions.Compiled);

        public List<string> InvalidFunctionList;

        public List<string> InvalidFunctionArgList;


        public FormulaParser(List<IUltraCalcFormulaToken> tokenList, Dictionary<string, string[]> functionDictionary = null)
        {
            this.InvalidFunctionList = new List<string>();
            this.InvalidFunctionArgList = new List<string>();
            this.dbConnectFunctionDictionary = functionDictionary;
            this.TokenList = new List<IUltraCalcFormulaToken>();
            this.currentTokenidx = -1;

            //Rearrange our tokens so that the last token
            //is the first one, we do this because our tokens
            //are in Reverse Polish Notation (Postfix)
            foreach (var token in tokenList)
            {
                // Inserting each token at index 0 reverses the list, so postfix "A B f" becomes "f
                // B A" with the outer call first.
                TokenList.Insert(0, token);

                //Check for an unknown function
                if (token is UltraCalcFunctionToken && this.dbConnectFunctionDictionary != null && !this.dbConnectFunctionDictionary.ContainsKey(((UltraCalcFunctionToken)token).GetFunctionName().ToLower()))
                {
                    this.ContainsInvalidFunction = true;

                    this.InvalidFunctionList.Add(((UltraCalcFunctionToken)token).GetFunctionName());
                }
            }

            // Reading Ast forces the tree to be built now, because ValidateArgCount walks it.
            var ast = this.Ast;

            if (!this.ContainsInvalidFunction && this.dbConnectFunctionDictionary != null)
            {
                this.ValidateArgCount();
            }   
        }

        public Tree<string> Ast
        {
            get
            {
                // Built once on first read; later reads reuse the same tree.
                if (this.ast == null)
                {
                    this.GenerateAst();
                }

                return this.ast;
            }
        }

        public string[] FormulaArguments
        {
            get
            {
                if (this.ast == null)
                {
                    this.GenerateAst();
                }

                return this.formulaArguments.ToArray();
            }
        }

        public Tree<string> GenerateAst()
        {
            this.ast = new Tree<string>();

            //This is a RPN stack implementation: the first token is the
            //outermost function (or a single value), followed by its arguments

            IUltraCalcFormulaToken token = this.GetNextToken();

            // The first token is either the outermost call or, for a formula that is a single
            // value, that only value.
            if (token is UltraCalcFunctionToken)
            {
                this.ParseFunctionToken((UltraCalcFunctionToken)token);
            }
            else
            {
                this.ParseValueToken((UltraCalcValueToken)token);
            }

            return this.ast;
        }

        private void ParseFunctionToken(UltraCalcFunctionToken token)
        {
            // Adding a branch makes it the tree's current node, so the argument nodes added next
            // become its children.
            this.ast.AddNode(token.GetFunctionName(), TreeNodeType.Branch, this.currentTokenidx);

            int argCount = token.GetArgumentCount();

            // Each argument consumes tokens recursively; in reversed order the last argument is
            // read first, and because the tree inserts children at the front, "f B A" ends with
            // children [A, B]. If the list holds fewer tokens than the counts demand, the List
            // indexer throws.
            for (int i = 0; i < argCount; i++)
            {
                var nextToken = this.GetNextToken();

                if (nextToken is UltraCalcFunctionToken)
                {
                    this.ParseFunctionToken((UltraCalcFunctionToken)nextToken);
                }
                else
                {
                    this.ParseValueToken((UltraCalcValueToken)nextToken);
                }
            }

            // Moves the current node back to the parent so the caller's remaining arguments attach
            // to it.
            this.ast.EndChildren();
        }

        private void ParseValueToken(UltraCalcValueToken token)
        {
            //Variables, parameters and strings are quoted; other values stand alone
            UltraCalcValue val = token.Value;

            string value = val.ToString();

            if (VariableRegex.IsMatch(value) || val.IsString || ParameterRegex.IsMatch(value))
            {
                // Doubling embedded quotes keeps the literal intact, e.g. O'Brien becomes
                // 'O''Brien'.
                value = value.Replace("'", "''");//Escape single quotes

                value = "'" + value + "'";
            }

            this.ast.AddNode(value, TreeNodeType.Leaf, this.currentTokenidx);
        }

        private IUltraCalcFormulaToken GetNextToken()
        {
            this.currentTokenidx++;

            return this.TokenList[currentTokenidx];
        }

        public string GetFormulaSql()
        {
            var root = this.Ast.Root;

            // A formula that is a single value needs no dictionary lookup and returns its text as
            // is.
            if (root.Type == TreeNodeType.Leaf)
            {
                return root.Name;
            }

            var rootSql = this.TranslateBranchNode(root);

            return rootSql;
        }

        /// <summary>
        /// Recursive translation of Branches into Leaves via lookup in dictionary
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private string TranslateBranchNode(TreeNode<string> node)
        {
            //node.Name is the Key not the value

            List<object> nodeArgs = new List<object>();

            foreach (var arg in node.Children)
            {
                if (arg.Type == TreeNodeType.Branch)
                {
                    // Children are translated first, so nested calls become SQL fragments that are
                    // substituted into the parent's format.
                    nodeArgs.Add(TranslateBranchNode(arg));
                }
                else
                {
                    nodeArgs.Add(arg.Name);
                }
            }

            string sqlFormat = GetSqlFunctionByTreeNode(node, node.Children.Count());

            // Example: with "concat" mapped to "CONCAT({0}, {1})" and leaf children 'a' and 'b',
            // the result is CONCAT('a', 'b').
            var sql = string.Format(sqlFormat, nodeArgs.ToArray());      

            return sql;
        }

        private string GetSqlFunctionByTreeNode(TreeNode<string> node, int argCount)
        {
            if (!this.dbConnectFunctionDictionary.ContainsKey(node.Name.ToLower()))
            {
                throw new Exception("Unexpected Node: " + node.Name);
            }

            // Picks the first format whose distinct placeholder count equals argCount, so "{0} +
            // {0}" counts as one; returns null when no format fits that count.
            string SqlFormat = this.dbConnectFunctionDictionary[node.Name.ToLower()].FirstOrDefault(x => ArgumentCountRegex.Matches(x).OfType<Match>().Select(m => m.Value).Distinct().Count() == argCount);

            return SqlFormat;
        }

        /// <summary>
        /// Scan for incorrect argument counts. Since argument counts can differ based on the function we have to do
        /// a second pass which determines our overall return type/error type
        /// </summary>
        /// <param name="node"></param>
        private bool ValidateBranchNodeArgCount(TreeNode<string> node)
        {
            bool containsInvalidNode = false;

            foreach (var arg in node.Children)
            {
                if (arg.Type == TreeNodeType.Branch)
                {
                    // The recursive call comes before the || so every subtree is visited and all
                    // bad names are collected even after one is found.
                    containsInvalidNode = ValidateBranchNodeArgCount(arg) || containsInvalidNode;
                }
            }


            // Checked after the children, so InvalidFunctionArgList lists inner calls before the
            // calls that contain them.
            string SqlFormat = GetSqlFunctionByTreeNode(node, node.Children.Count());

            containsInvalidNode = containsInvalidNode || (SqlFormat == null);
           
            if(SqlFormat == null)
            {
                this.InvalidFunctionArgList.Add(node.Name);
            }

            return containsInvalidNode;
        }

        /// <summary>
        /// Validates the argument count, which is necessary because some functions
        /// accept a variable number of arguments.
        /// </summary>
        private void ValidateArgCount()
        {
            var root = this.Ast.Root;

            // A single-value formula has no calls to check, leaving InvalidArgCount false.
            if (root.Type == TreeNodeType.Leaf)
            {
                return;
            }

            this.InvalidArgCount = this.ValidateBranchNodeArgCount(root);
        }
    }
}
