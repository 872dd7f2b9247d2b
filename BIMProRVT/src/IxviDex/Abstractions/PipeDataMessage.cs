/*
 * Empty serializable base class that the data message types below derive from.
 */
using System;

namespace IxviDex.Abstractions
{
    [Serializable]
    public class PipeDataMessage
    {
    }
}
