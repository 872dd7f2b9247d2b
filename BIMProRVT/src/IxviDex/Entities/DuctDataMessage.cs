/*
 * Holds a duct's string id, name, category, width and height; the sizes are plain doubles, so
 * unset ones read as 0.
 */
using IxviDex.Abstractions;
using IxviDex.Entities.Messages;
using System;

namespace IxviDex.Entities
{
    [Serializable]
    public class DuctDataMessage : RevitPipeDataMessage
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string CategoryName { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

    }
}
