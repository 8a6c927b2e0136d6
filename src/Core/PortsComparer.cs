/*
 * Natural-order string comparer that sorts port names so that "COM2" comes before "COM10". Both
 * strings are split in step into runs of digits or non-digits. A pair of runs is compared as
 * numbers when both are digits and with string.CompareTo otherwise, and the first difference
 * decides.
 */
using System.Collections.Generic;

namespace LinkCommunication.Core
{
    /// <summary>
    /// Comparaison par ordre alpha-numérique
    /// </summary>
    public class PortsComparer : IComparer<string>
    {
        public int Compare(string firstInput, string secondInput)
        {
            // A null on either side makes the pair compare equal, so nulls get no defined place in
            // a sort.
            if (firstInput == null) return 0;
            if (secondInput == null) return 0;

            int len1 = firstInput.Length;
            int len2 = secondInput.Length;
            int marker1 = 0;
            int marker2 = 0;

            // Each pass consumes one run from each string, and the loop stops as soon as either
            // string is used up.
            while (marker1 < len1 && marker2 < len2)
            {
                char ch1 = firstInput[marker1];
                char ch2 = secondInput[marker2];

                // Walk the first string from the marker to get a count of all consecutive digits or non-digits
                var space1 = new char[len1];
                var loc1 = 0;
                do
                {
                    space1[loc1++] = ch1;
                    marker1++;
                    if (marker1 >= len1) break;
                    ch1 = firstInput[marker1];
                } while (char.IsDigit(ch1) == char.IsDigit(space1[0]));

                var space2 = new char[len2];
                var loc2 = 0;
                do
                {
                    space2[loc2++] = ch2;
                    marker2++;
                    if (marker2 >= len2) break;
                    ch2 = secondInput[marker2];
                } while (char.IsDigit(ch2) == char.IsDigit(space2[0]));

                var str1 = new string(space1);
                var str2 = new string(space2);
                int result = 0;
                // A run's kind is taken from its first character; e.g. "COM10" against "COM9"
                // gives equal "COM" runs, then 10 against 9 as numbers, so COM9 sorts first.
                if (char.IsDigit(space1[0]) && char.IsDigit(space2[0]))
                {
                    // if both sequences are digits, convert them to Int64 so that 9 < 10 instead of 10 < 9
                    try
                    {
                        var numberFirst = long.Parse(str1);
                        var numberSecond = long.Parse(str2);
                        result = numberFirst.CompareTo(numberSecond);
                    }
                    catch
                    {
                        // if parse fails, one of the strings is probably too long to be an Int64, do regular String comparison
                        result = str1.CompareTo(str2);
                    }
                }
                else
                {
                    result = str1.CompareTo(str2);
                }

                // Equal runs move on to the next pair; e.g. "COM01" and "COM1" tie on every run,
                // so the length difference puts COM1 first.
                if (result != 0) return result;
            }

            // The String with the smaller substring is smaller string, "www.asdf.com" before "www.asdf.comX".
            return len1 - len2;
        }
    }
}
