using System.Collections.Generic;

using Melmedex.Core.Locale;
using Melmedex.EngineeringData.Material;

namespace Melmedex.EngineeringData.Utilities
{
    // The property type names that a filter shows
    public class FilterDataColl : List<string>
    {
    }

    public static class FilterInformation
    {
        // The filter that states are checked and cached for; an empty filter shows every property
        public static FilterDataColl ActiveStateFilter
        {
            get { return _activeStateFilterColl; }
            set { _activeStateFilterColl = value; }
        }

        // true when the filter names any property type
        public static bool FilterMaterialProperties(FilterDataColl filter)
        {
            // A null filter throws here.
            return filter.Count > 0;
        }

        public static bool IsSupportedMaterialProperty(FilterDataColl filter, IMaterial material, string typeName, Dictionary<string, string> qualifierColl)
        {
            // Only the type name counts, matched case-sensitively; the material and qualifiers are
            // not used.
            return filter.Contains(typeName);
        }

        /// <summary>
        /// Starts empty, so by default every property is shown.
        /// </summary>
        private static FilterDataColl _activeStateFilterColl = new FilterDataColl();
    }

    public static class Locale
    {
        public static string UnderDefined(string typeName)
        {
            // The tests build their expected text from this method, so its wording can change
            // without them.
            return Message.Format("{0} has no value defined.  Enter a value for the property.", typeName);
        }

        public static string IncompleteDataEvaluation(string typeName)
        {
            return Message.Format("{0} data is incomplete and cannot be evaluated.  Complete the property data.", typeName);
        }
    }
}
