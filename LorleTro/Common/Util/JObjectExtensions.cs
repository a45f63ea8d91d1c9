using Newtonsoft.Json.Linq;

namespace LorleTro.Common.Util
{
    public static class JObjectExtensions
    {
        /// <summary>
        /// True when the key is present, even with a null value.
        /// </summary>
        public static bool IsKeyDefined(this JObject o, string key)
        {
            return o != null && o.Property(key) != null;
        }
    }
}
