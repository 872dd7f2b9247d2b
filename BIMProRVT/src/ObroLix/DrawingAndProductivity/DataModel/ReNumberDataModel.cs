/*
 * Holds the state shared by hanger renumbering models: the saved ReNumberSettings and the view's
 * right and up vectors captured at construction. Direction turns the chosen SelectedDirection into
 * a sort vector built from those two axes, so subclasses can order elements along it. Subclasses
 * supply Preview. The settings object is read on each access, so a change of direction takes
 * effect the next time Direction is read.
 */
using BradeLia.ViewModels;
using BradeLia.Maths.Vectors;
using System.Numerics;
using BradeLia.XMLSettings;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Net.Utilities;
using BradeLia.Data;
using BradeLia.Revit.VectorMath;
using BradeLia;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementSets;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using static BradeLia.Data.KeyDefs.BIMPro;
using ObroLix.Hangers.DataModel;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    public abstract class ReNumberDataModel : IViewModel
    {
        internal abstract void Preview();
        #region Private Members
        /// <summary>
        /// Reads through to the settings on every access instead of caching, so it reflects the
        /// value currently chosen in the settings.
        /// </summary>
        private ReNumberSettings.Direction _direction => Settings.XMLSettings.SelectedDirection;
        #endregion
        #region Public Members
        public SettingsXML<ReNumberSettings> Settings { get => Get<SettingsXML<ReNumberSettings>>(); set => SetNotify(value); }
        private string _prefix => Settings.XMLSettings.Prefix;
        /// <summary>
        /// Combines the view axes into a vector that points the way numbering should run. Diagonals
        /// are plain sums, not unit vectors: with right (1,0,0) and up (0,1,0),
        /// TopLeftToBottomRight gives (1,-1,0) and BottomLeftToTopRight gives (1,1,0). None, or any
        /// value not listed, yields Vector3.Zero.
        /// </summary>
        public Vector3 Direction
        {
            get
            {
                switch (_direction)
                {
                    case ReNumberSettings.Direction.LeftToRight:
                        {
                            return RightDirection;
                        }
                    case ReNumberSettings.Direction.TopLeftToBottomRight:
                        {
                            return RightDirection + -UpDirection;
                        }
                    case ReNumberSettings.Direction.TopToBottom:
                        {
                            return -UpDirection;
                        }
                    case ReNumberSettings.Direction.TopRightToBottomLeft:
                        {
                            return -RightDirection - UpDirection;
                        }
                    case ReNumberSettings.Direction.RightToLeft:
                        {
                            return -RightDirection;
                        }
                    case ReNumberSettings.Direction.BottomRightToTopLeft:
                        {
                            return -RightDirection + UpDirection;
                        }
                    case ReNumberSettings.Direction.BottomToTop:
                        {
                            return UpDirection;
                        }
                    case ReNumberSettings.Direction.BottomLeftToTopRight:
                        {
                            return UpDirection + RightDirection;
                        }
                    default:
                        {
                            return Vector3.Zero;
                        }
                }
            }
        }
        /// <summary>
        /// Both axes are get-only and set once in the constructor, so later changes to the view do
        /// not update them.
        /// </summary>
        public Vector3 RightDirection { get; }
        public Vector3 UpDirection { get; }
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor for ReNumberDataModel
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="rightDirection"></param>
        /// <param name="upDirection"></param>
        public ReNumberDataModel(SettingsXML<ReNumberSettings> settings, Vector3 rightDirection, Vector3 upDirection)
        {
            // Settings is stored through the view-model property bag via SetNotify, so listeners
            // are notified of the assignment.
            Settings = settings;
            RightDirection = rightDirection;
            UpDirection = upDirection;
        }
        #endregion
    }
}
