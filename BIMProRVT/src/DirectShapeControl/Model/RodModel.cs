/*
 * Describes one hanger rod: diameter, length, anchor, top hardware and beam attachment choices,
 * with nullable override flags for length, diameter, anchor and the two beam clamps, serialized
 * with Newtonsoft.Json. The copy constructor backs Clone and turns a near-zero length into 1.0.
 * TrySetSideHardware and TrySetCenterHardware accept hardware only when it matches the configured
 * side or center attachment, and otherwise fall back to the anchor's hardware type.
 * GetRodTopHardwareName and GetRodTopHardwareDescription turn RodTopHardware into text through
 * manager lookups. UseCouplerForRodToRodConnection tries the local, global and any matching
 * coupler and stores the one it finds.
 */
using DirectShapeControl.Model.Anchors.Management;
using DirectShapeControl.Model.Couplers.Management;
using DirectShapeControl.Model.Hardware.StrutNuts.Management;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Numerics;
using BradeLia.Net.Extensions.Primitives;
using DirectShapeControl.Model.Couplers;
using DirectShapeControl.Model.HangerClamps.Management;
using DirectShapeControl.Model.HangetTopBolts.Management;

namespace DirectShapeControl.Model
{
    public class RodModel : RodModelBase
    {
        #region Obsolete
        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        [System.Obsolete]
        public bool IsClampInverted { get; set; } 
        #endregion

        /// <summary>
        /// Coupler lookups wrap this value as a DecimalFeet Length, while
        /// GetRodTopHardwareDescription wraps it in FractionalFootInches units for display text.
        /// </summary>
        public virtual double Diameter { get; set; }

        /// <summary>
        /// Computed from SideBeamAttachment on each read and never serialized; CenterHangerClamp
        /// does the same for CenterBeamAttachment.
        /// </summary>
        [JsonIgnore]
        public virtual string SideHangerClamp => SideBeamAttachment.GetDescription();

        [JsonIgnore]
        public virtual string CenterHangerClamp => CenterBeamAttachment.GetDescription();

        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public virtual double ClampZOffset { get; set; }

        /// <summary>
        /// Set directly, by the constructors or by the TrySet methods, and it selects the branch
        /// taken in both hardware text methods below.
        /// </summary>
        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public override RodTopHardware RodTopHardware { get; set; }

        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public RodTopHardware OriginalRodTopHardware { get; set; }

        /// <summary>
        /// Nullable flags marked NullValueHandling.Ignore are omitted from JSON when null, and a
        /// null read from JSON leaves the false default.
        /// </summary>
        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public virtual bool? ClampTopOfBeam { get; set; } = false;

        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public virtual SideTopClampAttachment CloseClampAttachment { get; set; }

        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public virtual BeamTypes BeamType { get; set; }

        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public virtual double BeamProfileLength { get; set; }

        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public virtual double UpperAttachmentWidth { get; set; }

        /// <summary>
        /// Defaults to Constants.Rods.NAME_PATTERN formatted with 1.
        /// </summary>
        public override string Name { get; set; } = string.Format( Static.Constants.Rods.NAME_PATTERN, 1 );

        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public virtual bool? IsLengthOverridden { get; set; } = false;

        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public virtual bool? IsAnchorOverridden { get; set; } = false;

        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public virtual bool? IsDiameterOverridden { get; set; } = false;


        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public virtual bool? IsSideBeamClampOverriden { get; set; } = false;

        /// <summary>
        /// TrySetSideHardware accepts only hardware equal to this value; the default is Clamp.
        /// </summary>
        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public RodTopHardware SideBeamAttachment { get; set; } = RodTopHardware.Clamp;

        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public virtual bool? IsCenterBeamClampOverriden { get; set; } = false;

        /// <summary>
        /// TrySetCenterHardware accepts only hardware equal to this value; the default is Weld.
        /// </summary>
        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public RodTopHardware CenterBeamAttachment { get; set; } = RodTopHardware.Weld;

        /// <summary>
        /// The copy constructor turns a length within 1E-06 of zero back into 1.0.
        /// </summary>
        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public virtual double Length { get; set; } = 1.0d;

