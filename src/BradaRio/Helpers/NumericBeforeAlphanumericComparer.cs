/*
 * Sorts strings that parse as whole numbers before all others. Two numbers compare by value, a
 * number precedes any non-number, and two non-numbers compare case-insensitively in the current
 * culture, so "2" < "10" < "A1" < "b".
 */
using System.Collections.Generic;

namespace BradaRio.Helpers;

public class NumericBeforeAlphanumericComparer : IComparer<string>
{
    private bool _leftIsNumber;

    private bool _rightIsNumber;

    private int _leftNum;

    private int _rightNum;

    public int Compare(string x, string y)
    {
        _leftIsNumber = int.TryParse(x, out _leftNum);
        _rightIsNumber = int.TryParse(y, out _rightNum);
        if (_leftIsNumber && _rightIsNumber)
        {
            return _leftNum.CompareTo(_rightNum);
        }
        if (_leftIsNumber != _rightIsNumber)
        {
            return _leftIsNumber ? -1 : 1;
        }
        return string.Compare(x, y, System.StringComparison.CurrentCultureIgnoreCase);
    }
}
