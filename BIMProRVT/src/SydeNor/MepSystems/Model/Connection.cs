/*
 * Records a typed link at a point between two connectables, where the second connectable may be
 * absent.
 */
using SydeNor.MepSystems.Geometry;
using Newtonsoft.Json;
using System;

namespace SydeNor.MepSystems.Model
{
    [Serializable]
    public class Connection
    {
        public ConnectionType ConnectionType { get; set; }
        public Point Point { get; set; }
        public IConnectable Connectable1 { get; set; }
        public IConnectable Connectable2 { get; set; }

        public override string ToString()
        {
            // Connectable1 must be set here; only a missing Connectable2 is printed as "Null".
            return $"Conn. Point {this.Point} 1:{ this.Connectable1.Description} 2:{(this.Connectable2 == null ? "Null" : this.Connectable2.Description)}";
        }
    }
}