        /// <summary>
        ///     The anchor used on the hangerwork.
        /// </summary>
        public virtual string Anchor { get; set; } = "07542-PWR";


        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public virtual string WeldedBeamAttachment { get; set; } = "Welded Beam Attachment";

        /// <summary>
        ///     The rod to rod anchor used on the hangerwork.
        /// </summary>
        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public virtual string CouplingRodToRodAttachment { get; set; } = string.Empty;

        /// <summary>
        ///     The coupler the rod coupler settings give for this rod's size and length.
        /// </summary>
        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public virtual string Coupler { get; set; } = string.Empty;

        
        /// <summary>
        /// The two field-list constructors do not set this, so they leave the 0.03 default; only
        /// the copy constructor carries it over.
        /// </summary>
        [JsonProperty( NullValueHandling = NullValueHandling.Ignore )]
        public virtual double ClampAngle { get; set; } = 0.03d;

        /// <summary>
        /// Leaves every property at its initializer default.
        /// </summary>
        public RodModel()
        {
        }

        /// <summary>
        /// IsAnchorOverridden, both beam attachments and their override flags,
        /// OriginalRodTopHardware, ClampAngle and Point are not parameters here and keep their
        /// defaults.
        /// </summary>
        public RodModel(string name, bool? isLengthOverridden, 
            double length, 
            bool? isDiameterOverridden, double diameter, 
            string anchor, 
            string weldedBeamAttachment, string couplingRodToRodAttachment,
            double clampZOffset,
            RodTopHardware rodTopHardware, 
            bool? clampTopOfBeam, 
            SideTopClampAttachment closeClampAttachment, 
            BeamTypes beamType, double beamProfileLength = 0, double upperAttachmentWidth = 0)
        {
            Name = name;
            IsLengthOverridden = isLengthOverridden;
            Length = length;
            IsDiameterOverridden = isDiameterOverridden;
            Diameter = diameter;
            Anchor = anchor;
            WeldedBeamAttachment = weldedBeamAttachment;
            CouplingRodToRodAttachment = couplingRodToRodAttachment;
            ClampZOffset = clampZOffset;
            RodTopHardware = rodTopHardware;
            ClampTopOfBeam = clampTopOfBeam;
            CloseClampAttachment = closeClampAttachment;

            BeamType = beamType;
            BeamProfileLength = beamProfileLength;
            UpperAttachmentWidth = upperAttachmentWidth;
        }

        /// <summary>
        /// Chains to the constructor above for every shared field, then sets Point.
        /// </summary>
        public RodModel(string name, bool? isLengthOverridden, double length,
            bool? isDiameterOverridden, double diameter, string anchor,
            Vector3 point, string hangerClamp, string weldedBeamAttachment, string couplingRodToRodAttachment,
            double clampZOffset, 
            RodTopHardware rodTopHardware, bool? clampTopOfBeam, SideTopClampAttachment closeClampAttachment, BeamTypes beamType, double beamProfileLength, double upperAttachmentWidth)
            : this(name, isLengthOverridden, length,
                   isDiameterOverridden, diameter, anchor,
                   weldedBeamAttachment, couplingRodToRodAttachment, clampZOffset, rodTopHardware, clampTopOfBeam, closeClampAttachment, beamType,
                   beamProfileLength, upperAttachmentWidth)
        {
            Point = point;
        }

