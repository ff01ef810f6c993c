using Check.R.Rsx.Properties;
using System;

namespace Check.R.Rsx
{
    /// <summary>
    /// Gives an enum value's display text from the resources.
    /// </summary>
    public static class ResourceEnumConverter
    {
        /// <summary>
        /// The text held under "&lt;enum type name&gt;_&lt;member&gt;", or the value's own name
        /// where the resources hold none.
        /// </summary>
        public static string ConvertToString(Enum value)
        {
            return Resources.ResourceManager.GetString(value.GetType().Name + "_" + value, Resources.Culture)
                   ?? value.ToString();
        }
    }
}
