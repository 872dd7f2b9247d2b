/*
 * Builds a multi-line text summary of clamps, with one line for each distinct pair of clamp type
 * and type size.
 */
using DirectShapeModel.Clamps;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DirectShapeControl.DirectShapeUtils
{
    public static class ClampUtils
    {
        public static string GetClampsDescription(this IEnumerable<ClampModel> clamps)
        {
            var format = "({0}) {1} {2}";
            var builder = new StringBuilder();
            // Each group becomes "(count) size type", so three clamps sharing one type and size
            // give one line starting "(3)". Every line, the last included, ends with a newline,
            // and an empty input yields an empty string.
            var data = clamps
                .GroupBy(x => (x.ClampType, x.TypeSize))
                .Select(x => string.Format(format, x.Count(), x.Key.TypeSize, x.Key.ClampType));

            foreach (var line in data)
            {
                builder.AppendLine(line);
            }

            return builder.ToString();
        }
    }
}
