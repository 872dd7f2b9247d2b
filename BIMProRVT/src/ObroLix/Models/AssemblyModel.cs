/*
 * Records a Revit assembly as its type name plus integer element ids, keeping members that are
 * instances of the two family names checked below apart from all other members. The model converts
 * to and from JSON with Json.NET, which builds it through the public parameterless constructor.
 * The internal constructor reads a live assembly.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.Extensions;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.Models
{
    public class AssemblyModel
    {
        public string AssemblyName { get; set; }
        public List<int> AssemblyMembers { get; set; }
        public List<int> InsertedElements { get; set; }
        public int InsertedElementCounts { get; set; }

        public AssemblyModel()
        {

        }

        internal AssemblyModel(AssemblyInstance assembly)
        {
            AssemblyName = assembly.AssemblyTypeName;

            ICollection<ElementId> assemblyMembers = assembly.GetMemberIds();

            //01 Find persisted spool Ids 
            InsertedElements = new();
            foreach (ElementId id in assemblyMembers)
            {
                if (assembly.Document.GetElement(id) is not FamilyInstance fi) continue;

                // An element that is not a family instance, or whose family matches neither name,
                // counts as an ordinary member.
                if (fi.Symbol.FamilyName != "FabPro_SpoolId" &&
                   fi.Symbol.FamilyName != "FabPro_ReferencePoint") continue;

                InsertedElements.Add(id.GetValue_Integer());
            }

            InsertedElementCounts = InsertedElements.Count();

            //02 Find non spool ids as assembly members
            AssemblyMembers = assemblyMembers.Select(p => p.GetValue_Integer()).Except(InsertedElements).ToList();
        }

        public string SerializeToJson() => JsonConvert.SerializeObject(this);

        public static AssemblyModel DeSerializeFromJson(string json) => JsonConvert.DeserializeObject<AssemblyModel>(json);
    }
}
