/*
 * Base for rod-like models that hold a name, a length, a top hardware kind and an optional 3D
 * point; subclasses supply the hardware name and description, and ToPointData packs that
 * description and the point into a PointData record.
 */
using DirectShapeControl.UI;
using DirectShapeModel.Enums;
using Newtonsoft.Json;
using System.Numerics;

namespace DirectShapeControl.Model
{
    public abstract class RodModelBase : ViewModelBase
    {
        public abstract string GetRodTopHardwareName();
        public abstract string GetRodTopHardwareDescription();
        /// <summary>
        /// A point counts as set only when none of its three coordinates is NaN.
        /// </summary>
        [JsonIgnore]
        public bool HasPoint => !float.IsNaN(Point.X) && !float.IsNaN(Point.Y) && !float.IsNaN(Point.Z);
        public virtual string Name { get; set; } = "";
        public virtual double Length { get; set; }
        /// <summary>
        /// Starts as all NaN, so HasPoint stays false until a point is assigned.
        /// </summary>
        [JsonIgnore]
        public Vector3 Point { get; set; } = new Vector3(float.NaN, float.NaN, float.NaN);
        public virtual RodTopHardware RodTopHardware { get; set; }

        public RodModelBase()
        {
        }

        public RodModelBase(string name, double length, RodTopHardware rodTopHardware)
        {
            Name = name;
            Length = length;
            RodTopHardware = rodTopHardware;
        }

        /// <summary>
        /// Chains to the three-argument constructor first, then sets the point.
        /// </summary>
        public RodModelBase(string name, double length, Vector3 point, RodTopHardware rodTopHardware) : this(name, length, rodTopHardware)
        {
            Point = point;
        }

        public PointData ToPointData(int id, string systemAbbreviation)
        {
            // An unset point is written as Vector3.Zero; name and status stay empty, and the id
            // and abbreviation come from the caller.
            return new PointData(id: id, name: string.Empty, description: GetRodTopHardwareDescription(),
                                 status: string.Empty, point: HasPoint ? Point : Vector3.Zero,
                                 abbreviation: systemAbbreviation);
        }
    }
}
