/*
 * Turns CIF text into tokens by walking it with a cursor made of two ranges. workingRange marks
 * the characters of the token being built, and lineRange counts line ends so that each token gets
 * its starting line. tokensFromString resets the state, and root then calls lineHead at each line
 * start. lineHead picks a ';' text block, a loop_ keyword or an ordinary line, and line reads one
 * token at a time, calling itself until a line end, a comment or the end of text. Each scanner
 * adds its token from the current range and then calls nextRange to start an empty range at the
 * next character. An unclosed ';' block or double-quoted string throws a plain Exception.
 */
using System.Collections.Generic;
using System;

namespace SELRATO
{
    /// <summary>
    /// Splits CIF text into a flat token list in one forward pass. It is not thread-safe, and each
    /// call returns a new token list.
    /// </summary>
    public class Z3DCIFLexer
    {
        public Z3DCIFLexer()
        {
            this.workingTokens = new List<Z3DCIFToken>();
        }

        /// <summary>
        /// Returns only this text's tokens; a list returned by an earlier call is left unchanged.
        /// </summary>
        public List<Z3DCIFToken> tokensFromString(string str)
        {
            // prepare must run first, because root and every helper read the targetString and both
            // ranges that it sets.
            this.prepare(str);
            this.root();
            return this.workingTokens;
        }

        private void prepare(string str)
        {
            this.targetString = str;
            this.workingTokens = new List<Z3DCIFToken>();
            this.workingRange = new NSRange(0, 0);
            this.lineRange = new NSRange(0, 0);
        }

        private void root()
        {
            while (!this.isNextEOF())
            {
                this.lineHead();
            }
        }

        private bool isNextEOF()
        {
            return (this.nextPosition() >= this.targetString.Length);
        }

        private Int32 nextPosition()
        {
            return this.workingRange.location + this.workingRange.length;
        }

        private void lineHead()
        {
            Char c = this.nextCharacter();

            // ';' opens a text block only as the first character a lineHead call sees; anywhere
            // else it is read as part of an item.
            if (c.Equals(';'))
            {
                this.stringBlock();
            }
            else if (c.Equals('l') && String.CompareOrdinal(this.targetString, this.nextPosition(), "loop_", 0, 5) == 0)
            {
                this.loop();
            }
            else
            {
                this.line();
            }
        }

        private Char nextCharacter()
        {
            return this.targetString[this.nextPosition()];
        }

        private void stringBlock()
        {
            // Worked trace: for ";\nabc\n;\n" the tokens are QuoteBegin ";", NewLine ";", String
            // "abc\n", QuoteEnd ";" and NewLine ";". newline reuses the range that still covers
            // the ';', and any text after a ';' on its line is passed over by incrementLine and
            // goes into no token.
            this.incrementPosition();
            this.addToken(Z3DCIFTokenType.Z3DCIFTokenQuoteBegin);
            this.newline();

            this.nextRange();

            // The block ends only at a ';' that starts a line, since each step consumes a whole
            // line including its line end.
            while (!this.isNextEOF() && this.nextCharacter() != ';')
            {
                this.incrementLine();
            }

            if (this.isNextEOF())
            {
                throw new Exception();
            }

            this.addToken(Z3DCIFTokenType.Z3DCIFTokenString);
            this.nextRange();

            if (this.isNextEOF())
            {
                return;
            }

            this.incrementPosition();
            this.addToken(Z3DCIFTokenType.Z3DCIFTokenQuoteEnd);
            this.newline();
            this.nextRange();
        }

        /// <summary>
        /// lineRange.length counts the line ends passed so far, so lineRange tracks a line number,
        /// not a character offset. A "\r\n" pair is passed in one step as one line end.
        /// </summary>
        private void incrementPosition()
        {
            // A "\r\n" pair counts as one line end, while "\n\r" counts as two.
            if (this.newlineCharacterSet().Contains(this.nextCharacter()))
            {
                if (String.CompareOrdinal(this.targetString, this.nextPosition(), "\r\n", 0, 2) == 0)
                {
                    this.workingRange.length++;
                }

                this.lineRange.length++;
            }

            this.workingRange.length++;
        }

