/*
 * Builds a steel material with a Density datum and a Young's Modulus datum, each holding a value
 * and limits. It then prints the material's state three times: with valid data, with Density above
 * its maximum, and with Density cleared to NaN.
 */
using System;
using System.Collections.Generic;

using Melmedex.EngineeringData.Core;
using Melmedex.EngineeringData.Material;
using Melmedex.EngineeringData.State;

namespace MaterialState
{
    // Does the host's part: builds a material, then asks for its state as its data changes
    internal class Program
    {
        private static void Main()
        {
            EDMaterialPropertyData density = NewData("Density", 7850, 7000, 9000);
            // Young's Modulus 200 lies inside its limits of 190 and 215, so only the Density datum
            // changes the result.
            EDMaterialPropertyColl propertyColl = new EDMaterialPropertyColl { NewProperty(density), NewProperty(NewData("Young's Modulus", 200, 190, 215)) };
            EDMaterial material = new EDMaterial { ID = 1, DisplayName = "Structural Steel", MaterialProperties = propertyColl };
            WriteState("Valid data", material);

            // 12000 is above the Density maximum of 9000, so the expected state is Fail with an
            // above-maximum message.
            density.Value = 12000;
            // GetState keeps a state per material, so without this removal the next call would
            // report the earlier Pass again.
            ResultCache.RemoveCachedState(material);
            WriteState("Density out of its limits", material);

            // NaN makes IsUnderDefined true, which is expected to give NoState with the
            // under-defined message rather than a limit failure.
            density.Value = Double.NaN;
            ResultCache.RemoveCachedState(material);
            WriteState("Density cleared", material);
        }

        private static EDMaterialPropertyData NewData(string typeName, double value, double minimum, double maximum)
        {
            return new EDMaterialPropertyData { TypeName = typeName, Value = value, Minimum = minimum, Maximum = maximum };
        }

        private static EDMaterialProperty NewProperty(EDMaterialPropertyData data)
        {
            return new EDMaterialProperty { TypeName = data.TypeName, MaterialPropertyDatas = new List<IMaterialPropertyData> { data } };
        }

        private static void WriteState(string step, EDMaterial material)
        {
            IState state = ResultCache.GetState(material);
            Console.WriteLine("{0}: {1} {2}", step, state.State, state.Message);
        }
    }
}
