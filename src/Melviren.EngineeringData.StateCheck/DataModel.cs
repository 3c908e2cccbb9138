using System.Collections.Generic;

using Melmedex.Core.DataModel;
using Melmedex.EngineeringData.Material;

namespace Melmedex.EngineeringData.DataModel
{
    // The Engineering Data add-in: knows where the host placed each material's data
    public static class Addin
    {
        // Return the reference of the material's data in the project, or null
        public static DataReference GetMaterialDataReference(IMaterial material)
        {
            DataReference data = null;
            // Dictionary throws on a null key, so a null material gives null here instead.
            if (material != null)
                _materialDataColl.TryGetValue(material, out data);

            return data;
        }

        // Called by the host when it places a material's data in a container
        public static void SetMaterialDataReference(IMaterial material, DataReference data)
        {
            // Replaces any earlier reference for the same material; EDMaterial keys compare by
            // reference.
            _materialDataColl[material] = data;
        }

        private static Dictionary<IMaterial, DataReference> _materialDataColl = new Dictionary<IMaterial, DataReference>();
    }
}
