/*
 * Holds a hanger type's name, family name and Revit built-in category. These are set once in the
 * constructor and cannot be changed from outside the class.
 */
using Autodesk.Revit.DB;

namespace DirectShapeControl.Model.DirectShapeHangerTypes
{
    internal class DirectShapeHangerType
    {
        public string Name { get; private set; }
        public string FamilyName { get; private set; }
        public BuiltInCategory Category { get; private set; }

        public DirectShapeHangerType(string name, string familyName, BuiltInCategory category)
        {
            this.Name = name;
            this.FamilyName = familyName;
            this.Category = category;
        }
    }
}
