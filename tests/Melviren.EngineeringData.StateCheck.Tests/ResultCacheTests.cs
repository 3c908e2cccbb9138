/*
 * Checks the state cache through xUnit facts. They cover GetState's rating of materials and of
 * other objects, and how the RemoveCachedState overloads drop cached results: by material, by type
 * name and ID, and by query context and container. Results stay cached until removed, so several
 * facts change a datum and show the old state surviving before a removal. Each fact uses its own
 * material IDs, and the shared filter, config file and identifier field are put back in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.EngineeringData.Core;
using Melmedex.EngineeringData.DataModel;
using Melmedex.EngineeringData.Material;
using Melmedex.EngineeringData.State;
using Melmedex.EngineeringData.Utilities;

using Xunit;

namespace Melviren.EngineeringData.StateCheck.Tests
{
    // The state caches are static: every test that touches them stays in this class
    public class ResultCacheTests
    {
        [Fact]
        public void GetState_RatesAMaterialFromItsActiveData()
        {
            // 50 and 20 lie within the 0 to 100 limits of NewData, so both data pass, and a
            // passing state carries an empty message.
            AssertState(EnumState.Pass, "", NewMaterial(1, NewData("Density", 50), NewData("Young's Modulus", 20)));
            // 120 breaks only the maximum of 100, and the numbers appear in the message as
            // String.Format writes them.
            AssertState(EnumState.Fail, "Young's Modulus value 120 is above its maximum 100.  Enter a value within the limits.",
                NewMaterial(2, NewData("Density", 50), NewData("Young's Modulus", 120)));
            AssertState(EnumState.Fail, "Density value -5 is below its minimum 0.  Enter a value within the limits.", NewMaterial(3, NewData("Density", -5)));
            AssertState(EnumState.Pass, "", new object());

            EDMaterialPropertyData missing = NewData("Density", Double.NaN);
            EDMaterial underDefined = NewMaterial(4, missing);
            AssertState(EnumState.NoState, Locale.UnderDefined("Density"), underDefined);
            // Marking the datum as being edited changes only the message; the removal is needed
            // because the under-defined state is still cached.
            missing.IsUnderDefinedEdited = true;
            ResultCache.RemoveCachedState(underDefined);
            AssertState(EnumState.NoState, Locale.IncompleteDataEvaluation("Density"), underDefined);

            AssertState(EnumState.NoState, "Material 5 has no properties defined or active.  Define or unsuppress a material property.", NewMaterial(5));
            // Appearance is not rated even with 500 above its maximum, since the expected state is
            // NoState and not Fail.
            AssertState(EnumState.NoState, "Material 6 has no properties defined or active.  Define or unsuppress a material property.", NewMaterial(6, NewData("Appearance", 500)));

            // a suppressed datum, and data of another definition method or behaviour than their property, are not rated
            EDMaterialPropertyData suppressed = NewData("Density", 500);
            suppressed.Suppressed = true;
            // Properties follow the order of the data, so Get(1) and Get(2) are Young's Modulus
            // and Yield Strength. Only the property side is changed, leaving each datum's
            // DefinitionMethod and Behavior null.
            EDMaterial inactive = NewMaterial(7, suppressed, NewData("Young's Modulus", 500), NewData("Yield Strength", 500));
            ((EDMaterialProperty)inactive.MaterialProperties.Get(1)).DefinitionMethod = "Isotropic";
            ((EDMaterialProperty)inactive.MaterialProperties.Get(2)).Behavior = "Plastic";
            // All three data would fail at 500 if rated, so NoState shows that none was.
            AssertState(EnumState.NoState, "Material 7 has no properties defined or active.  Define or unsuppress a material property.", inactive);

            // a plugin in the config that cannot be loaded is skipped, and the identifiers after it still load
            string configPath = Path.Combine(Path.GetDirectoryName(typeof(ResultCache).Assembly.Location), "EngineeringData.config");
            string config = File.ReadAllText(configPath);
            // A private static field read by reflection; the test clears it so that the expected
            // result reflects the config file as edited at that moment.
            FieldInfo identifiers = typeof(ResultCache).Assembly.GetType("Melmedex.EngineeringData.State.StateCheck").GetField("identifiers", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                // The entry that cannot load goes right after the opening StateCheck tag, ahead of
                // every configured identifier.
                File.WriteAllText(configPath, config.Replace("<StateCheck>", "<StateCheck><StateIdentifier enabled=\"true\" assembly=\"Missing.dll\" class=\"Missing\" />"));
                identifiers.SetValue(null, null);
                AssertState(EnumState.Fail, "Density value 150 is above its maximum 100.  Enter a value within the limits.", NewMaterial(12, NewData("Density", 150)));
            }
            finally
            {
                // Restores the file and clears the field again, even when an assertion throws, so
                // later facts see the original identifiers.
                File.WriteAllText(configPath, config);
                identifiers.SetValue(null, null);
            }
        }

        [Fact]
        public void GetState_SkipsPropertiesOutsideTheActiveFilterAndCachesPerFilter()
        {
            EDMaterial material = NewMaterial(8, NewData("Density", 50), NewData("Young's Modulus", 120));
            // Kept so the filter can be restored; while empty, this filter shows every property.
            FilterDataColl allProperties = FilterInformation.ActiveStateFilter;
            try
            {
                Assert.Equal("Fail ", States(material));
                FilterInformation.ActiveStateFilter = new FilterDataColl { "Density" };
                // Only Density at 50 is rated, so Young's Modulus at 120 no longer fails.
                Assert.Equal("Pass ", States(material));
                FilterInformation.ActiveStateFilter = allProperties;
                // No removal happens between the steps, so getting Fail back shows that each
                // filter keeps its own cached state.
                Assert.Equal("Fail ", States(material));
            }
            finally
            {
                FilterInformation.ActiveStateFilter = allProperties;
            }
        }

        [Fact]
        public void RemoveCachedState_ByMaterial_DropsItsStateAndValidation()
        {
            EDMaterialPropertyData density = NewData("Density", 50);
            EDMaterial material = NewMaterial(9, density);
            Assert.Equal("Pass ", States(material));

            density.Value = 150;
            // The cached Pass is returned although 150 exceeds the maximum of 100.
            Assert.Equal("Pass ", States(material));
            ResultCache.RemoveCachedState(material);
            // After the removal the datum is rated again, and 150 fails.
            Assert.Equal("Fail ", States(material));
        }

        [Fact]
        public void RemoveCachedState_ByID_DropsOnlyThatMaterial()
        {
            EDMaterialPropertyData density = NewData("Density", 50);
            EDMaterialPropertyData otherDensity = NewData("Density", 50);
            EDMaterial material = NewMaterial(10, density);
            EDMaterial otherMaterial = NewMaterial(11, otherDensity);
            Assert.Equal("Pass Pass Pass ", States(new object(), material, otherMaterial));

            density.Value = 150;
            otherDensity.Value = 150;
            // objects that are not materials are cached too, and a search passes them
            ResultCache.RemoveCachedState("Material", 0);
            // A type name other than Material leaves material 10 cached although its ID matches.
            ResultCache.RemoveCachedState("Project", 10);
            ResultCache.RemoveCachedState("Material", 10);
            // Only material 10 is rated again; material 11 keeps its cached Pass despite its value
            // of 150.
            Assert.Equal("Fail Pass ", States(material, otherMaterial));
        }

        [Fact]
        public void RemoveCachedState_ByContainer_DropsAliveMaterialsInTheProject()
        {
            DataContainerReference container = new DataContainerReference();
            DataContainerReference otherContainer = new DataContainerReference();
            IQueryContext queryContext = new QueryContext(new Project(container, otherContainer));
            DataReference deadReference = new DataReference(container);
            deadReference.IsAlive = false;
            // Indexes 0 and 2 share the project's first container, index 2 is dead, and index 3
            // lies in a container outside the project. IDs run from 20 to 23.
            DataReference[] referenceColl = { new DataReference(container), new DataReference(otherContainer), deadReference,
                new DataReference(new DataContainerReference()) };

            EDMaterial[] materialColl = new EDMaterial[referenceColl.Length];
            for (int index = 0; index < materialColl.Length; index++)
            {
                EDMaterialPropertyData density = NewData("Density", 50);
                materialColl[index] = NewMaterial((uint)(20 + index), density);
                Addin.SetMaterialDataReference(materialColl[index], referenceColl[index]);
                ResultCache.GetState(materialColl[index]);
                // Suppressing after caching means a material reads NoState only once its cached
                // Pass is dropped.
                density.Suppressed = true;
            }

            ResultCache.RemoveCachedState(queryContext, container);
            // Only material 20, alive in the given container, is dropped; dead material 22 keeps
            // its Pass.
            Assert.Equal("NoState Pass Pass Pass ", States(materialColl));
            ResultCache.RemoveCachedState(queryContext, null);
            // A null container widens the removal to every alive material in the project, which
            // adds material 21. Material 23 stays, being outside the project.
            Assert.Equal("NoState NoState Pass Pass ", States(materialColl));
        }

        private static EDMaterialPropertyData NewData(string typeName, double value)
        {
            return new EDMaterialPropertyData { TypeName = typeName, Value = value, Minimum = 0, Maximum = 100 };
        }

        // A material with one property for each datum
        private static EDMaterial NewMaterial(uint id, params EDMaterialPropertyData[] dataColl)
        {
            EDMaterialPropertyColl propertyColl = new EDMaterialPropertyColl();
            foreach (EDMaterialPropertyData data in dataColl)
                propertyColl.Add(new EDMaterialProperty { TypeName = data.TypeName, MaterialPropertyDatas = new List<IMaterialPropertyData> { data } });

            // DisplayName is the text that the NoState messages quote, as in "Material 5".
            return new EDMaterial { ID = id, DisplayName = "Material " + id, MaterialProperties = propertyColl };
        }

        private static void AssertState(EnumState expected, string message, object edObject)
        {
            IState state = ResultCache.GetState(edObject);
            Assert.Equal(expected, state.State);
            Assert.Equal(message, state.Message);
        }

        private static string States(params object[] objectColl)
        {
            // Each state is followed by a space, so expected strings end in one and list states in
            // argument order.
            string states = "";
            foreach (object edObject in objectColl)
                states += ResultCache.GetState(edObject).State + " ";

            return states;
        }
    }
}
