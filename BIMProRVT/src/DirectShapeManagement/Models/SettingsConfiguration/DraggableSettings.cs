/*
 * Factory of the standard naming tokens. Every property read builds a new `DraggableSetting` with
 * a new `Id`, so callers can place a token in a collection and edit it without touching other
 * reads. Because of this, token kinds must be compared by `OriginalName` rather than by reference.
 */
namespace DirectShapeManagement.Models.SettingsConfiguration
{
    public static class DraggableSettings
    {
        /// <summary>
        /// Examples in braces, such as "{default-anchor}", are placeholders rather than sample
        /// values. Several other tokens below use the same form.
        /// </summary>
        public static DraggableSetting Anchor
        {
            get
            {
                return new DraggableSetting(name: "Hanger Anchor", example: "{default-anchor}");
            }
        }
        public static DraggableSetting Area
        {
            get
            {
                return new DraggableSetting(name: "Area", example: "{default-area}");
            }
        }
        public static DraggableSetting HangerType
        {
            get
            {
                // The display name is "Hanger Type", which differs from the property name.
                return new DraggableSetting(name: "Hanger Type", example: "ClevisHanger");
            }
        }
        public static DraggableSetting Hardware
        {
            get
            {
                return new DraggableSetting(name: "Hanger Hardware", example: "{default-hardware}");
            }
        }
        public static DraggableSetting HardwareQuantity
        {
            get
            {
                // The example is the text "2", not a number.
                return new DraggableSetting(name: "Hanger Hardware Quantity", example: "2");
            }
        }
        public static DraggableSetting InsulationSpecification
        {
            get
            {
                return new DraggableSetting(name: "Hanger Insulation Specification", example: "On");
            }
        }
        public static DraggableSetting InsulationThickness
        {
            get
            {
                // The escaped quote makes the example read 2" (inches).
                return new DraggableSetting(name: "Hanger Insulation Thickness", example: "2\"");
            }
        }
        /// <summary>
        /// `UserDefinedNameBuilder.EndsWithNumberIncrement` compares against this token's
        /// `OriginalName` ("Number Increment"). Changing the name here changes which sequences
        /// count as ending in an increment.
        /// </summary>
        public static DraggableSetting NumberIncrement
        {
            get
            {
                // "1001" is only example text; the actual starting number comes from
                // `NamingConfiguration.NumberIncrementStarting` and `FindNextAvailableIncrement`.
                return new DraggableSetting(name: "Number Increment", example: "1001");
            }
        }
        public static DraggableSetting Abbreviation
        {
            get
            {
                // `multipleExample` "T1" supplies separate text for the multiple case; tokens
                // without it leave `SettingsMultipleExample` null.
                return new DraggableSetting(name: "Hanger Abbreviation", example: "CL", multipleExample: "T1");
            }
        }
        public static DraggableSetting UpperAttachmentAbbreviation
        {
            get
            {
                // The multiple example "A/B/C" shows several attachments joined with slashes.
                return new DraggableSetting(name: "Upper Attachment Abbreviation", example: "A", multipleExample: "A/B/C");
            }
        }
        public static DraggableSetting RodLengthExtension
        {
            get
            {
                return new DraggableSetting(name: "Rod Length Extension", example: "0'");
            }
        }
        public static DraggableSetting RodLength
        {
            get
            {
                // Shares its example text 13" with `WireLength`; only the name tells the two
                // tokens apart.
                return new DraggableSetting(name: "Rod Length", example: "13\"");
            }
        }
        public static DraggableSetting WireLength
        {
            get
            {
                return new DraggableSetting(name: "Wire Length", example: "13\"");
            }
        }
        public static DraggableSetting RodQuantity
        {
            get
            {
                return new DraggableSetting(name: "Rod Quantity", example: "1");
            }
        }
        public static DraggableSetting RodSize
        {
            get
            {
                return new DraggableSetting(name: "Rod Size", example: "3/4\"");
            }
        }
        public static DraggableSetting WireSize
        {
            get
            {
                // The example "DW2" is text rather than an inch measurement, unlike the rod size.
                return new DraggableSetting(name: "Wire Size", example: "DW2");
            }
        }
        public static DraggableSetting RodUpperAttachment
        {
            get
            {
                return new DraggableSetting(name: "Rod Upper Attachment", example: "07548-PWR");
            }
        }
        public static DraggableSetting SystemAbbreviation
        {
            get
            {
                return new DraggableSetting(name: "System Abbreviation", example: "HVAC");
            }
        }
        public static DraggableSetting PackageName
        {
            get
            {
                return new DraggableSetting(name: "Package Name", example: "{default-package}");
            }
        }
        public static DraggableSetting SpoolName
        {
            get
            {
                return new DraggableSetting(name: "Spool Name", example: "{default-spool-name}");
            }
        }
        public static DraggableSetting SupportLength
        {
            get
            {
                // Each length and offset example is written in feet with a trailing apostrophe.
                return new DraggableSetting(name: "Support Length", example: "2'");
            }
        }
        public static DraggableSetting SupportOffset
        {
            get
            {
                return new DraggableSetting(name: "Support Offset", example: "1'");
            }
        }
        public static DraggableSetting RodOverallSpan
        {
            get
            {
                return new DraggableSetting(name: "Rod Overall Span", example: "2'");
            }
        }
        public static DraggableSetting Level
        {
            get
            {
                // Its example "L01" matches the abbreviations in the default `Levels` list.
                return new DraggableSetting(name: "Level", example: "L01");
            }
        }
        public static DraggableSetting Text
        {
            get
            {
                // `OriginalName` here is "Text", the same as `Underscore`'s, so code that tells
                // kinds apart by `OriginalName` treats an underscore as a text token.
                return new DraggableSetting(name: "Text", example: "{default-text}");
            }
        }
        public static DraggableSetting Underscore
        {
            get
            {
                // Naming `originalName` leaves only the five-parameter constructor as a match.
                // That gives `OriginalName` "Text" and `VisualName` "_", so `GetDefaultTokenValue`
                // returns "_".
                return new DraggableSetting(name: "_ Underscore", example: "_", multipleExample: "_", visualName: "_", originalName: "Text");
            }
        }
        public static DraggableSetting Dash
        {
            get
            {
                // `OriginalName` stays "- Dash" while `VisualName` is "-", so the default token
                // value is "-".
                return new DraggableSetting(name: "- Dash", example: "-", visualName: "-");
            }
        }
        public static DraggableSetting SystemServicesAbbreviation
        {
            get
            {
                // The example "CHWR" begins every joined default example for rod hangers.
                return new DraggableSetting(name: "System Services Abbreviation", example: "CHWR");
            }
        }
        public static DraggableSetting HangerSize
        {
            get
            {
                return new DraggableSetting(name: "Hanger Size", example: "10");
            }
        }
        public static DraggableSetting TotalStrapLength
        {
            get
            {
                return new DraggableSetting(name: "Total Strap Length", example: "12\"");
            }
        }
        public static DraggableSetting ToughwireDeviceAbbreviation
        {
            get
            {
                return new DraggableSetting(name: "Toughwire Device Abbreviation", example: "TL");
            }
        }
        public static DraggableSetting ToughwireAttachmentAbbreviation
        {
            get
            {
                return new DraggableSetting(name: "Toughwire Attachment Abbreviation", example: "TS");
            }
        }

        /// <summary>
        /// Uses the text as both name and example, so `OriginalName` and `VisualName` equal the
        /// text. `GetDefaultTokenValue` therefore returns the text itself, and
        /// `GetTextSetting("_")` yields "_". Unlike `Underscore`, its `OriginalName` is the text,
        /// not "Text".
        /// </summary>
        public static DraggableSetting GetTextSetting(string text)
        {
            return new DraggableSetting(text, text);
        }
    }
}
