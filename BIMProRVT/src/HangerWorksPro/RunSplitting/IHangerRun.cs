/*
 * A straight set that adds its spaceable run elements and start and end coordinates to
 * IStraightSet's id, direction and straights.
 */
using HangerWorksPro.Spacing;
using BradeLia.Common.Enumerations;
using BradeLia.Elements;
using System.Collections.Generic;
using System.Numerics;

namespace HangerWorksPro.RunSplitting
{
    internal interface IHangerRun : IStraightSet
    {
        List<IHangerSpaceable> RunElements { get; }
        Vector3 StartCoord { get; }
        Vector3 EndCoord { get; }
    }
}
