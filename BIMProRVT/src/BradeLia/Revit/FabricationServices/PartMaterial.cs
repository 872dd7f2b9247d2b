/*
 * Part material value with an id and name; Clone builds a new instance of the runtime type from
 * them.
 */
using System;

namespace BradeLia.Revit.FabricationServices
{
  public class PartMaterial : FabDataModel
  {
    public PartMaterial(int id, string name) : base(id, name)
    {}

    public override FabDataModel Clone()
    {
      return (PartMaterial)Activator.CreateInstance(GetType(), new object[] { Id, Name }); 
    }
  }
}
