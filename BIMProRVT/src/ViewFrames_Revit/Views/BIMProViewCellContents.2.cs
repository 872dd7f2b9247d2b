/*
 * Keeps a per-cell collection of view annotations and elements, grouped by a category worked out
 * from each object's runtime type. AddContents classifies each object with getContentsType and
 * files it under that category, ignoring unknown types and duplicates. Strings and
 * TagAvoidOverlapsPlacement values are stored as themselves, while Revit elements are stored only
 * by their ElementId. Contains and RemoveContents use the same classification, so they must match
 * on that stored form.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using ObroLix.HELPERS.Annotations;

namespace ViewFrames_Revit.Views
{
    internal class BIMProViewCellContents
    {
        /// <summary>
        /// One list per category; AddContents never creates an empty list, and RemoveContents drops
        /// the tag-head key once its list empties.
        /// </summary>
        private Dictionary<ViewCellContentsType, List<Object>> _contents;

        public int Count
        {
            get
            {
                // Sums the entries across all categories, e.g. two Ids under Geometry plus one
                // string under Text gives 3.
                if (_contents == null || _contents.Count == 0)
                    return 0;
                else
                    return _contents.SelectMany( p => p.Value ) .Count();
            }
        }

        public BIMProViewCellContents()
        {
            _contents = new Dictionary<ViewCellContentsType, List<Object>>();
        }

        public void AddContents(Object contents)
        {
            // Classification comes first so that unrecognised objects are dropped before any list
            // is touched.
            var contentsType = getContentsType(contents);
            var contentsId = ElementId.InvalidElementId;
            if (contents is Element element)
            {
                contentsId = element.Id;
            }

         
            if (contentsType == ViewCellContentsType.None) 
                return;
           
            if (_contents.ContainsKey(contentsType) == true)  
            {
               // Text and tag-head entries have no ElementId, so the object itself is the stored
               // and compared value.
               if(contentsType == ViewCellContentsType.TagHeadLocation || contentsType == ViewCellContentsType.Text)
                {
                    if (_contents[contentsType].Contains(contents) == true)
                        return;
                    _contents[contentsType].Add(contents);
                    return;
                }

                // Elements are compared by Id, so two Element instances for the same element count
                // as one entry.
                if( _contents[contentsType].Contains(contentsId) == true)
                    return;

                _contents[contentsType].Add(contentsId);
                return;
            } 

                // First entry of a category creates its list, keeping the same object-versus-Id
                // rule as above.
                if(contentsType == ViewCellContentsType.TagHeadLocation || contentsType == ViewCellContentsType.Text)
                {
                    _contents.Add(contentsType, new List<Object>() { contents });
                    return;
                }
                
                _contents.Add(contentsType, new List<Object>() { contentsId });       
        }
        
        public bool ContainsContentsOfType(ViewCellContentsType contentsType)
        {
            return _contents.ContainsKey(contentsType);
        }

        public bool Contains(Object contents)
        {
            var contentsType = getContentsType(contents);
            if (contentsType == ViewCellContentsType.None)
                return false;

            // Reuses the stored list, so an element is found by its Id rather than by instance.
            var contentsList = GetContentsOfType(contentsType);
            if (contentsList == null)
                return false;

            var contentsValue = false;
            if(contentsType == ViewCellContentsType.TagHeadLocation || contentsType == ViewCellContentsType.Text)
                contentsValue = contentsList.Contains(contents);
            else
            {
                if (!(contents is Element content)) 
                    return false;
                contentsValue = contentsList.Contains(content.Id);
            }
                

            return contentsValue;
        }

        /// <summary>
        /// Returns the live internal list, not a copy, so changes a caller makes to it change this
        /// cell's contents; null means no entries of that type.
        /// </summary>
        public List<Object> GetContentsOfType(ViewCellContentsType contentsType)
        {
            if(ContainsContentsOfType(contentsType))
                return _contents[contentsType];
            return null;
        }

        private ViewCellContentsType getContentsType(Object contents)
        {
            // Checks run in order and the first match wins; any Element type not listed here, such
            // as other annotations, stays None and is never stored.
            var type = ViewCellContentsType.None;
            if (contents is TagAvoidOverlapsPlacement)
            {
                type = ViewCellContentsType.TagHeadLocation;
            }
            else if (contents.GetType() == typeof(String))
            {
                type = ViewCellContentsType.Text;
            }
            else if (contents is IndependentTag)
            {
                type = ViewCellContentsType.IndependentTag;
            }
            else if (contents is Dimension)
            {
                type = ViewCellContentsType.Dimension;
            }
            else if (contents is TextNote)
            {
                type = ViewCellContentsType.TextNote;
            }
            else if (contents is FabricationPart || contents is MEPCurve || contents is FamilyInstance)
            {
                type = ViewCellContentsType.Geometry;
            }

            return type;

        }

        public void RemoveContents(TagAvoidOverlapsPlacement tagHeadLocation)
        {
           var list = GetContentsOfType(ViewCellContentsType.TagHeadLocation);
            if(list !=null && list.Contains(tagHeadLocation))
            {
                list.Remove(tagHeadLocation);
                // Removing the emptied key keeps ContainsContentsOfType reporting tag head
                // locations only while some remain.
                if (list.Count == 0)
                    _contents.Remove(ViewCellContentsType.TagHeadLocation);
            }

        }
    }
}
