using System.Collections.Generic;
using BradaRio.ViewModels.Animal;

namespace BradaRio.Helpers;

public class NumericBeforeAlphanumericComparer : IComparer<string>
{
    private bool _leftIsNumber;

    private bool _rightIsNumber;

    private int _leftNum;

    private int _rightNum;
}
