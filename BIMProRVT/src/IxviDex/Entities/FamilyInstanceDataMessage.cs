/*
 * Describes one family instance sent over the Revit pipe by its string id, name and level id.
 */
using IxviDex.Abstractions;
using System;

namespace IxviDex.Entities
{
    [Serializable]
    public class FamilyInstanceDataMessage : RevitPipeDataMessage
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public long LevelId { get; set; }
    }
}
