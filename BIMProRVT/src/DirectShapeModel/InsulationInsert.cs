/*
 * Describes an insulation insert type together with the MEP size range it applies to, and tests
 * whether a given size falls in that range.
 */
using DirectShapeControl.Model.Enums;
using BradeLia.Maths.Units;
using BradeLia.Maths;

namespace DirectShapeModel
{
    public class InsulationInsert
    {
        #region Public Properties

        public Length MinSize { get; set; }

        public Length MaxSize { get; set; }

        public InsulationInsertsTypes Type { get; set; }

        #endregion

        #region Private Fields

        private const double InsulationEqualityTolerance = 0.0001;

        #endregion

        #region Constructors

        public InsulationInsert() { }

        public InsulationInsert(Length min, Length max, InsulationInsertsTypes type)
        {
            MinSize = min;
            MaxSize = max;
            Type = type;
        }

        public InsulationInsert(double min, double max, InsulationInsertsTypes type)
        {
            MinSize = new Length(min, LengthUnits.FractionalFootInches);
            MaxSize = new Length(max, LengthUnits.FractionalFootInches);
            Type = type;
        }

        /// <summary>
        /// The copy calls Clone on each bound and keeps a null bound null.
        /// </summary>
        public InsulationInsert(InsulationInsert model)
        {
            MinSize = model.MinSize?.Clone();
            MaxSize = model.MaxSize?.Clone();
            Type = model.Type;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Without a valid MaxSize, only a size equal to MinSize matches. Otherwise both bounds are
        /// exclusive: with 1 to 2, a size of 1.5 matches but 1 and 2 do not.
        /// </summary>
        public bool WithinRange(Length mepSize)
        {
            if(MaxSize == null || !MaxSize.IsValid)
            {
                return mepSize == MinSize;
            }
            return MaxSize > mepSize && MinSize < mepSize;
        }

        /// <summary>
        /// This overload also treats a MaxSize value of 0 as missing, and then matches MinSize
        /// within 0.0001 instead of exactly.
        /// </summary>
        public bool WithinRange(double mepSize)
        {
            if (MaxSize == null || !MaxSize.IsValid || MaxSize.Value == 0)
            {
                return ScalarMath.IsAlmostEqualTo(mepSize, MinSize.Value, InsulationEqualityTolerance);
            }
            return MaxSize.Value > mepSize && MinSize.Value < mepSize;
        }


        public InsulationInsert Clone()
        {
            return new InsulationInsert(this);
        }

        #endregion
    }
}
