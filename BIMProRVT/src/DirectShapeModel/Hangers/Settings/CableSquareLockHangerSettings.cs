/*
 * Describes a single-assignment wire hanger whose MEP size is the duct's width and height. The
 * hanger kind lives in the inherited CableHangerType enum and is exposed as SquareLockHangerType.
 * GetDefault builds a starting instance with two trapeze wires, and Clone goes through the copy
 * constructor, which rebuilds the wire list. When a condition is applied, or a placement rule
 * updates the settings, the base class runs first. Then each wire's locking device SKU is looked
 * up in CatalogRegister by device type and wire diameter.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;
using BradeLia.Maths;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Galrinix;

namespace DirectShapeModel.Hangers.Settings
{
    public class CableSquareLockHangerSettings : CableHangerSettings, IWireBased, IPlacementConditionUpdateable
    {

        #region Constructors

        public CableSquareLockHangerSettings() : base()
        {
        }

        /// <summary>
        /// ductSize goes to the base as its size argument and is also stored as DuctWidth, so
        /// MepSize, MepWidth and DuctWidth start out equal; ductHeight is kept only in DuctHeight.
        /// </summary>
        public CableSquareLockHangerSettings(string version, string level, bool includeInsulation, RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds, bool snappingRequireUpdate, SpacingAndOffsets spacingAndOffsets, List<HangerSettingsConditions> conditions,
            int hardwareQuantity, int couplingJamNutQuantity, InsulationSpecification insulationSpecification, string systemAbbreviation, string linkedModel,
            HangerFittingRotation rotation, double ductSize, double ductHeight, double totalWireLength, CableSquareLockHangerTypes squareLockHangerTypes,
            List<TrapezeWireModel> trapezeWireModels)
            : base(version, level, includeInsulation, rodAttachmentSettings,
                   mepIds, snappingRequireUpdate,
                   spacingAndOffsets, conditions,
                   hardwareQuantity, couplingJamNutQuantity,
                   insulationSpecification, systemAbbreviation, linkedModel,
                   rotation, ductSize, squareLockHangerTypes, totalWireLength, trapezeWireModels)
        {
            DuctWidth = ductSize;
            DuctHeight = ductHeight;
        }

        /// <summary>
        /// Copy path used by Clone: the base copies the shared fields, then the duct dimensions,
        /// hanger kind and wires are set here; the wire list is a new list built from each source
        /// wire's Clone result, so adding or removing wires on the copy leaves the source list
        /// unchanged.
        /// </summary>
        public CableSquareLockHangerSettings(CableSquareLockHangerSettings settings) : base(settings)
        {
            DuctHeight = settings.DuctHeight;
            DuctWidth = settings.DuctWidth;
            CableHangerType = settings.SquareLockHangerType;
            TrapezeWireModels = settings.TrapezeWireModels.Select(twm => twm.Clone() as TrapezeWireModel).ToList();
        }

        #endregion

        #region Properties

        public override string Abbreviation => "DTH";

        public override string Name => "SquareLock Hanger";

        public override string HangerVisualName => "SquareLock Hanger";

        public override MepSystemShape MepSupport => MepSystemShape.ANY;


        /// <summary>
        /// Hidden from JSON because it only forwards to DuctWidth, which is serialized itself;
        /// setting MepSize also changes DuctWidth and MepWidth.
        /// </summary>
        [JsonIgnore]
        public override double MepSize
        {
            get
            {
                return DuctWidth;
            }
            set
            {
                DuctWidth = value;
            }
        }

        public override HangerTypes HangerShape => HangerTypes.SQUARELOCK;

        /// <summary>
        /// The hanger kind is persisted through this property because CableHangerType is hidden
        /// from JSON; the getter's cast requires CableHangerType to hold a
        /// CableSquareLockHangerTypes value.
        /// </summary>
        public CableSquareLockHangerTypes SquareLockHangerType
        {
            get
            {
                return (CableSquareLockHangerTypes)CableHangerType;
            }
            set
            {
                CableHangerType = value;
            }
        }

        public double DuctWidth { get; set; }

        public double DuctHeight { get; set; }

        [JsonIgnore]
        public override double MepWidth => DuctWidth;

        [JsonIgnore]
        public override double MepHeight => DuctHeight;

        public override string ClassHangerType => SquareLockHangerType.GetDescription();

        public override HangerAssignmentTypes AssignmentType => HangerAssignmentTypes.SINGLE;
        #endregion

        public override HangerSettings Clone()
        {
            return new CableSquareLockHangerSettings(this);
        }

        /// <summary>
        /// After the rotation come ductSize 2, ductHeight 1 and totalWireLength 3, so a default
        /// instance reports MepSize and MepWidth 2 and MepHeight 1, with no MEP ids, no conditions
        /// and zero hardware and jam nut counts.
        /// </summary>
        public static CableSquareLockHangerSettings GetDefault(CableSquareLockHangerTypes squareLockHangerTypes = CableSquareLockHangerTypes.DEFAULT)
        {
            var trapeze = new List<TrapezeWireModel> {
                new (
                    string.Format(Constants.Wires.NAME_PATTERN, 1),
                    1,
                    "DW1",
                    "DTWTOUGHLOCK01",
                    "Bang-It+ 1/4\"",
                    WireSecondaryAnchorTypes.THREADED_STUD_ASSEMBLY
                ),
                new (
                    string.Format(Constants.Wires.NAME_PATTERN, 1),
                    1,
                    "DW1",
                    "DTWTOUGHLOCK01",
                    "Bang-It+ 1/4\"",
                    WireSecondaryAnchorTypes.THREADED_STUD_ASSEMBLY
                ),
            };

            return new CableSquareLockHangerSettings("0.0.18", string.Empty, true, new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO), new List<string>(), false,
                SpacingAndOffsets.Default, new List<HangerSettingsConditions>(), 0, 0, new InsulationSpecification(), string.Empty, null, HangerFittingRotation.NONE, 2d, 1, 3, squareLockHangerTypes, trapeze);
        }

        /// <summary>
        /// Every wire's SKU is overwritten with whatever the catalog returns for the chosen device
        /// type and that wire's diameter; condition.HangerType must be non-null because Equals is
        /// called on it.
        /// </summary>
        public override void ApplyConditionParameters(HangerSettingsConditions condition)
        {
            base.ApplyConditionParameters(condition);

            TrapezeWireModels.ForEach(wire =>
            {
                WireLockingDeviceTypes wireLockingDeviceTypes = WireLockingDeviceTypes.SQUARELOCK;
                // Exact, case-sensitive match; any other text, including differently cased text,
                // keeps the plain SquareLock device.
                if (condition.HangerType.Equals("SquareLock Pad"))
                {
                    wireLockingDeviceTypes = WireLockingDeviceTypes.SQUARELOCKPAD;
                }

                wire.WireLockingDeviceSKU = CatalogRegister.Instance.GetWireLockingDevice(wireLockingDeviceTypes, wire.Diameter);
            });
       
        }

        /// <summary>
        /// Same device choice as ApplyConditionParameters, but the SKU is the Name of the first
        /// catalog dimension entry for that type and diameter, or an empty string when there is
        /// none, so an unmatched diameter clears the SKU.
        /// </summary>
        public override void UpdateByCondition(HangerPlacementRulesCondition condition)
        {
            base.UpdateByCondition(condition);

            TrapezeWireModels.ForEach(wire =>
            {
                WireLockingDeviceTypes wireLockingDeviceTypes = WireLockingDeviceTypes.SQUARELOCK;
                if (condition.HangerType.Equals("SquareLock Pad"))
                {
                    wireLockingDeviceTypes = WireLockingDeviceTypes.SQUARELOCKPAD;
                }

                WireLockingDeviceDimensions wireLockingDeviceDimensions = CatalogRegister.Instance.GetWireLockingDevicesByTypeAndWireDiameter(wireLockingDeviceTypes, wire.Diameter)
                    .FirstOrDefault();

                wire.WireLockingDeviceSKU = wireLockingDeviceDimensions == null ? string.Empty : wireLockingDeviceDimensions.Name;
            });
        }

        #region IHanger

        /// <summary>
        /// Same matching rule as the strap hangers; a null or empty mepSizes gives no condition.
        /// </summary>
        internal override HangerSettingsConditions GetCorrectCondition(List<MepSize> mepSizes)
        {
            if (mepSizes.IsNullOrEmpty()) return null;

            // Only the first condition decides the size type; with no conditions it falls back to
            // WIDTH, and the final lookup then returns null.
            var sizeType = Conditions.FirstOrDefault()?.SizeType ?? Rules.SizeType.WIDTH;

            // Example: sizes 2x1 and 1.5x2 give a maximum of 2 under WIDTH, but sums of 3 and 3.5
            // otherwise, so sum mode ends up on the 1.5x2 size.
            var maxWidth = (sizeType == Rules.SizeType.WIDTH) ? mepSizes.Select(m => m.Width).Max() : mepSizes.Select(m => (m.Width + m.Height)).Max();
            // The WIDTH branch can use == because maxWidth is taken from the same values; the sum
            // branch matches within tolerance.
            var mepSize = (sizeType == Rules.SizeType.WIDTH) ? mepSizes.FirstOrDefault(m => m.Width == maxWidth) : mepSizes.FirstOrDefault(m => ScalarMath.IsAlmostEqualTo((m.Width + m.Height), maxWidth));
            // Returns the first condition whose range holds the chosen size, with both bounds
            // inclusive up to tolerance; each condition tests width or width plus height by its
            // own SizeType, even though the size was picked by the first condition's type.
            return Conditions.FirstOrDefault(cond => cond.SizeType == Rules.SizeType.WIDTH ? (ScalarMath.IsGreaterThanEqualTo(mepSize.Width, cond.MepSizeMin) && ScalarMath.IsLessThanEqualTo(mepSize.Width, cond.MepSizeMax)) : (ScalarMath.IsGreaterThanEqualTo(mepSize.Width + mepSize.Height, cond.MepSizeMin) && ScalarMath.IsLessThanEqualTo(mepSize.Width + mepSize.Height, cond.MepSizeMax)));
        }

        #endregion

        #region IWireBased

        /// <summary>
        /// Hidden from JSON, so the value is written and read through SquareLockHangerType; the
        /// DEFAULT initializer keeps that getter's cast valid on an instance made by the
        /// parameterless constructor.
        /// </summary>
        [JsonIgnore]
        public override Enum CableHangerType { get; set; } = CableSquareLockHangerTypes.DEFAULT;

        #endregion
    }
}
