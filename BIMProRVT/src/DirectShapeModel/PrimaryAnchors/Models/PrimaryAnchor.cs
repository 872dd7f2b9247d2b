/*
 * Gives every rod-top anchor a non-generic base, which the manager and MEF handle, and a generic
 * layer that loads a typed catalog of dimension rows. The generic layer tracks the selected row
 * through the _description text. Lookups such as HasNumberCatalog, SetCorrectDimension and
 * TryGetRodTopHardware both answer and change that selection, so later reads of Dimension,
 * NameCatalog and GetConnectionSizes reflect whichever lookup ran last.
 */
using DirectShapeControl.DirectShapeUtils;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DirectShapeModel.PrimaryAnchors.Models
{
    public abstract class PrimaryAnchor : IPrimaryAnchor
    {
        /// <summary>
        /// Key of the selected row. When it is null or empty, the Description getter falls back to
        /// the enum's description text.
        /// </summary>
        protected string _description;
        /// <summary>
        /// Set by the manager when an anchor is fetched by description. The pin-clip anchors
        /// compare drop lengths against it.
        /// </summary>
        public double WireLength { get; set; }
        public virtual PrimaryAnchorDimensionsBase DimensionBase { get; }
        public virtual string NameCatalog => DimensionBase.Name;
        public abstract RodTopHardware RodTopHardware { get; }
        /// <summary>
        /// The setter never stores empty text. Setting "" stores the enum description instead, and
        /// that then becomes the key the row filter matches.
        /// </summary>
        public virtual string Description
        {
            get
            {
                if (!String.IsNullOrEmpty(_description)) return _description;
                return RodTopHardware.GetDescription();
            }
            set
            {
                _description = String.IsNullOrEmpty(value) ? RodTopHardware.GetDescription() : value;
            }
        }

        public abstract bool HasNumberCatalog(string number);
        /// <summary>
        /// Joins the diameter, formatted as a fractional foot-inch length with RemoveZeroes
        /// applied, to the enum description with one space between them. The selected row plays no
        /// part.
        /// </summary>
        public virtual string GetFullDescription(double diameter)
        {
            return new Length(diameter, LengthUnits.FractionalFootInches).DisplayValue.RemoveZeroes() + " " + RodTopHardware.GetDescription();
        }
        public abstract string GetFullName();

        public abstract bool TryGetRodTopHardware(string description, out RodTopHardware? rodTopHardware);
        public abstract void SetCorrectDimension(double diameter);

        /// <summary>
        /// Returns an empty sequence when no row is selected or the row has no sizes. Otherwise it
        /// maps each size lazily through ParameterUtils.GetLength.
        /// </summary>
        public IEnumerable<string> GetConnectionSizes()
        {
            if (DimensionBase?.ConnectionSizes?.IsNullOrEmpty() ?? true)
                return Enumerable.Empty<string>();

            return DimensionBase.ConnectionSizes.Select((double size) => ParameterUtils.GetLength(size));
        }
    }

    public abstract class PrimaryAnchor<T> : PrimaryAnchor where T : PrimaryAnchorDimensionsBase
    {
        /// <summary>
        /// Read once per instance at construction. It is null when the register has no catalog for
        /// T, and then Dimension returns null.
        /// </summary>
        protected ReadOnlyCollection<T> _dimensions = CatalogRegister.Instance.GetCatalog<T>()?.TypeSizes;
        public override PrimaryAnchorDimensionsBase DimensionBase => Dimension;

        protected virtual Func<T, bool> DimensionFilter => (d) => d.Description.Equals(_description);

        /// <summary>
        /// Re-evaluated on every read, so it follows changes to _description. The first matching
        /// row wins, and the result is null when none matches.
        /// </summary>
        protected virtual T Dimension => _dimensions?.FirstOrDefault(DimensionFilter);

        /// <summary>
        /// Picks the first row whose connection sizes contain this exact double. For example, rows
        /// {0.375} and {0.375, 0.5} with diameter 0.5 select the second. If no row matches, the
        /// previous selection stays.
        /// </summary>
        public override void SetCorrectDimension(double diameter)
        {
            T dimension = _dimensions.FirstOrDefault((T d) => d.ConnectionSizes.Contains(diameter));

            if (dimension != null) _description = dimension.Description;
        }

        /// <summary>
        /// Compares Name with ordinal, case-sensitive equality. On a hit it also selects that row,
        /// so a simple check changes what Dimension returns.
        /// </summary>
        public override bool HasNumberCatalog(string number)
        {
            T dimension = _dimensions.FirstOrDefault((T d) => string.Equals(d.Name, number));

            if (dimension != null)
            {
                _description = dimension.Description;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Succeeds when some row's VisualName equals the text. The text then goes through the
        /// Description setter, so Dimension next looks for a row whose Description equals it. On
        /// failure the selection is unchanged.
        /// </summary>
        public override bool TryGetRodTopHardware(string description, out RodTopHardware? rodTopHardware)
        {
            if (ContainsDimension(description))
            {
                Description = description;
                rodTopHardware = RodTopHardware;
                return true;
            }

            rodTopHardware = null;
            return false;
        }

        private bool ContainsDimension(string description)
        {
            return _dimensions.Any((T d) => d.VisualName.Equals(description));
        }
    }
}
