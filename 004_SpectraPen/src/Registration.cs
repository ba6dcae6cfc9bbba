/*
 * Checks serial codes and stores them in the current user's registry. A code has five
 * four-character groups separated by dashes. Each of the first four groups must check itself from
 * one chosen letter, and the fifth group holds a per-column sum of the first four. isRegistered
 * reads the stored code and runs this check.
 */
using System;
using System.Linq;
using System.Text;
using log4net;
using Microsoft.Win32;

namespace SpectraPen
{
    class Registration : AbstractSerialKeys
    {
        #region Test Code

        /// <summary>
        /// Testing code for valid
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static bool testValidCode(String code)
        {

            if (code == null || code == "") return false;
            // 24 characters are five groups of four plus four dashes. The length is checked before
            // the code is lowered, so upper case is accepted.
            if (code.Length != 24) return false;

            for (int j = 0; j < 4; j++)
            {
                // The dashes must sit at positions 4, 9, 14 and 19.
                if (code[j * 5 + 4] != '-') return false;
            }

            code = code.ToLower();
            string compare = "----";
            // Gives, for each of the first four groups, the position of the letter the other three
            // are checked against. The following positions wrap within the group, so a start of 3
            // checks positions 0, 1 and 2.
            int[] index ={2, 1, 0, 3};

            StringBuilder partialCode = new StringBuilder(compare);

            bool valid = true;

            for (int j = 0; j < index.Length; j++)
            {
                for (int i = 0; i < compare.Length; i++)
                {
                    partialCode[i] = code[j * 5 + i];
                }

                // Sums the codes of the three letters beginning at the start position, wrapping
                // within the group.
                int factor = getLetterCode(partialCode[index[j]].ToString()) + getLetterCode(partialCode[(index[j] + 1) % compare.Length].ToString()) + getLetterCode(partialCode[(index[j] + 2) % compare.Length].ToString());

                string letter = partialCode[index[j]].ToString();
                
                string negative = tableNegation(getLetterCode(letter))[0].ToString();
                string shiftedLetter = getCodeLetter(((getLetterCode(letter)) + 7) % 24)[0].ToString();
                string factorLetter = getCodeLetter((factor + 9) % 24)[0].ToString();

                // The next letter must be the mirror of the start letter, the one after it the
                // start letter's code plus 7 mod 24, and the last the sum plus 9 mod 24.
                if (partialCode[(index[j] + 1) % compare.Length] != Convert.ToChar(negative) ||
                    partialCode[(index[j] + 2) % compare.Length] != Convert.ToChar(shiftedLetter) ||
                    partialCode[(index[j] + 3) % compare.Length] != Convert.ToChar(factorLetter)
                    )
                {
                    // A failure only clears the flag, and the remaining checks still run.
                    valid = false;
                }
            }

            for (int i = 0; i < 4; i++)
            {
                int summ = 0;
                // Adds the codes at i, i+5, i+10 and i+15, which is column i of the first four
                // groups. For i = 1, positions 1, 6, 11 and 16 are summed, and the sum mod 24 must
                // match position 21.
                for (int j = i; j < 20 + i; j += 5)
                {
                    summ += getLetterCode(code[j].ToString());
                }

                if (summ % 24 != getLetterCode(code[20 + i].ToString()))
                {
                    valid = false;
                }
            }

            return valid;
        }

        #endregion

        #region save, isRegistried, getCode from registry

        /// <summary>
        /// Save code in the registry
        /// </summary>
        /// <param name="code"></param>
        public static void saveCode(String code)
        {
            try
            {
                //create the key under current user
                RegistryKey key1 = Registry.CurrentUser.CreateSubKey("Software\\SOLRENEX\\SpectraPen");
                key1.SetValue("SerialNumber", code.ToString());
                key1.Close(); //close it
            }
            catch (Exception ex)//security exception
            {
                // Registry errors, such as missing rights, reach the caller.
                throw;
            }
        }

        /// <summary>
        /// Check if the code is registried
        /// </summary>
        /// <returns></returns>
        public static bool isRegistered()
        {
            string code;

            try
            {
                RegistryKey key1 = Registry.CurrentUser.CreateSubKey("Software\\SOLRENEX\\SpectraPen");
                code = (string)key1.GetValue("SerialNumber"); //receive "Serialnumber" from reg
                key1.Close(); //close it
            }
            catch (Exception ex)
            {
                // Any error while reading counts as not registered. A missing value reads as null
                // and fails the check.
                return false;
            }

            return testValidCode(code);
        }

        /// <summary>
        /// Return the code in the registry
        /// </summary>
        /// <returns></returns>
        public static string getCode()
        {
            string code = "Not registred.";

            try
            {
                RegistryKey key1 = Registry.CurrentUser.CreateSubKey("Software\\SOLRENEX\\SpectraPen");
                code = (string)key1.GetValue("SerialNumber"); //receive  the "Serialnumber" from reg
                key1.Close(); //close it
            }
            catch (Exception ex)
            {
                return "No registred.";
            }

            // A missing, empty or unreadable value gives the same message text.
            if (code == null || code == "") return "No registred.";
            return code;
        }

        #endregion
    }
}
