/*
 * Holds one row of automatic spooling rules as properties: a checked flag, diameter and length
 * ranges, direction and elevation change limits, a weight limit, and how flanges, valves, olets
 * and equipment are treated. Each property reads and writes its value through the IViewModel
 * base's Get and SetNotify, keyed by the property's own name, so the class has no backing fields
 * of its own. AutoSpoolSettingSet keeps a collection of these rows and serializes them with its
 * set-wide options.
 */
using BradeLia.ViewModels;

namespace ObroLix.Spools
{
    internal class AutoSpoolSetting : IViewModel
    {
        #region Public properties
        public bool IsChecked { get { return Get<bool>(nameof(IsChecked)); } set { SetNotify(value); } }
        public bool BreakAtFlanges { get { return Get<bool>(nameof(BreakAtFlanges)); } set { SetNotify(value); } }
        public bool IncludeValves { get { return Get<bool>(nameof(IncludeValves)); } set { SetNotify(value); } }
        public double LengthAfterChangeMax { get { return Get<double>(nameof(LengthAfterChangeMax)); } set { SetNotify(value); } }
        public double MinDiameter { get { return Get<double>(nameof(MinDiameter)); } set { SetNotify(value); } }
        public double MinSpoolLength { get { return Get<double>(nameof(MinSpoolLength)); } set { SetNotify(value); } }
        public int MaxChangesInDirection { get { return Get<int>(nameof(MaxChangesInDirection)); } set { SetNotify(value); } }
        public double MaxChangeInElevation { get { return Get<double>(nameof(MaxChangeInElevation)); } set { SetNotify(value); } }
        public double MaxDiameter { get { return Get<double>(nameof(MaxDiameter)); } set { SetNotify(value); } }
        public double MaxSpoolLength { get { return Get<double>(nameof(MaxSpoolLength)); } set { SetNotify(value); } }
        /// <summary>
        /// Prefix and SpoolEquipment are the only properties the constructor does not assign, so
        /// they start with whatever the base Get returns for a name that was never set.
        /// </summary>
        public string Prefix { get { return Get<string>(nameof(Prefix)); } set { SetNotify(value); } }
        public bool OnlyElbowChangeInDirection { get { return Get<bool>(nameof(OnlyElbowChangeInDirection)); } set { SetNotify(value); } }
        public bool SingleEltSpoolsFitAcc { get { return Get<bool>(nameof(SingleEltSpoolsFitAcc)); } set { SetNotify(value); } }
        public bool SpoolEquipment { get { return Get<bool>(nameof(SpoolEquipment)); } set { SetNotify(value); } }
        public string SystemName { get { return Get<string>(nameof(SystemName)); } set { SetNotify(value); } }
        public bool TakeOLets { get { return Get<bool>(nameof(TakeOLets)); } set { SetNotify(value); } }
        public double WeightMax { get { return Get<double>(nameof(WeightMax)); } set { SetNotify(value); } }
        #endregion

        /// <summary>
        /// Defaults go through the property setters, so each one passes through SetNotify like any
        /// later edit. A spool may span 0 to 20 in length and 0 to 1 in diameter, with at most 2
        /// direction changes and 2.5 allowed after a change. Weight and elevation limits are 0,
        /// SystemName is empty, flange breaks, olets and elbow-only direction changes are on, and
        /// valves are off.
        /// </summary>
        public AutoSpoolSetting()
        {
            IsChecked = true;
            BreakAtFlanges = true;
            IncludeValves = false;
            SystemName = "";
            MinSpoolLength = 0;
            MaxSpoolLength = 20;
            WeightMax = 0;
            MaxChangesInDirection = 2;
            LengthAfterChangeMax = 2.5;
            MinDiameter = 0;
            MaxDiameter = 1;
            MaxChangeInElevation = 0;
            TakeOLets = true;
            OnlyElbowChangeInDirection = true;
            SingleEltSpoolsFitAcc = false;
        }
    }
}
