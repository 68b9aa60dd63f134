/*
 * Orders strings naturally: runs of digits compare by numeric value, other characters by their
 * character code. Compare delegates to CompareString, which walks both strings with separate
 * indexes; at a digit run it calls CompareNum, which uses ScanNumEnd to find each run's end and
 * first non-zero digit, compares the runs, and moves both indexes to the last digit so the shared
 * increment steps past them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdatra.EngineeringBase.Client.Shared
{
    public class NumericComparer : IComparer<string>
    {
        public NumericComparer()
        {
        }

        public int Compare(string x, string y)
        {
            return CompareString(x, y);
        }

        public static int CompareString(string x, string y)
        {
            // Null and empty count as equal and sort before any non-empty string.
            if (String.IsNullOrEmpty(x) && String.IsNullOrEmpty(y)) return 0;
            if (String.IsNullOrEmpty(x)) return -1;
            if (String.IsNullOrEmpty(y)) return 1;

            // A string starting with a character that is neither letter nor digit sorts before one
            // starting with a letter or digit, for example "-b" before "a".
            bool bx = Char.IsLetterOrDigit(x[0]);
            bool by = Char.IsLetterOrDigit(y[0]);
            if (bx && !by) return 1;
            if (!bx && by) return -1;

            Int32 blockx = 0;
            Int32 blocky = 0;
            Int32 result = 0;

            do
            {
                // Compare the current character
                Boolean dx = Char.IsDigit(x[blockx]);
                Boolean dy = Char.IsDigit(y[blocky]);

                // Are both Alpha?
                if (!dx && !dy)
                {
                    // Two letters, or two non-letters, compare by UTF-16 code, so the order is
                    // case-sensitive ("B" before "a"); a non-letter such as a space or punctuation
                    // sorts before a letter.
                    Boolean lx = Char.IsLetter(x[blockx]);
                    Boolean ly = Char.IsLetter(y[blocky]);
                    if (lx && ly)
                    {
                        result = x[blockx].CompareTo(y[blocky]);
                    }
                    else if (!lx && !ly)
                    {
                        result = x[blockx].CompareTo(y[blocky]);
                    }
                    else if (!lx && ly)
                    {
                        return -1;
                    }
                    else if (lx && !ly)
                    {
                        return 1;
                    }
                    if (result != 0)
                    {
                        return result;
                    }
                }
                // Both Numeric?
                else if (dx && dy)
                {
                    // Returns with blockx and blocky on the last digit of each run. Example: "a9b"
                    // against "a10b" reaches index 1, the runs "9" and "10" differ in significant
                    // length, and the result is -1.
                    result = CompareNum(x, ref blockx, y, ref blocky);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                // One of them is numeric
                else
                {
                    // A digit sorts before a non-digit at the same position, so "a1" comes before
                    // "ab".
                    if (dx)
                    {
                        return -1;
                    }
                    else if (dy)
                    {
                        return 1;
                    }
                }
                blockx++;
                blocky++;
                // When every compared position was equal, the string that runs out first sorts
                // first: "ab" before "abc".
                if (blockx >= x.Length && blocky >= y.Length)
                {
                    return 0;
                }
                else if ((blockx >= x.Length))
                {
                    return -1;
                }
                else if ((blocky >= y.Length))
                {
                    return 1;
                }
            } while (true);
        }

        private static Int32 CompareNum(String s1, ref Int32 i1, String s2, ref Int32 i2)
        {
            // Start, end and first non-zero index of each digit run are filled in by ScanNumEnd;
            // the ends are exclusive.
            Int32 nzStart1 = i1, nzStart2 = i2;					// nzStart <- index of first non-zero digit
            Int32 end1 = i1, end2 = i2;

            ScanNumEnd(s1, i1, out end1, out nzStart1);
            ScanNumEnd(s2, i2, out end2, out nzStart2);
            Int32 start1 = i1;
            i1 = end1 - 1;
            Int32 start2 = i2;
            i2 = end2 - 1;

            Int32 nzLength1 = end1 - nzStart1;
            Int32 nzLength2 = end2 - nzStart2;

            // More significant digits means a larger number: "10" has length 2 against "9" with
            // length 1, so the result is 1.
            if (nzLength1 < nzLength2)
                return (-1);
            if (nzLength1 > nzLength2)
                return (1);

            // Runs of equal significant length compare digit by digit, which matches numeric order
            // because the digits are aligned.
            for (Int32 j1 = nzStart1, j2 = nzStart2;
                 j1 <= i1;
                 j1++, j2++)
            {
                Int32 rslt = s1[j1].CompareTo(s2[j2]);
                if (rslt != 0)
                {
                    return rslt;
                }
            }

            // Everything is same, We need to see whether there is a difference in the  
            // leading zeros ex: 001 is different string from 01.  
            Int32 fracLength1 = (end1 - start1);
            Int32 fracLength2 = (end2 - start2);

            // Equal values with different padding are ordered by total run length, so the run with
            // more leading zeros sorts first: "001" against "01" gives -1.
            if (fracLength1 == fracLength2)
                return 0;
            if (fracLength1 > fracLength2)
                return -1;
            return 1;

        } // end function CompareNum  

        // Find intervals of consecutive digits, also trim leading zeros  
        private static void ScanNumEnd(string s, int start, out int end, out int nzStart)
        {
            // nzStart moves past leading zeros only. For "007x" from 0 this gives nzStart 2 and
            // end 3; for an all-zero run "00" nzStart equals end, so its significant length is 0
            // and it equals any other zero run in value.
            nzStart = start;
            end = start;
            Boolean countZeros = true;

            while (Char.IsDigit(s[end]))
            {
                if (countZeros && s[end].Equals('0'))
                {
                    nzStart++;
                }
                else
                    countZeros = false;
                end++;
                // Stops at the string's end so a trailing digit run does not index past the last
                // character.
                if (end >= s.Length)
                    return;
            }

        } // end function ScanNumEnd   
    } // end class NumericComparer  
}
