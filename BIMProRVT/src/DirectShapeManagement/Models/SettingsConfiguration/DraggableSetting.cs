/*
 * A single naming token that can be arranged in a sequence. It holds an identity, internal and
 * display names, the name used to tell token kinds apart, and example text for single and multiple
 * cases. `GetDefaultTokenValue` picks the text a token shows by default, and `Clone` copies a
 * token under a new identity.
 */
using System;

using Newtonsoft.Json;

namespace DirectShapeManagement.Models.SettingsConfiguration
{
    public class DraggableSetting : ICloneable
    {
        public Guid Id { get; set; }
        public bool IsEditing { get; set; }
        public string SettingName { get; set; }
        public string VisualName { get; set; }
        public string OriginalName { get; set; }
        public string SettingsExample { get; set; }
        public string SettingsMultipleExample { get; set; }

        /// <summary>
        /// Gives empty strings for the name and example, so `SettingName`, `VisualName` and
        /// `OriginalName` are all "".
        /// </summary>
        public DraggableSetting() : this("", "")
        {
        }

        /// <summary>
        /// Uses the name as `OriginalName` as well, which makes `VisualName` equal `OriginalName`
        /// unless a display name is passed.
        /// </summary>
        public DraggableSetting(string name, string example, string multipleExample = null, string visualName = null) : this(name, name,
            example, multipleExample, visualName)
        {
        }

        public DraggableSetting(string name, string originalName, string example, string multipleExample = null, string visualName = null)
        {
            // Every construction, copies included, gets a new `Id`, so `Id` never carries over
            // from a source token.
            Id = Guid.NewGuid();
            IsEditing = false;

            SettingName = name;
            VisualName = visualName ?? name;
            OriginalName = originalName;
            SettingsExample = example;
            SettingsMultipleExample = multipleExample;
        }

        /// <summary>
        /// `IsEditing` and `Id` are not copied; the main constructor resets them.
        /// </summary>
        public DraggableSetting(DraggableSetting setting) : this(setting.SettingName, setting.OriginalName, setting.SettingsExample,
            setting.SettingsMultipleExample, setting.VisualName)
        { }


        /// <summary>
        /// A display name that differs from `OriginalName` wins. For `DraggableSettings.Underscore`
        /// that is "_" against "Text". Otherwise the single example is used, and a null example
        /// gives "".
        /// </summary>
        public virtual string GetDefaultTokenValue() => VisualName != OriginalName && !string.IsNullOrEmpty(VisualName)
            ? VisualName
            : SettingsExample ?? string.Empty;

        /// <inheritdoc />
        public object Clone() => Activator.CreateInstance(GetType(), new object[] { this });
    }
}
