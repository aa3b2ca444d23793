/*
 * Defines the token kinds and a token that keeps the substring a range covers together with its
 * kind. Tokens are made only through tokeWithString, since the constructor is private, and each
 * one copies its text out of the source string when it is built.
 */
using System;

namespace SELRATO
{
    public enum Z3DCIFTokenType
    {
        Z3DCIFTokenNull,
        Z3DCIFTokenComment,
        Z3DCIFTokenName,
        Z3DCIFTokenNumber,
        Z3DCIFTokenString,
        Z3DCIFTokenItem,
        Z3DCIFTokenStandardDeviation,
        Z3DCIFTokenLoop,
        Z3DCIFTokenQuoteBegin,
        Z3DCIFTokenQuoteEnd,
        Z3DCIFTokenNewLine,
        Z3DCIFTokenQuestion
    }

    public class Z3DCIFToken
    {
        private Z3DCIFToken(String str, NSRange range_, Int32 line_, Z3DCIFTokenType type_)
        {
            // Substring throws ArgumentOutOfRangeException if the range runs past the end of str.
            this.source = str.Substring(range_.location, range_.length);
            this.tokenType = type_;
        }

        public static Z3DCIFToken tokeWithString(String str, NSRange range_, Int32 line, Z3DCIFTokenType type_)
        {
            return new Z3DCIFToken(str, range_, line, type_);
        }

        public String stringValue()
        {
            return this.source;
        }

        public override String ToString()
        {
            // Gives the kind name and then the text, as in "Z3DCIFTokenName: _cell_length_a".
            return this.tokenType.ToString() + ": " + this.source;
        }

        private String source;

        public Z3DCIFTokenType tokenType;
    }
}
