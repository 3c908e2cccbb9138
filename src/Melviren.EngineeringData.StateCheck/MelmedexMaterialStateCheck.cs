/*
 * Decides whether a material passes, fails or has no usable state by walking its properties and
 * each property's data rows. StateCheck can load it as a plugin identifier. Rows are skipped when
 * they are null or suppressed, when the active state filter excludes their property, or when they
 * differ from the property's definition method or behavior. Each remaining row is checked through
 * the validation cache. The first failing row decides the result, and if no row survives the skips
 * the material is reported as having nothing defined.
 */
using System;

using Melmedex.Core.Locale;
using Melmedex.EngineeringData.Core;
using Melmedex.EngineeringData.Material;
using Melmedex.EngineeringData.Utilities;
using Melmedex.EngineeringData.Validation;


namespace Melmedex.EngineeringData.State
{
	public class MelmedexMaterialStateCheck : IStateIdentifier
	{
        // StateIdentifier interface
        public IState CheckState(object objMaterial, out bool isSupported) 
        {
            string message = null;
            IFixValidation fix = null;
            isSupported = true;

            // Anything that is not a material yields null while isSupported stays true; StateCheck
            // ignores null states, so such objects are left to other identifiers.
            IMaterial material = objMaterial as IMaterial;
            if (material == null) return null;

            IMaterialPropertyColl materialProperties = material.MaterialProperties;
            // Only the first property is looked at in the single-property case; a material holding
            // just Appearance and Material Unique Id gets past here but ends below with a count of
            // 0 and the same message.
            if (materialProperties == null || materialProperties.Count == 0 || (materialProperties.Count == 1 && materialProperties.Get(0).TypeName == "Appearance"))
            {
                string strMessage = Message.Format("{0} has no properties defined or active.  Define or unsuppress a material property.", material.DisplayName);
                return new EDState(EnumState.NoState, strMessage);
            }

            int activeDataCount = 0;
            bool filterMaterialProperty = FilterInformation.FilterMaterialProperties(FilterInformation.ActiveStateFilter); // check if we have to filter properties

            // go through all material properties
            foreach (IMaterialProperty materialProperty in materialProperties)
            {
                if (materialProperty.TypeName == "Appearance" || materialProperty.TypeName == "Material Unique Id")
                    continue;

                // check if the given property is supported  
                
                if (filterMaterialProperty && !FilterInformation.IsSupportedMaterialProperty(
                    FilterInformation.ActiveStateFilter, material, materialProperty.TypeName, materialProperty.QualifierColl))
                    continue;
                

                // go through all data for the given property
                foreach (IMaterialPropertyData materialPropertyData in materialProperty.MaterialPropertyDatas)
                {
                    if (materialPropertyData == null)
                        continue;

                    // When the property has a definition method or behavior set, a row with a
                    // different value is neither validated nor counted; an empty value on the
                    // property accepts every row.
                    if (!String.IsNullOrEmpty(materialProperty.DefinitionMethod))
                        if (materialPropertyData.DefinitionMethod != materialProperty.DefinitionMethod)
                            continue;

                    if (!String.IsNullOrEmpty(materialProperty.Behavior))
                        if (materialPropertyData.Behavior != materialProperty.Behavior)
                            continue;
                    
                    if (materialPropertyData.Suppressed)
                        continue;

                    // The first failing row ends the walk; an under-defined row gives NoState with
                    // a message that depends on whether it was edited, and any other failure gives
                    // Fail with the validator's message.
                    if (!Melmedex.EngineeringData.Validation.ResultCache.GetValidation(materialPropertyData, material, out message, out fix))
                    {
                        if (materialPropertyData.IsUnderDefined && !materialPropertyData.Suppressed)
                        {
							if (materialPropertyData.IsUnderDefinedEdited)
							{
								return new EDState(EnumState.NoState, Utilities.Locale.IncompleteDataEvaluation(materialPropertyData.TypeName));
							}
							else
							{
								return new EDState(EnumState.NoState, Utilities.Locale.UnderDefined(materialPropertyData.TypeName));
							}
							
                        }

                        return new EDState(EnumState.Fail, message);
                    }

                    activeDataCount++;
                }

            }

            // Example: Appearance plus one property whose two rows are both suppressed arrives
            // here with a count of 0 and gets NoState; one unsuppressed valid row would give Pass.
            if (activeDataCount == 0)
            {
                string strMessage = Message.Format("{0} has no properties defined or active.  Define or unsuppress a material property.", material.DisplayName);
                return new EDState(EnumState.NoState, strMessage);
            }

            return new EDState(EnumState.Pass, String.Empty);
        }
	}
}
