/*
 * Maps letters to their positions in a 24-letter lookup alphabet and back, including a mirrored
 * lookup. Input outside the table gives a space or the value 24 instead of an exception.
 */
using System;

namespace SpectraPen
{
    public class AbstractSerialKeys
    {
        protected const string table = "abcdefjknpqrstwxy1345789";
        protected const int codeLength = 24;

        protected static int getLetterCode(string letter)
        {
            // A space, or a string that is not exactly one letter, gives 24, one past the last
            // index. A single letter missing from the table gives -1.
            if (letter.Length == 1 && letter != " ")
            {
                return Registration.table.IndexOf(letter);
            }
            else
            {
                return Registration.table.Length;
            }
        }

        protected static string getCodeLetter(int code)
        {
            try
            {
                table.Substring(code, 1);
            }
            catch (ArgumentOutOfRangeException) // if not found in table
            {
                return " ";
            }
            return Registration.table.Substring(code, 1);
        }

        protected static string tableNegation(int index)
        {
            // Mirrors the index, so 0 maps to the last letter and 23 to the first. An index of 24
            // becomes -1 and so gives a space.
            return getCodeLetter(table.Length - index - 1);
        }
    }

}
