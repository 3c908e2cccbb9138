/*
 * Defines the material model that state checks read: a material holds an indexed collection of
 * properties, each property holds a list of data, and each datum carries a value with a minimum
 * and a maximum. The interfaces expose read-only views, and the ED classes add setters so a host
 * or a test can build a material and change it in place. A missing value is marked by NaN in Value
 * rather than by a separate flag.
 */
using System;
using System.Collections.Generic;

namespace Melmedex.EngineeringData.Material
{
    public interface IMaterial
    {
        uint ID { get; }

        string DisplayName { get; }

        IMaterialPropertyColl MaterialProperties { get; }
    }

    public interface IMaterialPropertyColl : IEnumerable<IMaterialProperty>
    {
        int Count { get; }

        IMaterialProperty Get(int index);
    }

    public interface IMaterialProperty
    {
        string TypeName { get; }

        string DefinitionMethod { get; }

        string Behavior { get; }

        Dictionary<string, string> QualifierColl { get; }

        List<IMaterialPropertyData> MaterialPropertyDatas { get; }
    }

    public interface IMaterialPropertyData
    {
        string TypeName { get; }

        string DefinitionMethod { get; }

        string Behavior { get; }

        bool Suppressed { get; }

        // true while the value is missing
        bool IsUnderDefined { get; }

        // the user has begun editing a datum that is still under defined
        bool IsUnderDefinedEdited { get; }

        // Double.NaN while missing
        double Value { get; }

        double Minimum { get; }

        double Maximum { get; }
    }

    /// <summary>
    /// Equals and GetHashCode are not overridden, so dictionaries keyed by a material, such as the
    /// reference map in Addin and the validation cache, tell materials apart by object and not by
    /// ID.
    /// </summary>
    public class EDMaterial : IMaterial
    {
        public uint ID { get; set; }

        public string DisplayName { get; set; }

        public IMaterialPropertyColl MaterialProperties { get; set; }
    }

    public class EDMaterialPropertyColl : List<IMaterialProperty>, IMaterialPropertyColl
    {
        public IMaterialProperty Get(int index)
        {
            // Indexing comes from List<T>, so an index outside 0 to Count - 1 throws
            // ArgumentOutOfRangeException.
            return this[index];
        }
    }

    public class EDMaterialProperty : IMaterialProperty
    {
        public string TypeName { get; set; }

        public string DefinitionMethod { get; set; }

        public string Behavior { get; set; }

        public Dictionary<string, string> QualifierColl { get; set; }

        public List<IMaterialPropertyData> MaterialPropertyDatas { get; set; }
    }

    public class EDMaterialPropertyData : IMaterialPropertyData
    {
        // the value is missing until set, and a limit not set restricts nothing
        public EDMaterialPropertyData()
        {
            Value = Double.NaN;
            Minimum = Double.NegativeInfinity;
            Maximum = Double.PositiveInfinity;
        }

        public string TypeName { get; set; }

        public string DefinitionMethod { get; set; }

        public string Behavior { get; set; }

        public bool Suppressed { get; set; }

        public bool IsUnderDefined
        {
            // Computed from Value, so assigning NaN makes a datum under defined again. Validate
            // tests this before the limits because every comparison with NaN is false.
            get { return Double.IsNaN(Value); }
        }

        public bool IsUnderDefinedEdited { get; set; }

        /// <summary>
        /// Setting Value triggers nothing else, so a state or validation cached for the material
        /// stays until the caller removes it.
        /// </summary>
        public double Value { get; set; }

        public double Minimum { get; set; }

        public double Maximum { get; set; }
    }
}
