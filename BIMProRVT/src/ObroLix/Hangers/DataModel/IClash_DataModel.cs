using System.Collections.Generic;

namespace ObroLix.Hangers.DataModel
{
    /// <summary>
    /// What the hanger clash dialog asks of its model: the clashes, and colouring, section-boxing
    /// and resetting the view around the selected hangers (ids are element id values).
    /// </summary>
    public interface IClash_DataModel
    {
        List<HangerClash> GetHangerClashes();

        void Color(List<int> _previousSelectedIds, List<int> _selectedHangerIds, List<int> _selectedClashingIds);

        void SetSectionBox(List<int> _selectedHangerIds);

        void ResetCameraView();

        void ResetSectionBox();
    }
}
