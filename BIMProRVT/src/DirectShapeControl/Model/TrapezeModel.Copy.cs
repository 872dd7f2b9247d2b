namespace DirectShapeControl.Model
{
    public partial class TrapezeModel
    {
        /// <summary>
        /// Copies every setting of the given tier. The channel size, combine and split infos are
        /// cloned, so the copy shares no mutable part with the original; the MEP ids are shared.
        /// </summary>
        public TrapezeModel(TrapezeModel trapezeModel)
        {
            Type = trapezeModel.Type;
            Offset = trapezeModel.Offset;
            TopElevation = trapezeModel.TopElevation;
            BotElevation = trapezeModel.BotElevation;
            LeftOffset = trapezeModel.LeftOffset;
            RightOffset = trapezeModel.RightOffset;
            TrapezeWidth = trapezeModel.TrapezeWidth;
            TierName = trapezeModel.TierName;
            MepIds = trapezeModel.MepIds;
            TierSize = trapezeModel.TierSize?.Clone();
            RodCover = trapezeModel.RodCover;
            RodStart = trapezeModel.RodStart;
            IsInverted = trapezeModel.IsInverted;
            HangerWasher = trapezeModel.HangerWasher;
            HangerNut = trapezeModel.HangerNut;
            TierCombineInfo = trapezeModel.TierCombineInfo?.Clone();
            TierSplitInfo = trapezeModel.TierSplitInfo?.Clone();
        }
    }
}
