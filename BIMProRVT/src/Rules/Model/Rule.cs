using BradeLia.Revit.FabricationServices;
using System.Collections.Generic;

namespace Rules.Model
{
    /// <summary>
    /// Conditions that apply to the elements of the rule set's services made of the listed part
    /// materials.
    /// </summary>
    public abstract class Rule<T> : IRulesConditions<T>
    {
        public List<PartMaterial> PartMaterials { get; set; } = new List<PartMaterial>();
        public virtual T Conditions { get; set; }
        public SizeType SizeType { get; set; }

        public Rule() { }

        public Rule(List<PartMaterial> partMaterials, T conditions, SizeType sizeType)
        {
            PartMaterials = partMaterials;
            Conditions = conditions;
            SizeType = sizeType;
        }

        public abstract Rule<T> Clone();
    }
}
