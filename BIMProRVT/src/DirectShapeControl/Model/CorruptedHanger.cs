/*
 * Describes one hanger found with problems: its name, element id, type and issues, where Status
 * and Issue join each issue's GetStatus or GetDescription text with ", " on every read.
 */
using DirectShapeControl.Model.Enums;
using System.Linq;
using BradeLia.Net.Extensions.Primitives;
using System.Collections.Generic;

namespace DirectShapeControl.Model
{
    public class CorruptedHanger
    {
        /// <summary>
        /// Holds the caller's list itself, not a copy, so later changes to that list show up in
        /// Status, Issue and Issues.
        /// </summary>
        private List<HangerIssue> _issues;
        public string Status => string.Join( ", ", _issues.Select( issue => issue.GetStatus() ) );
        
        public string Issue => string.Join( ", ", _issues.Select( issue => issue.GetDescription() ) );

        public string Name { get; private set; }

        public int ElementId { get; private set; }

        public string Type { get; private set; }

        public IEnumerable<HangerIssue> Issues => _issues;


        public CorruptedHanger( string name, int elementId, string type, List<HangerIssue> issues )
        {
            Name = name;
            ElementId = elementId;
            Type = type;
            _issues = issues;
        }
    }
}