        private HashSet<Char> newlineCharacterSet()
        {
            HashSet<Char> set = new HashSet<Char>();

            set.Add('\r');
            set.Add('\n');

            return set;
        }

        private void addToken(Z3DCIFTokenType type)
        {
            // The token gets the text of workingRange and the line number where that range starts.
            Z3DCIFToken token = Z3DCIFToken.tokeWithString(this.targetString, this.workingRange, this.lineRange.location, type);

            this.workingTokens.Add(token);
        }

        private void newline()
        {
            // When reached from line, the range is empty at the line end, so the NewLine token's
            // text is empty; incrementLine then consumes that line end.
            this.addToken(Z3DCIFTokenType.Z3DCIFTokenNewLine);
            this.incrementLine();
            this.nextRange();
        }

        private void incrementLine()
        {
            // Stops just after the next line end, or at the end of text if there is none.
            while (!this.isNextEOF() && !this.newlineCharacterSet().Contains(this.nextCharacter()))
            {
                this.incrementPosition();
            }

            if (this.isNextEOF() == false)
            {
                this.incrementPosition();
            }
        }

        private void nextRange()
        {
            // lineRange.location moves forward by the line ends the finished range passed, so it
            // stays the 0-based line of the next token's first character.
            this.workingRange = new NSRange(this.nextPosition(), 0);
            this.lineRange = new NSRange(this.nextLine(), 0);
        }

        private Int32 nextLine()
        {
            return this.lineRange.location + this.lineRange.length;
        }

        private void loop()
        {
            // Consumes exactly "loop_", which becomes the token's text.
            this.increasePosition(5);
            this.addToken(Z3DCIFTokenType.Z3DCIFTokenLoop);
            this.nextRange();
        }

        private void increasePosition(Int32 amount)
        {
            for (Int32 i = 0; i < amount; i++)
            {
                this.incrementPosition();
            }
        }

        private void line()
        {
            // note: intentionally not an "else if" style
            if (this.isNextEOF())
            {
                return;
            }

            // Leading spaces and tabs are consumed and left out of all tokens.
            if (this.isNextWhiteSpace())
            {
                this.whiteSpace();
            }

            if (this.isNextNewLine())
            {
                this.newline();
                return;
            }

            // Whitespace can run to the end of text, so the end is checked again here.
            if (this.isNextEOF())
            {
                return;
            }

            Char c = this.nextCharacter();

            if (c.Equals('#'))
            {
                // The comment has passed the newline, so the next line goes back to lineHead().
                this.comment();
                return;
            }
            else if (c.Equals('_'))
            {
                this.name();
            }
            else if (c.Equals('\''))
            {
                this.singleQuoteString();
            }
            else if (c.Equals('"'))
            {
                this.doubleQuoteString();
            }
            else if (this.newlineCharacterSet().Contains(c)) 
            {
                this.incrementPosition();
                this.nextRange();
            }
            else
            {
                // note: although this function name is quite fuzzy,
                // we use it for both numbers and unquoted items.
                this.item();
            }

            // Recurses once per token, so the call depth grows with the number of tokens on one
            // line.
            this.line();
        }

        private Boolean isNextWhiteSpace()
        {
            if (this.isNextEOF())
            {
                return false;
            }

            // Only space and tab count as whitespace here; any other blank character becomes part
            // of an item.
            return this.whiteSpaceCharacterSet().Contains(this.nextCharacter());
        }

        private HashSet<Char> whiteSpaceCharacterSet()
        {
            HashSet<Char> set = new HashSet<Char>();

            set.Add(' ');
            set.Add('\t');

            return set;
        }

        private void whiteSpace()
        {
            while (!this.isNextEOF() && this.isNextWhiteSpace())
            {
                this.incrementPosition();
            }

            this.nextRange();
        }

        private Boolean isNextNewLine()
        {
            if (this.isNextEOF())
            {
                return false;
            }

            return this.newlineCharacterSet().Contains(this.nextCharacter());
        }

