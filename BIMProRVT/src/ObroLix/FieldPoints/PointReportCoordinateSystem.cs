/*
 * Defines the names of the coordinate systems a point report can use and the two lookups a
 * platform subclass must provide.
 */
using System.Collections.Generic;

namespace ObroLix.FieldPoints
{
    public abstract class PointReportCoordinateSystem
    {
        /// <summary>
        /// The key for a named location is this prefix plus the location name, which keeps it apart
        /// from the fixed names below.
        /// </summary>
        internal const string ProjectLocationPrefix = "Project Location - ";

        internal const string None = "None";

        internal const string ProjectBasePoint = "ProjectBasePoint";
        internal const string SurveyPoint = "SurveyPoint";
        internal const string ModelOriginPoint = "Model Origin Point";

        internal abstract List<string> GetCoordinateSystems();
        internal abstract string GetProjectLocationKey(object projectLocation);
    }
}
