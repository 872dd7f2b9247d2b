/*
 * Builds a text summary of clamps with one line per distinct (ClampType, TypeSize) pair, in
 * first-seen order. For example, three clamps of one size and type give "(3) size type". An empty
 * sequence gives an empty string.
 */
using System.Linq;
using System.Text;
using DirectShapeControl.Model.Enums;
using DirectShapeModel.Clamps;

namespace DirectShapeControl.DirectShapeUtils
{
    public static class ClampUtils
    {
        public static string GetClampsDescription(this System.Collections.Generic.IEnumerable<ClampModel> clamps)
        {
            var text = new StringBuilder();
            var format = "({0}) {1} {2}";

            var descriptions = clamps
                .GroupBy(x => (x.ClampType, x.TypeSize))
                .Select(x => string.Format(format, x.Count(), x.Key.TypeSize, x.Key.ClampType));

            foreach (var description in descriptions)
            {
                text.AppendLine(description);
            }

            return text.ToString();
        }
    }
}