        private void comment()
        {
            // The Comment token includes the '#' and runs up to the line end.
            while (!isNextEOF() && !isNextNewLine())
            {
                incrementPosition();
            }

            addToken(Z3DCIFTokenType.Z3DCIFTokenComment);

            if (!isNextEOF())
            {
                // Consuming the line end here means no NewLine token follows a comment.
                incrementPosition();
            }

            nextRange();
        }

        private void name()
        {
            // The name, including its leading '_', runs up to a space, tab or line end. One
            // following space or tab is consumed outside the token, and a line end is left for
            // line to emit as NewLine.
            while (!this.isNextEOF() && !this.isNextWhiteSpace() && !this.isNextNewLine())
            {
                this.incrementPosition();
            }

            this.addToken(Z3DCIFTokenType.Z3DCIFTokenName);

            if (!this.isNextEOF() && !this.isNextNewLine())
            {
                this.incrementPosition();
            }

            this.nextRange();
        }

        private void singleQuoteString()
        {
            this.incrementPosition();
            this.addToken(Z3DCIFTokenType.Z3DCIFTokenQuoteBegin);
            this.nextRange();

            // A quote right before a line end or the end of text yields QuoteBegin "'" and an
            // empty QuoteEnd, with no String token.
            if (this.isNextNewLine() || this.isNextEOF())
            {
                this.addToken(Z3DCIFTokenType.Z3DCIFTokenQuoteEnd);
                return;
            }

            // A single-quoted string never crosses a line. "'ab'" gives QuoteBegin "'", String
            // "ab" and QuoteEnd "'"; "'ab" at a line end gives an empty QuoteEnd instead; "''"
            // gives an empty String.
            while (!this.isNextEOF() && !this.isNextNewLine() && this.nextCharacter() != '\'')
            {
                this.incrementPosition();
            }

            if (this.isNextNewLine() || this.isNextEOF())
            {
                this.addToken(Z3DCIFTokenType.Z3DCIFTokenString);
                this.nextRange();
                this.addToken(Z3DCIFTokenType.Z3DCIFTokenQuoteEnd);
                return;
            }

            this.addToken(Z3DCIFTokenType.Z3DCIFTokenString);
            this.nextRange();

            this.incrementPosition();
            this.addToken(Z3DCIFTokenType.Z3DCIFTokenQuoteEnd);
            this.nextRange();
        }

        private void doubleQuoteString()
        {
            this.incrementPosition();
            this.addToken(Z3DCIFTokenType.Z3DCIFTokenQuoteBegin);
            this.nextRange();

            // Unlike the single-quoted form, this scan may run across line ends, and a missing
            // closing quote throws.
            while (!this.isNextEOF() && this.nextCharacter() != '"')
            {
                this.incrementPosition();
            }

            if (this.isNextEOF())
            {
                throw new Exception();
            }

            this.addToken(Z3DCIFTokenType.Z3DCIFTokenString);
            this.nextRange();

            this.incrementPosition();
            this.addToken(Z3DCIFTokenType.Z3DCIFTokenQuoteEnd);
            this.nextRange();
        }

