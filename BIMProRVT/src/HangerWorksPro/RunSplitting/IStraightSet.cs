/*
 * A Guid-identified set of straight MEP elements with a single Direction vector.
 */
using BradeLia.Elements;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace HangerWorksPro.RunSplitting
{
    internal interface IStraightSet
    {
        Guid Id { get; }
        Vector3 Direction { get; }
        List<IElement_MEP> Straights { get; }
    }
}
