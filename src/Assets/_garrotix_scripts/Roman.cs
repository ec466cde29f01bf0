/*
 * Converts a positive integer to Roman numerals by greedily taking the largest value that fits,
 * subtractive pairs included. Zero and negative numbers come back as plain digits. Example: 1994
 * gives M, CM, XC, IV, that is MCMXCIV; 4000 gives MMMM.
 */
using System.Text;

public static class Roman
{
    static readonly int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
    static readonly string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

    public static string ToRoman(int number)
    {
        if (number <= 0)
            return number.ToString();

        var sb = new StringBuilder();
        for (int i = 0; i < values.Length; i++)
        {
            while (number >= values[i])
            {
                sb.Append(numerals[i]);
                number -= values[i];
            }
        }
        return sb.ToString();
    }
}
