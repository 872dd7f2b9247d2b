/*
 * Groups the items of one view cell by category. Tag head placements and strings are stored as the
 * objects themselves, while the recognized Revit element types are stored only by their ElementId.
 * AddContents sorts each object through getContentsType and skips unrecognized objects and
 * repeats. Contains, GetContentsOfType and RemoveContents use the same sorting and the same stored
 * forms.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ViewFrames_Revit.Views
{
    internal class BIMProViewCellContents
    {
        #region Private properties
        /// <summary>
        /// Maps each category to its items. A key is created together with its first item, so a
        /// present key means at least one item unless a caller empties a list returned by
        /// GetContentsOfType.
        /// </summary>
        private Dictionary<ViewCellContentsType, List<Object>> _contents;
        #endregion

        #region Public properties
		/// <summary>
		/// The amount of contents in this cell
		/// </summary>
        public int Count
		{
			get
			{
				if (_contents == null || _contents.Count == 0)
				{
					return 0;
				}
				
				// Flattens all category lists, so two Dimensions plus one string give a count of
				// 3.
				return _contents.SelectMany(p => p.Value).Count();
			}
		}
		#endregion

		#region Constructors
		public BIMProViewCellContents()
		{
			_contents = new Dictionary<ViewCellContentsType, List<object>>(); 
		}
        #endregion

        #region Public methods
        public void AddContents(Object contents)
        {
			// determine if the contents object is one of the recognized viewCellContentsTypes
			ViewCellContentsType contentsType = getContentsType(contents);
			ElementId elementId = ElementId.InvalidElementId;

			// Element objects are stored by their Id to check against possible duplicates
			if (contents is Element elem)
			{
				elementId = elem.Id;
			}

			// if the viewCellContentsType is known
			if (contentsType != ViewCellContentsType.None)
			{
				// if the type already exists, just add the contents
				if (_contents.ContainsKey(contentsType))
				{
					// Placements and strings have no ElementId, so the object itself is stored and
					// compared. Adding the same Dimension twice stores its ElementId only once.
					if (contentsType == ViewCellContentsType.TagHeadLocation || contentsType == ViewCellContentsType.Text)
					{
						if (!_contents[contentsType].Contains(contents))
						{
							_contents[contentsType].Add(contents);
						}
					}
					else
					{
						if (!_contents[contentsType].Contains(elementId))
						{
							_contents[contentsType].Add(elementId);
						}
					}
				}
				else
				{
					// if the type doesn't exist create a new entry in the dictionary
					if (contentsType == ViewCellContentsType.TagHeadLocation || contentsType == ViewCellContentsType.Text)
					{
						_contents.Add(contentsType, new List<object>() { contents });
					}
					else
					{
						_contents.Add(contentsType, new List<object>() { elementId });
					}
				}
			}
		}

        public bool ContainsContentsOfType(ViewCellContentsType contentsType)
        {
            return _contents.ContainsKey(contentsType);
        }

        public bool Contains(object contents)
		{
			ViewCellContentsType contentsType = getContentsType(contents);
			if (contentsType == ViewCellContentsType.None)
			{
				return false;
			}

			List<object> typeContents = GetContentsOfType(contentsType);
			if (typeContents == null)
			{
				return false;
			}
			
			bool contains = false;
			if (contentsType == ViewCellContentsType.TagHeadLocation || 
				contentsType == ViewCellContentsType.Text)
			{
				contains = typeContents.Contains(contents);
			}
			else
			{
				// Element categories store ids, so the lookup compares the element's Id rather
				// than the object.
				if (!(contents is Element elem))
                {
					return false;
                }

				contains = typeContents.Contains(elem.Id);
			}

			return contains;
		}
		
		public List<Object> GetContentsOfType(ViewCellContentsType contentsType)
		{
			if (ContainsContentsOfType(contentsType))
			{
				// Returns the stored list itself, not a copy, so a caller's changes alter this
				// cell; RemoveContents relies on this.
				return _contents[contentsType];
			}

			return null;
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Helper function, validates the type of some content object
		/// </summary>
		/// <param name="contents"></param>
		/// <returns></returns>
		private ViewCellContentsType getContentsType(Object contents)
		{
			ViewCellContentsType type = ViewCellContentsType.None;

			// Checks run in order and the first match wins. An object matching none of them gives
			// None, which AddContents ignores.
			if (contents is TagAvoidOverlapsPlacement)
			{
				type = ViewCellContentsType.TagHeadLocation;
			}
			else if (contents.GetType() == typeof(string))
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
			else if (contents is FabricationPart ||
				contents is MEPCurve ||
				contents is FamilyInstance)
			{
				type = ViewCellContentsType.Geometry;
			}

			return type;
		}
		
		public void RemoveContents(TagAvoidOverlapsPlacement tagHeadLocation)
		{
			List<object> tagPlacements = GetContentsOfType(ViewCellContentsType.TagHeadLocation);
			if (tagPlacements != null && tagPlacements.Contains(tagHeadLocation))
			{
				tagPlacements.Remove(tagHeadLocation);
				if (tagPlacements.Count == 0)
				{
					// Dropping the empty key makes ContainsContentsOfType return false again for
					// placements.
					_contents.Remove(ViewCellContentsType.TagHeadLocation);
				}
			}
		}
		#endregion
	}
}
