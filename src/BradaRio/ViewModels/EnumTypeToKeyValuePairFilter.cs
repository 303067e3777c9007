/*
 * Turns an enum type into name/number string pairs; for example, a member Sound = 3 gives
 * ("Sound", "3"). Convert.ToInt32 throws on values beyond the int range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradaRio.ViewModels
{
    public static class EnumTypeToKeyValuePairFilter
    {
        public static IList<KeyValuePair<string, string>> GetKeyValuePairsFromEnum(Type enumType) =>
            Enum.GetValues(enumType).Cast<object>().Select(v => new KeyValuePair<string, string>(v.ToString(), Convert.ToInt32(v).ToString())).ToList();
    }
}
