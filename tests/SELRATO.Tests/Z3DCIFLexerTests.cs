/*
 * Feeds short CIF snippets to the lexer and compares the token stream, written as type:value, with
 * expected lists. The cases cover names, numbers with standard deviations, quoted strings, loops
 * and ;-delimited text blocks. They also cover errors on unclosed input, the digit rule for
 * numbers, reuse of one lexer, comments before line-start constructs, CRLF endings and a short
 * line starting with 'l'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SELRATO.Tests
{
    public class Z3DCIFLexerTests
    {
        private static List<string> describe(List<Z3DCIFToken> tokens)
        {
            // Strips the shared enum prefix, so Z3DCIFTokenName prints as "Name:_title".
            return tokens.Select(t => t.tokenType.ToString().Replace("Z3DCIFToken", "") + ":" + t.stringValue()).ToList();
        }

        [Fact]
        public void tokensFromStringSplitsCifText()
        {
            // Per the expected list, a comment line emits no NewLine token and "3.905(2)" splits
            // into Number and StandardDeviation. Quoted text comes as QuoteBegin, String,
            // QuoteEnd, and a text block keeps its closing newline inside the String.
            string text = "# cell\n_cell_length_a 3.905(2)\n_title 'S q' \"D q\"\nloop_\n_atom_site_label\n_atom_site_fract_x\nSr 0.5\n;\nline one\n;\n";

            List<string> tokens = describe(new Z3DCIFLexer().tokensFromString(text));

            Assert.Equal(new List<string>
            {
                "Comment:# cell",
                "Name:_cell_length_a", "Number:3.905", "StandardDeviation:(2)", "NewLine:",
                "Name:_title", "QuoteBegin:'", "String:S q", "QuoteEnd:'",
                "QuoteBegin:\"", "String:D q", "QuoteEnd:\"", "NewLine:",
                "Loop:loop_", "NewLine:",
                "Name:_atom_site_label", "NewLine:",
                "Name:_atom_site_fract_x", "NewLine:",
                "Item:Sr", "Number:0.5", "NewLine:",
                "QuoteBegin:;", "NewLine:;", "String:line one\n", "QuoteEnd:;", "NewLine:;",
            }, tokens);
        }

        [Fact]
        public void tokensFromStringThrowsOnUnclosedDoubleQuoteAndTextBlock()
        {
            Assert.ThrowsAny<Exception>(() => new Z3DCIFLexer().tokensFromString("_a \"open\n"));
            Assert.ThrowsAny<Exception>(() => new Z3DCIFLexer().tokensFromString(";\ntext\n"));
        }

        /// <summary>
        /// A sign or point alone is an Item; at least one digit on either side of the point makes a
        /// Number.
        /// </summary>
        [Theory]
        [InlineData(".", "Item:.")]
        [InlineData("+.", "Item:+.")]
        [InlineData("-.", "Item:-.")]
        [InlineData(".5", "Number:.5")]
        [InlineData("-0.25", "Number:-0.25")]
        [InlineData("1.", "Number:1.")]
        public void numberNeedsADigit(string text, string expected)
        {
            Assert.Equal(new List<string> { expected }, describe(new Z3DCIFLexer().tokensFromString(text)));
        }

        [Fact]
        public void eachCallReturnsOnlyItsOwnTokens()
        {
            // One lexer is reused, so the second list must not carry tokens left from the first
            // call.
            Z3DCIFLexer lexer = new Z3DCIFLexer();

            List<Z3DCIFToken> first = lexer.tokensFromString("a");
            List<Z3DCIFToken> second = lexer.tokensFromString("b");

            Assert.Equal(new List<string> { "Item:a" }, describe(first));
            Assert.Equal(new List<string> { "Item:b" }, describe(second));
        }

        [Fact]
        public void lineAfterACommentStartsALoopOrTextBlock()
        {
            List<string> tokens = describe(new Z3DCIFLexer().tokensFromString("# a\nloop_\n# b\n;\nt\n;\n"));

            Assert.Equal(new List<string>
            {
                "Comment:# a", "Loop:loop_", "NewLine:", "Comment:# b",
                "QuoteBegin:;", "NewLine:;", "String:t\n", "QuoteEnd:;", "NewLine:;",
            }, tokens);
        }

        /// <summary>
        /// Each "\r\n" must yield a single NewLine, not one per character.
        /// </summary>
        [Fact]
        public void crlfEndsALineOnce()
        {
            List<string> tokens = describe(new Z3DCIFLexer().tokensFromString("_a 1\r\n_b 2\r\n"));

            Assert.Equal(new List<string> { "Name:_a", "Number:1", "NewLine:", "Name:_b", "Number:2", "NewLine:" }, tokens);
        }

        [Fact]
        public void lineStartingWithLNearTheEndIsAnItem()
        {
            // "lx" at line start, shorter than "loop_", still comes out as one Item without error.
            List<string> tokens = describe(new Z3DCIFLexer().tokensFromString("_a 1\nlx"));

            Assert.Equal(new List<string> { "Name:_a", "Number:1", "NewLine:", "Item:lx" }, tokens);
        }
    }
}
