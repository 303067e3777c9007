using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BradaRio.Helpers;

public class NaturalStringComparer : System.Collections.Generic.IComparer<string>
{
    private static readonly Regex OnlyNumberRegex = new Regex("^[0-9]*$");
    private static readonly Regex SplitRegex = new Regex(@"(\d+)");
    private static NaturalStringComparer _instance;

    public static NaturalStringComparer Instance => _instance ?? (_instance = new NaturalStringComparer());
}
