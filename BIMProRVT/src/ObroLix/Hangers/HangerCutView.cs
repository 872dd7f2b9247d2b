/*
 * Wraps a HangerCut for display in report rows, turning blank text into the placeholder "No Data".
 * Every property reads the wrapped object on each access, so later changes to the HangerCut show
 * at once. The setters on Size, Length and BottomOfPipeElevation write straight back into it.
 * Length is the one field parsed into a unit-aware value, and SpoolName is the one passed through
 * with no placeholder.
 */
using BradeLia.Data;
using BradeLia.Maths.Units;
using System;
using System.ComponentModel;

namespace ObroLix.Hangers
{
    internal class HangerCutView
    {
        /// <summary>
        /// Whitespace-only text counts as blank, so a stored "  " reads back as "No Data"; the
        /// setter stores the value as given.
        /// </summary>
        public string Size
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_hangerCut.Size))
                {
                    return _noData;
                }
                else
                {
                    return _hangerCut.Size;
                }
            }
            set
            {
                _hangerCut.Size = value;
            }
        }
        public Length Length
        {
            get
            {
                // Blank text gives null rather than a placeholder Length, so callers must handle
                // null here.
                if (string.IsNullOrWhiteSpace(_hangerCut.Length))
                {
                    return null;
                }
                else
                {
                    // Non-blank text is parsed as fractional feet and inches; DefaultDisplayValue
                    // gives the Length the same placeholder the text properties use.
                    return new Length(_hangerCut.Length, LengthUnits.FractionalFootInches)
                    {
                        DefaultDisplayValue = _noData
                    };
                }
            }
            set
            {
                _hangerCut.Length = value[LengthUnits.DecimalFeet].ToString();
            }
        }
        /// <summary>
        /// HangerRod and HangerStrap override Type with fixed text, so those cuts never show the
        /// placeholder here.
        /// </summary>
        public string Type
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_hangerCut.Type))
                {
                    return _noData;
                }
                else
                {
                    return _hangerCut.Type;
                }
            }
        }
        public string Description
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_hangerCut.Description))
                {
                    return _noData;
                }
                else
                {
                    return _hangerCut.Description;
                }
            }
        }
        public string HangerName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_hangerCut.HangerName))
                {
                    return _noData;
                }
                else
                {
                    return _hangerCut.HangerName;
                }
            }
        }
        public string MaterialName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_hangerCut.MaterialName))
                {
                    return _noData;
                }
                else
                {
                    return _hangerCut.MaterialName;
                }
            }
        }
        public string GroupName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_hangerCut.GroupName))
                {
                    return _noData;
                }
                else
                {
                    return _hangerCut.GroupName;
                }
            }
        }
        public string Mark
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_hangerCut.Mark))
                {
                    return _noData;
                }
                else
                {
                    return _hangerCut.Mark;
                }
            }
        }
        /// <summary>
        /// Kept as plain text, unlike Length, so no unit parsing takes place in either direction.
        /// </summary>
        public string BottomOfPipeElevation
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_hangerCut.BottomOfPipeElevation))
                {
                    return _noData;
                }
                else
                {
                    return _hangerCut.BottomOfPipeElevation;
                }
            }
            set
            {
                _hangerCut.BottomOfPipeElevation = value;
            }
        }
        public string ServiceColor
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_hangerCut.ServiceColor))
                {
                    return _noData;
                }
                else
                {
                    return _hangerCut.ServiceColor;
                }
            }
        }
        public string ServiceName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_hangerCut.ServiceName))
                {
                    return _noData;
                }
                else
                {
                    return _hangerCut.ServiceName;
                }
            }
        }
        public string FabricationNotes
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_hangerCut.FabricationNotes))
                {
                    return _noData;
                }
                else
                {
                    return _hangerCut.FabricationNotes;
                }
            }
        }
        public string FabricationComments
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_hangerCut.FabricationComments))
                {
                    return _noData;
                }
                else
                {
                    return _hangerCut.FabricationComments;
                }
            }
        }
        /// <summary>
        /// The only source of every value. The view holds no copies, so edits through its setters
        /// land on the HangerCut passed in and are seen by anything else sharing it.
        /// </summary>
        private HangerCut _hangerCut { get; set; }
        /// <summary>
        /// Unlike the other text properties this has no placeholder, so it returns null or blank
        /// text as stored.
        /// </summary>
        public string SpoolName => _hangerCut.SpoolName;

        /// <summary>
        /// Shared by every blank text field and by Length's DefaultDisplayValue.
        /// </summary>
        private string _noData = "No Data";
        /// <summary>
        /// hangerCut must not be null: nothing checks it here, and every property dereferences it
        /// on first access.
        /// </summary>
        public HangerCutView(HangerCut hangerCut)
        {
            _hangerCut = hangerCut;
        }
    }
}
