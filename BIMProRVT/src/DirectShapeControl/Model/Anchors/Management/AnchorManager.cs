/*
 * Acts as the single lookup point for anchors. The first GetInstance call pulls every exported
 * Anchor from the composition container, sorts them by Number and keeps the list in a static field
 * for later calls. Instance methods filter that list by diameter, number or description, and the
 * static helpers turn matches into descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model.Composition;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Anchors.Management
{
    public class AnchorManager
    {
        private static AnchorManager _instance;

        public IEnumerable<Anchor> Anchors { get; }

        public IEnumerable<Anchor> GetAnchorsByDiameter(Length diameter)
        {
            var retAnchors = new List<Anchor>();
            // The outer loop keeps Number order. The break stops after the first matching
            // diameter, so an anchor with repeated entries is added only once.
            foreach (Anchor anchor in Anchors)
            {
                foreach (Length anchorDiameter in anchor.Diameters)
                {
                    if (anchorDiameter == diameter)
                    {
                        retAnchors.Add(anchor);
                        break;
                    }
                }

            }


            return retAnchors;
        }

        public static IEnumerable<string> GetAnchorDescriptions()
        {
            return GetInstance().Anchors.Select(anchor => anchor.Description);
        }

        public static IEnumerable<string> GetAnchorDescriptionsByDiameter(Length diameter)
        {
            return GetInstance().GetAnchorsByDiameter(diameter).Select(anchor => anchor.Description);
        }

        public IEnumerable<Length> GetDiameters()
        {
            var lengths = new List<Length>();
            // Keeps the first occurrence of each diameter in anchor order; Contains uses Length
            // equality to skip repeats.
            foreach (Length length in Anchors.SelectMany(a => a.Diameters))
            {
                if (!lengths.Contains(length))
                    lengths.Add(length);
            }

            return lengths;
        }

        public Anchor GetAnchorByName(string name)
        {
            return Anchors.FirstOrDefault(a => a.Number.Equals(name));
        }

        public Anchor GetAnchorByDescription(string description)
        {
            return Anchors.FirstOrDefault(a => a.Description.Equals(description));
        }

        public bool AnchorExists(string description)
        {
            return Anchors.Any(a => a.Description.Equals(description));
        }

        public Anchor GetAnchor(string anchorProperty)
        {
            // Tries the description first, then the number, so one text value can hold either.
            // Returns null when neither matches.
            return GetAnchorByDescription(anchorProperty) ?? GetAnchorByName(anchorProperty);
        }

        public string GetAnchorDescriptionByName(string name)
        {
            // Assumes name matches an existing Number; an unknown name gives null before
            // Description is read.
            return GetAnchorByName(name).Description;
        }

        public static AnchorManager GetInstance()
        {
            return _instance ?? (_instance = new AnchorManager(Composition.Composition.CompositionContainer.GetExportedValues<Anchor>().OrderBy(a => a.Number).ToList()));
        }

        protected AnchorManager(IEnumerable<Anchor> anchors)
        {
            Anchors = anchors;
        }
    }
}
