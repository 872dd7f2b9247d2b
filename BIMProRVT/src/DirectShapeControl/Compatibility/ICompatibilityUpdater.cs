/*
 * Versioned upgrade step for a hanger DirectShape and its settings, with paired Update and
 * Rollback methods. From and to version strings, an integer Order and an IsImportant flag let
 * callers sequence and flag the steps.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;

namespace DirectShapeControl.Compatibility
{
    internal interface ICompatibilityUpdater
    {
        #region Properties
        string FromVersion { get; }
        string ToVersion { get; }
        bool IsImportant { get; }
        /// <summary>
        /// Order is a plain integer, and nothing here requires distinct values, so two updaters can
        /// tie.
        /// </summary>
        int Order { get; }
        #endregion

        #region Methods
        void Update(DirectShape hanger, HangerSettings hangerSettings);
        void Rollback(DirectShape hanger, HangerSettings hangerSettings);
        #endregion
    }
}