        /// <summary>
        /// Copies each stored field from the source rod, including a Point rebuilt from its X, Y
        /// and Z.
        /// </summary>
        public RodModel(RodModel rodModel)
        {
            Name = rodModel.Name;
            // A length of 0.0000005 falls within the 1E-06 tolerance and becomes 1.0, while 0.5 is
            // kept, so a copy never carries a zero length.
            Length = rodModel.Length.IsAlmostEqualTo( 0d, 1E-06 ) ? 1.0 : rodModel.Length;
            IsLengthOverridden = rodModel.IsLengthOverridden;
            Diameter = rodModel.Diameter;
            IsDiameterOverridden = rodModel.IsDiameterOverridden;
            Anchor = rodModel.Anchor;
            IsAnchorOverridden = rodModel.IsAnchorOverridden;
            WeldedBeamAttachment = rodModel.WeldedBeamAttachment;
            CouplingRodToRodAttachment = rodModel.CouplingRodToRodAttachment;
            ClampZOffset = rodModel.ClampZOffset;
            RodTopHardware = rodModel.RodTopHardware;

            IsSideBeamClampOverriden = rodModel.IsSideBeamClampOverriden;
            SideBeamAttachment = rodModel.SideBeamAttachment;

            IsCenterBeamClampOverriden = rodModel.IsCenterBeamClampOverriden;
            CenterBeamAttachment = rodModel.CenterBeamAttachment;
            RodTopHardware = rodModel.RodTopHardware;
            OriginalRodTopHardware = rodModel.OriginalRodTopHardware;
            ClampTopOfBeam = rodModel.ClampTopOfBeam;
            CloseClampAttachment = rodModel.CloseClampAttachment;
            BeamType = rodModel.BeamType;
            BeamProfileLength = rodModel.BeamProfileLength;
            UpperAttachmentWidth = rodModel.UpperAttachmentWidth;
            ClampAngle = rodModel.ClampAngle;
            Point = new Vector3( rodModel.Point.X, rodModel.Point.Y, rodModel.Point.Z );
        }

        /// <summary>
        /// With SideBeamAttachment set to Clamp, passing Clamp sets RodTopHardware to Clamp and
        /// returns true. Passing Weld returns false but still overwrites RodTopHardware with
        /// PrimaryAnchorManager's hardware type for the current Anchor.
        /// </summary>
        public bool TrySetSideHardware( RodTopHardware rodTopHardware )
        {
            if ( SideBeamAttachment != rodTopHardware )
            {
                RodTopHardware = PrimaryAnchorManager.GetHardwareType(Anchor);
                return false;
            }
            RodTopHardware = rodTopHardware;
            return true;
        }
        /// <summary>
        /// Mirrors TrySetSideHardware but checks against CenterBeamAttachment, so a mismatch also
        /// resets RodTopHardware from the Anchor.
        /// </summary>
        public bool TrySetCenterHardware( RodTopHardware rodTopHardware )
        {
            if ( CenterBeamAttachment != rodTopHardware )
            {
                RodTopHardware = PrimaryAnchorManager.GetHardwareType(Anchor);
                return false;
            }
            RodTopHardware = rodTopHardware;
            return true;
        }


        #region Hardware

        /// <summary>
        /// Clamp, Weld and Heavy names come from HangerClampManager by enum value, Bolt and
        /// StrutNut from lookups under fixed names, Coupling and Anchor from this rod's own
        /// strings, MiniDropin is a literal, and any other value goes to PrimaryAnchorManager.
        /// </summary>
        public override string GetRodTopHardwareName()
        {
            switch ( RodTopHardware )
            {
                case RodTopHardware.Clamp:
                case RodTopHardware.Weld:
                case RodTopHardware.Heavy:
                    return HangerClampManager.GetInstance().GetName( RodTopHardware );

                case RodTopHardware.Bolt:
                    return HahgerTopBoltManager.GetInstance().GetTopBoltDescriptionByName( "Bolt connection" );

                case RodTopHardware.StrutNut:
                    return StrutNutManager.GetInstance().GetStrutNutDescriptionByName( "Strut Nut" );

                case RodTopHardware.Coupling:
                    return CouplingRodToRodAttachment;

                case RodTopHardware.MiniDropin:
                    return "Mini Dropin";   
                
                case RodTopHardware.Anchor:
                    return Anchor;

                default:
                    return PrimaryAnchorManager.GetInstance().GetFullName( RodTopHardware );
            }
        }

