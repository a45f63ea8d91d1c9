/*
 * Turns an object's public properties into a dictionary of property name to value using
 * reflection; a null input yields null.
 */
namespace LorleTro.Common.Util
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public static class ObjectUtil
    {
        public static Dictionary<string, object> ToDictionary(object value)
        {
            // An indexer property makes GetValue throw, since no index is passed.
            return value == null ? null : value.GetType()
                .GetProperties()
                .ToDictionary(p => p.Name,
                              p => p.GetValue(value));
        }
    }
}
