/*
 * Orders strings the way people read numbered names: runs of digits compare by numeric value, and
 * other text compares case-insensitively in the current culture.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BradaRio.Helpers;

public class NaturalStringComparer : System.Collections.Generic.IComparer<string>
{
    private static readonly Regex OnlyNumberRegex = new Regex("^[0-9]*$");
    private static readonly Regex SplitRegex = new Regex(@"(\d+)");
    private static NaturalStringComparer _instance;

    public static NaturalStringComparer Instance => _instance ?? (_instance = new NaturalStringComparer());

    /// <summary>
    /// Splitting on a captured digit group keeps numbers as separate entries, so "Box10a" becomes
    /// [Box, 10, a] and "Box9" becomes [Box, 9, ""]. At index 1, 10 &gt; 9 decides. Null counts as
    /// empty, and if all shared parts are equal, the string with fewer parts comes first.
    /// </summary>
    public int Compare(string x, string y)
    {
        var left = SplitRegex.Split(x ?? string.Empty);
        var right = SplitRegex.Split(y ?? string.Empty);
        for (var i = 0; i < left.Length && i < right.Length; i++)
        {
            // The length checks exclude the empty strings Split produces, which the digits-only
            // pattern also matches.
            var result = OnlyNumberRegex.IsMatch(left[i]) && OnlyNumberRegex.IsMatch(right[i]) && left[i].Length > 0 && right[i].Length > 0
                ? decimal.Parse(left[i]).CompareTo(decimal.Parse(right[i]))
                : string.Compare(left[i], right[i], System.StringComparison.CurrentCultureIgnoreCase);
            if (result != 0)
            {
                return result;
            }
        }
        return left.Length.CompareTo(right.Length);
    }
}
