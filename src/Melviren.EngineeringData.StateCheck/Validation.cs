using System.Collections.Generic;

using Melmedex.Core.Locale;
using Melmedex.EngineeringData.Material;
using Melmedex.EngineeringData.Utilities;

namespace Melmedex.EngineeringData.Validation
{
    // The fix offered with a failed validation
    public interface IFixValidation
    {
    }

    public static class ResultCache
    {
        // Return true when the data is valid; the result is cached per material and data
        public static bool GetValidation(IMaterialPropertyData data, IMaterial material, out string message, out IFixValidation fix)
        {
            fix = null;
            lock (ClassLock)
            {
                if (!_cacheValidationColl.ContainsKey(material))
                    _cacheValidationColl[material] = new Dictionary<IMaterialPropertyData, string>();

                // A cached null means valid and still counts as found; the entry stays until
                // RemoveCachedValidationResult is called with the material, even if the data
                // changes.
                if (!_cacheValidationColl[material].TryGetValue(data, out message))
                {
                    message = Validate(data);
                    _cacheValidationColl[material][data] = message;
                }

                return message == null;
            }
        }

        public static void RemoveCachedValidationResult(object material)
        {
            lock (ClassLock)
            {
                _cacheValidationColl.Remove(material);
            }
        }

        // Return the message of the first rule that the data breaks, or null
        private static string Validate(IMaterialPropertyData data)
        {
            // Must come first: NaN fails both limit comparisons, so a missing value would
            // otherwise pass as valid.
            if (data.IsUnderDefined)
                return Locale.UnderDefined(data.TypeName);

            // Limits are inclusive: a value equal to its minimum or maximum passes.
            if (data.Value < data.Minimum)
                return Message.Format("{0} value {1} is below its minimum {2}.  Enter a value within the limits.", data.TypeName, data.Value, data.Minimum);

            if (data.Value > data.Maximum)
                return Message.Format("{0} value {1} is above its maximum {2}.  Enter a value within the limits.", data.TypeName, data.Value, data.Maximum);

            return null;
        }

        private static readonly object ClassLock = new object(); // used for ThreadSafe access

        // save all validations after lookup, so we speed up multiple calls
        private static Dictionary<object, Dictionary<IMaterialPropertyData, string>> _cacheValidationColl = new Dictionary<object, Dictionary<IMaterialPropertyData, string>>();
    }
}