        public override string GetRodTopHardwareDescription()
        {
            // The diameter's display text, after RemoveZeroes, prefixes the clamp, bolt, strut nut
            // and mini dropin descriptions; Coupling and Anchor return text without it.
            var dimension = new Length(Diameter, LengthUnits.FractionalFootInches).DisplayValue.RemoveZeroes();
            switch ( RodTopHardware )
            {
                case RodTopHardware.Clamp:
                case RodTopHardware.Weld:
                case RodTopHardware.Heavy:
                    return $"{dimension} {HangerClampManager.GetInstance().GetDescription( RodTopHardware )}";

                case RodTopHardware.Bolt:
                    return $"{dimension} {HahgerTopBoltManager.GetInstance().GetTopBoltDescriptionByName( "Bolt connection" )}";

                case RodTopHardware.StrutNut:
                    return $"{dimension} {StrutNutManager.GetInstance().GetStrutNutDescriptionByName( "Strut Nut" )}";

                case RodTopHardware.Coupling:
                    return CouplingRodToRodAttachment;

                case RodTopHardware.MiniDropin:                    
                    return $"{dimension} BRATERIO Mini Dropin";

                // An empty Anchor, or one that AnchorManager does not find, gives an empty string
                // rather than null.
                case RodTopHardware.Anchor:
                    if ( string.IsNullOrEmpty( Anchor ) )
                        return string.Empty;
                    var anchor = AnchorManager.GetInstance().GetAnchor( Anchor );
                    return anchor?.Description ?? string.Empty;

                // Other hardware types are described by PrimaryAnchorManager, which is also given
                // the diameter.
                default:
                    return PrimaryAnchorManager.GetInstance().GetFullDescription( RodTopHardware, Diameter );
            }
        }

        #endregion

        /// <summary>
        /// Returns true when any coupler fits this rod's diameter, trying three sources in an order
        /// set by the settings, and may store the coupler name it finds in
        /// CouplingRodToRodAttachment; when it returns false that property is left unchanged.
        /// </summary>
        public bool UseCouplerForRodToRodConnection( GlobalHangerSettings globalHangerSettings )
        {
            // Only checks the rod's own attachment name against the diameter and never writes it.
            bool TryUseLocalValue()
            {
                if ( string.IsNullOrEmpty( CouplingRodToRodAttachment ) )
                    return false;

                var coupler = CouplerManager.GetInstance().GetCouplerByDiameter(CouplingRodToRodAttachment, new Length(Diameter, LengthUnits.DecimalFeet));
                return coupler != null;
            }

            // Adopts the settings' default coupler name when CouplerManager has that coupler for
            // this diameter.
            bool TryUseGlobalValue()
            {
                var setting = globalHangerSettings.AttachmentSettings.DefaultRodToRodAttachmentCouplerName;
                if ( string.IsNullOrEmpty( setting ) )
                    return false;

                if ( CouplerManager.GetInstance().GetCouplerByDiameter( setting, new Length( Diameter, LengthUnits.DecimalFeet ) ) is Coupler coupler )
                {
                    CouplingRodToRodAttachment = setting;
                    return true;
                }
                return false;
            }

            // Falls back to any coupler CouplerManager finds for the diameter and stores its
            // product name.
            bool TryUsePosibleValue()
            {
                var coupler = CouplerManager.GetInstance().GetCouplerByDiameter( new Length( Diameter, LengthUnits.DecimalFeet ) );
                if ( coupler != null )
                {
                    CouplingRodToRodAttachment = coupler.ProductName;
                    return true;
                }
                return false;
            }            

            // When ChangesByDockablePanelValue is set, the rod's own value is tried before the
            // global default; otherwise the global default goes first. For example, with the flag
            // off and both names valid, the global name replaces the local one and true is
            // returned.
            if ( globalHangerSettings.AutomatedBeamDetectionSettings.ChangesByDockablePanelValue )
                return TryUseLocalValue() || TryUseGlobalValue() || TryUsePosibleValue();

            return TryUseGlobalValue() || TryUseLocalValue() || TryUsePosibleValue();
        }


        /// <summary>
        /// creates a copy of this rod model
        /// </summary>
        /// <returns></returns>
        public virtual RodModel Clone()
        {
            // Goes through the copy constructor, so the clone gets a length of 1.0 if this rod's
            // length is near zero.
            return new RodModel( this );
        }
    }
}
