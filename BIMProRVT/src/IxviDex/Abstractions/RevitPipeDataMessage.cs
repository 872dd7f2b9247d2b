/*
 * Serializable message subclass that adds only a string identifier to the base.
 */
using System;

namespace IxviDex.Abstractions
{
    [Serializable]
    public class RevitPipeDataMessage : PipeDataMessage
    {
        public string Id { get; set; }
    }
}
