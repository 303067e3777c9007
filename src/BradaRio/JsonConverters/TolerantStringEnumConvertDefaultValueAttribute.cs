/*
 * Marks an enum with the value that TolerantStringEnumConverter falls back to when JSON holds a
 * name or number the enum does not define; the value is stored as given.
 */
using System;

namespace BradaRio.JsonConverters;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Enum)]
public class TolerantStringEnumConvertDefaultValueAttribute : Attribute
{
    private readonly object _value;

    public TolerantStringEnumConvertDefaultValueAttribute(object value)
    {
        _value = value;
    }

   public object Value => _value;
}
