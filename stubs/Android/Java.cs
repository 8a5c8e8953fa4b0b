// Stand-in for Org.Json's JSONObject and Java.Util's Locale.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace Org.Json
{
    public class JSONObject
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public JSONObject Put(string name, object value)
        {
            _values[name] = value;
            return this;
        }

        public override string ToString() => JsonSerializer.Serialize(_values);
    }
}

namespace Java.Util
{
    /// <summary>
    /// The device's locale follows this machine's current culture, written as Java does: "it_IT".
    /// </summary>
    public class Locale
    {
        readonly CultureInfo _culture;

        Locale(CultureInfo culture)
        {
            _culture = culture;
        }

        public static Locale Default => new Locale(CultureInfo.CurrentCulture);

        public override string ToString() => _culture.Name.Replace("-", "_");
    }
}
