/*
 * Counts of hangers updated, created and removed by one run update.
 */
namespace DirectShapeControl.Utils.HangerRunUpdate
{
    class HangerUpdateResult
    {
        public int Updated { get; set; }
        public int Created { get; set; }
        public int Removed { get; set; }
    }
}
