/*
 * Caches state results per object and per active state filter in a two-level dictionary guarded by
 * one lock. GetState fills a missing entry by running StateCheck.GetState, which writes its result
 * back through LogValidation before GetState reads it. This nesting works because a C# lock is
 * re-entrant on the same thread. The RemoveCachedState overloads drop an object's entry, so the
 * next GetState recomputes it.
 */
using System.Collections.Generic;

using Melmedex.EngineeringData.Core;
using Melmedex.EngineeringData.Validation;
using Melmedex.EngineeringData.Utilities;
using Melmedex.EngineeringData.DataModel;

using Melmedex.Core.DataModel;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel.ProjectSystem;

using Melmedex.EngineeringData.Material;

namespace Melmedex.EngineeringData.State
{
    public static class ResultCache
    {

        // Return a state for a given object 
        public static IState GetState(object objUnknown)
        {
            // If we have a cache item, then return that, otherwise we need to generate a state
            lock (ClassLock)
            {
                // An object may be cached for one filter and not another, so changing
                // ActiveStateFilter triggers a fresh check rather than reusing another filter's
                // result.
                if (_cacheStateColl.ContainsKey(objUnknown) == false ||
                    _cacheStateColl[objUnknown].ContainsKey(FilterInformation.ActiveStateFilter) == false)
                    StateCheck.GetState(objUnknown);

                // Relies on StateCheck.GetState logging a result for the active filter on each of
                // its return paths; the caller receives a new EDState built from the cached state
                // and message, not the stored instance.
                return new EDState(_cacheStateColl[objUnknown][FilterInformation.ActiveStateFilter].State, 
                    _cacheStateColl[objUnknown][FilterInformation.ActiveStateFilter].Message);
            }
        }

        // LogValidation
        internal static void LogValidation(object objUnknown, IState state)
        {
            lock (ClassLock)
            {
                if (_cacheStateColl.ContainsKey(objUnknown) && _cacheStateColl[objUnknown].ContainsKey(FilterInformation.ActiveStateFilter))
                {
                    _cacheStateColl[objUnknown][FilterInformation.ActiveStateFilter] = state;
                    return;
                }

                // The outer entry is created on first use; an existing inner dictionary keeps the
                // results of other filters.
                if (!_cacheStateColl.ContainsKey(objUnknown))
                    _cacheStateColl[objUnknown] = new Dictionary<FilterDataColl, IState>();

                _cacheStateColl[objUnknown][FilterInformation.ActiveStateFilter] = state;
            }
        }

        public static void RemoveCachedState(IQueryContext queryContext, DataContainerReference container)
        {
            lock (ClassLock)
            {
                // Keys are collected first and removed after the loop, because removing from a
                // Dictionary while enumerating it throws; a null container selects every material
                // whose data lives in a container of the query's project.
                List<object> objects = new List<object>();
                foreach (KeyValuePair<object, Dictionary<FilterDataColl, IState>> kvPair in _cacheStateColl)
                {
                    DataReference data = Addin.GetMaterialDataReference(kvPair.Key as IMaterial);
                    if (data != null && data.IsAlive && queryContext.Project.HasContainer(data.Container) == true)
                    {
                        if (container == null || data.Container == container)
                            objects.Add(kvPair.Key);
                    }
                }

                foreach (IMaterial material in objects)
                    _cacheStateColl.Remove(material);
            }
        }

        public static void RemoveCachedState(string typeUnknown, uint idUnknown)
        {
            lock (ClassLock)
            {
                if (typeUnknown == "Material")
                {
                    foreach (KeyValuePair<object, Dictionary<FilterDataColl, IState>> kvPair in _cacheStateColl)
                    {
                        // The nested removal changes the dictionary, so the loop must break right
                        // after it; only the first material with the given ID is cleared, and type
                        // names other than Material do nothing.
                        if (kvPair.Key is IMaterial && (kvPair.Key as IMaterial).ID == idUnknown)
                        {
                            RemoveCachedState(kvPair.Key);
                            break;
                        }
                    }
                }

            }
        }

        public static void RemoveCachedState(object objUnknown)
        {
            if (objUnknown == null) return;

            lock (ClassLock)
            {                
                // Unlike the container overload, this one also clears the object's cached
                // validation results, but only when a state was cached for it.
                if (_cacheStateColl.ContainsKey(objUnknown))
                {
                    _cacheStateColl.Remove(objUnknown);
                    
                    // also clear cached validation results
                    Melmedex.EngineeringData.Validation.ResultCache.RemoveCachedValidationResult(objUnknown);
                }
            }
        }

        private static readonly object ClassLock = new object(); // used for ThreadSafe access						

        // save all validations after lookup, so we speed up multiple calls
        private static Dictionary<object, Dictionary<FilterDataColl, IState>> _cacheStateColl = new Dictionary<object, Dictionary<FilterDataColl, IState>>();
    }
}
