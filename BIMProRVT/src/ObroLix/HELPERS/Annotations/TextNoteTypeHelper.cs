/*
 * Finds or makes a text note type with the given name. The type at currentTextNoteTypeId is
 * returned at once if its name already matches. Otherwise every TextNoteType in the document is
 * searched by name. If none matches, the type at the given id is duplicated under that name, or
 * the first type found is, and the copy gets its Text Size and Bold parameters set. Only a newly
 * made copy has these parameters changed.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Annotations
{
	class TextNoteTypeHelper
	{
        public static TextNoteType GetTextNoteType(Document currentDocument, string name, ElementId currentTextNoteTypeId)
		{
			TextNoteType currentTextNoteType = null;

			// The "as" cast yields null when the id resolves to no element or to an element that
			// is not a TextNoteType, which sends the code to the document-wide search.
			TextNoteType tmpTextType = currentDocument.GetElement(currentTextNoteTypeId) as TextNoteType;
			if (tmpTextType != null && tmpTextType.Name == name)
			{
				return tmpTextType;
			}

			List<TextNoteType> lExistingLabelTypes = new FilteredElementCollector(currentDocument)
					   .OfClass(typeof(TextNoteType)).Cast<TextNoteType>().ToList();

			currentTextNoteType = lExistingLabelTypes.Find(c => c.Name == name);

            if(currentTextNoteType == null)
			{
				if(tmpTextType != null)
				{
					// Duplicate changes the document, so this branch needs an open transaction.
					currentTextNoteType = tmpTextType.Duplicate(name) as TextNoteType;
				}
				else if(lExistingLabelTypes.Count > 0)
				{
					currentTextNoteType = lExistingLabelTypes[0].Duplicate(name) as TextNoteType;
				}

				// Stays null when the document has no text note types and the given id did not
				// resolve, so callers can get null back.
				if (currentTextNoteType != null)
				{
                    var textSize = currentTextNoteType.LookupParameter("Text Size").AsDouble();

                    currentTextNoteType.LookupParameter("Text Size").Set(.032);
                    currentTextNoteType.LookupParameter("Bold").Set(1);
                }
			}

			return currentTextNoteType;
		}
	}
}
