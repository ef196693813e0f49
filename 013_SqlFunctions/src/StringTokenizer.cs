using System;

namespace SqlFunctions {

      /**
      * StringTokenizer splits a source string into tokens separated by any
      * of a set of delimiter characters.
      * Once initialized, it maintains its position and acts as an iterator.
      */
      internal sealed class StringTokenizer : BaseTokenizer {
      
      /** Current position in the source string. */
      private int position = 0;
      /** Start of the next token found by HasMoreTokens, or -1. */
      private int nextPosition = -1;

      /** Total length of string. */
      private int length = 0;

      /** The source string. */
      private string source = "";

      private string delimiters = " \t\n\r\f";

      /** Whether a delimiter is returned as a token of its own. */
      private bool returnDelimiters = false;

      /// <summary>
      /// Makes ReadToken ignore the position cached by HasMoreTokens.
      /// </summary>
      private bool delimitersChanged = false;

      /** The highest delimiter character. */
      private char maxDelimiter;
      /**
      * Default constructor.
      */
      internal StringTokenizer() {
         Reset();
      }

      /**
      * Resets the tokenizer to an empty source and whitespace delimiters.
      */
      public void Reset() {
         source = "";
         position = 0;
         nextPosition = -1;
         delimitersChanged = false;
         length = 0;
         // Reset keeps skipDelimiters true but leaves maxDelimiter as it was, which with an empty
         // source has no effect.
         delimiters = " \t\n\r\u000C";
         returnDelimiters = false;
         skipDelimiters = true;
      }

      /**
      * Sets a new source string and delimiters and starts from the beginning.
      */
      public void Initialize(string text, string delims) {
         position = 0;
         nextPosition = -1;
         delimitersChanged = false;
         source = text;
         // A null text throws here. maxDelimiter must be recomputed with every new delimiter set,
         // so keep ComputeMaxDelimiter at the end.
         length = source.Length;
         this.delimiters = delims;
         returnDelimiters = false;
         ComputeMaxDelimiter();
      }

      /**
      * Returns the next token.
      */
      public string NextToken() {
         return ReadToken();
      }

      /// <summary>
      /// Caches the highest delimiter so most characters skip the IndexOf lookup: anything above it
      /// cannot be a delimiter.
      /// </summary>
      private void ComputeMaxDelimiter() {
         if(this.delimiters == null) {
            maxDelimiter = '\0';
         }
         else {
            char highest = '\0';

            for(int i = 0; i < this.delimiters.Length; i++) {
               char current = this.delimiters[i];

               if(highest < current) {
                  highest = current;
               }
            }
            maxDelimiter = highest;
         }
      }

      internal StringTokenizer(string text, string delims, bool returnDelims) {
         this.position = 0;
         this.nextPosition = -1;
         this.delimitersChanged = false;
         this.source = text;
         this.length = text.Length;
         this.delimiters = delims;
         this.returnDelimiters = returnDelims;
         ComputeMaxDelimiter();
         this.skipDelimiters = true;
      }

      private int SkipDelimiterChars(int pos) {
         if(this.delimiters == null) {
            // A null delimiter set acts as no delimiters at all.
            this.delimiters = "";
         }
         int tmp = pos;
         if(!skipDelimiters) {
            return tmp;
         }
         // When delimiters are returned as tokens, none are skipped, so each one comes back as its
         // own token.
         while(!returnDelimiters && tmp < length) {
            char c = source[tmp];
            if(!(c <= maxDelimiter && delimiters.IndexOf(c) >= 0)) {
               break;
            }
            tmp++;
         }
         return tmp;
      }

      private int ScanToken(int pos) {
         int token = pos;

         while(token < length) {
            char c = source[token];
            if(c <= maxDelimiter && delimiters.IndexOf(c) >= 0) {
               break;
            }
            token++;
         }

         // A delimiter right at the start becomes a one-character token instead of an empty one
         // that would never advance.
         if(returnDelimiters && pos == token) {
            // We have encountered a zero length token
            char c = source[token];
            if(c <= maxDelimiter && delimiters.IndexOf(c) >= 0) {
               token++;
            }
         }

         return token;
      }

      /**
      * Returns whether another token is available.
      */
      public bool HasMoreTokens() {
         // Caches where the next token starts; ReadToken reuses it and so avoids scanning again.
         nextPosition = SkipDelimiterChars(position);
         return nextPosition < length;
      }

      public string ReadToken() {
         if(nextPosition >= 0 && !delimitersChanged) {
            position = nextPosition;
         }
         else {
            position = SkipDelimiterChars(position);
         }
         delimitersChanged = false;
         nextPosition = -1;
         int start = position;

         if(position < length) {
            position = ScanToken(position);
            // Without skipping, the delimiter after the token is consumed here and left out of the
            // result, so adjacent delimiters give empty tokens.
            if(!skipDelimiters) {
               position++;
               return StringUtil.iL(source, start, position - 1);
            }
            else {
               return StringUtil.iL(source, start, position);
            }
         }
         // Past the end, reads return "" rather than throwing.
         return "";
      }
      
      public override bool jq() {
      return HasMoreTokens();
      }

      public override object jj() {
               return ReadToken();
      }     
            
        public void SetSkipDelimiters(bool skip) {
            skipDelimiters = skip;
        }

        private bool skipDelimiters = true;
      }
      }