        private void item()
        {
            // The first pass stops before '(' so that a value like "1.234(5)" can be split into a
            // number and a standard deviation.
            while (!this.isNextEOF() && !this.isNextWhiteSpace() && !this.isNextNewLine() && this.nextCharacter() != '(')
            {
                this.incrementPosition();
            }

            HashSet<Char> numberCharacterSet = new HashSet<char>();
            HashSet<Char> numberNoDotCharacterSet = new HashSet<char>();
            HashSet<Char> numberNoOpCharacterSet = new HashSet<char>();

            numberCharacterSet.Add('0');
            numberCharacterSet.Add('1');
            numberCharacterSet.Add('2');
            numberCharacterSet.Add('3');
            numberCharacterSet.Add('4');
            numberCharacterSet.Add('5');
            numberCharacterSet.Add('6');
            numberCharacterSet.Add('7');
            numberCharacterSet.Add('8');
            numberCharacterSet.Add('9');
            numberCharacterSet.Add('.');
            numberCharacterSet.Add('+');
            numberCharacterSet.Add('-');

            numberNoDotCharacterSet.Add('0');
            numberNoDotCharacterSet.Add('1');
            numberNoDotCharacterSet.Add('2');
            numberNoDotCharacterSet.Add('3');
            numberNoDotCharacterSet.Add('4');
            numberNoDotCharacterSet.Add('5');
            numberNoDotCharacterSet.Add('6');
            numberNoDotCharacterSet.Add('7');
            numberNoDotCharacterSet.Add('8');
            numberNoDotCharacterSet.Add('9');
            numberNoDotCharacterSet.Add('.');

            numberNoOpCharacterSet.Add('0');
            numberNoOpCharacterSet.Add('1');
            numberNoOpCharacterSet.Add('2');
            numberNoOpCharacterSet.Add('3');
            numberNoOpCharacterSet.Add('4');
            numberNoOpCharacterSet.Add('5');
            numberNoOpCharacterSet.Add('6');
            numberNoOpCharacterSet.Add('7');
            numberNoOpCharacterSet.Add('8');
            numberNoOpCharacterSet.Add('9');

            // The allowed set narrows as the scan goes. The first character may be a digit, '.',
            // '+' or '-', later ones a digit or '.', and after any '.' only digits. At least one
            // digit is needed, so "-1.25" is a number while "1.2.3", "1e5" and a lone "-" are not.
            HashSet<Char> targetCharacterSet = numberCharacterSet;
            Boolean isNumber = false;

            for (Int32 i = this.workingRange.location; i < this.workingRange.location + this.workingRange.length; i++)
            {
                if (targetCharacterSet.Contains(this.targetString[i]) == false)
                {
                    isNumber = false;
                    break;
                }

                if (numberNoOpCharacterSet.Contains(this.targetString[i]))
                {
                    isNumber = true;
                }

                if (targetCharacterSet == numberCharacterSet)
                {
                    targetCharacterSet = numberNoDotCharacterSet;
                }

                if (this.targetString[i] == '.')
                {
                    targetCharacterSet = numberNoOpCharacterSet;
                }
            }

            if (isNumber)
            {
                this.addToken(Z3DCIFTokenType.Z3DCIFTokenNumber);
                this.nextRange();

                // An unclosed "(" is ended at the newline or at the end of the text.
                if (this.isNextEOF() == false && this.nextCharacter() == '(')
                {
                    // For "1.234(5)" this gives Number "1.234" and StandardDeviation "(5)", with
                    // both parentheses in the token.
                    while (!this.isNextEOF() && !this.isNextNewLine() && this.nextCharacter() != ')')
                    {
                        this.incrementPosition();
                    }

                    if (!this.isNextEOF() && this.nextCharacter() == ')')
                    {
                        this.incrementPosition();
                    }

                    this.addToken(Z3DCIFTokenType.Z3DCIFTokenStandardDeviation);
                    this.nextRange();
                }
            }
            else
            {
                // A non-number is rescanned past any '(' up to whitespace or a line end, so
                // "ab(c)" is one Item. If item starts at a '(', the first pass is empty and the
                // whole "(...)" run becomes an Item.
                HashSet<Char> set = new HashSet<Char>() { ' ', '\t', '\r', '\n' };

                while (this.isNextEOF() == false && !set.Contains(this.nextCharacter()))
                {
                    this.incrementPosition();
                }

                this.addToken(Z3DCIFTokenType.Z3DCIFTokenItem);
                this.nextRange();
            }
        }

        private String targetString;
        /// <summary>
        /// Span of the token being built; location plus length is the next character to read.
        /// </summary>
        private NSRange workingRange;
        /// <summary>
        /// location is the 0-based line where workingRange starts, and length counts the line ends
        /// consumed since then.
        /// </summary>
        private NSRange lineRange;
        private List<Z3DCIFToken> workingTokens;
    }
}
