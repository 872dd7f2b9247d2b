/*
 * Abstract base for every dimension rule. The XmlInclude attributes let XmlSerializer recognise
 * each listed subclass when a rule is held under the base type. Each rule gets a new Guid when
 * constructed; a saved ID read back from XML replaces it. RuleName has only a getter, so
 * XmlSerializer does not write it.
 */
using System;
using System.Windows.Markup;
using System.Xml.Serialization;
using BradeLia.Net.Extensions.Primitives;
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using Dimensions.DimensionRules;
using Dimensions.UI;
using BradeLia.Revit;
using Elements;


namespace Dimensions
{
    [XmlInclude(typeof(DimensionRule_GridToGrid))]
    [XmlInclude(typeof(DimensionRule_Layout))]
    [XmlInclude(typeof(DimensionRule_Straights))]
    [XmlInclude(typeof(DimensionRule_Hangers))]
    [XmlInclude(typeof(DimensionRule_Taps))]
    [XmlInclude(typeof(DimensionRule_Offsets))]
    [XmlInclude(typeof(DimensionRule_OLets))]
    [XmlInclude(typeof(DimensionRule_OverallRun))]
    [XmlInclude(typeof(DimensionRule_OverallEdgeToEdge))]
    [XmlInclude(typeof(DimensionRule_RollingOffsets))]
    [XmlInclude(typeof(DimensionRule_Angles))]
    [XmlInclude(typeof(DimensionRule_Rotations))]
    public abstract class IDimensionRule : IDimensionOptions
    {
        public abstract BradeLiaDimensions BradeLiaDimension { get; }
        abstract internal BradeliaDimensionStyleType BradeliaDimensionStyleType { get; }

        public Guid ID { get; set; } = Guid.NewGuid();

        public string DimensionType { get; set; }

        /// <summary>
        /// Display name comes from the description of BradeLiaDimension, so it is not saved
        /// separately.
        /// </summary>
        public string RuleName
        {
            get
            {
                return BradeLiaDimension.GetDescription();
            }
        }

        /// <summary>
        /// Subclasses can override these defaults: an expanded card is shown, and the below-text
        /// option stays visible.
        /// </summary>
        public virtual bool HasExpandedCard => true;

        public virtual bool HideBelowTextOption => false;

        public bool IsSelected { get; set; }
    }
}
