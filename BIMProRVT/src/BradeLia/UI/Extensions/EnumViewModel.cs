/*
 * Wraps one enum value for WPF binding, with display text, tooltip and preview image, plus a
 * selection flag. Each of the three is computed on its first read and then reused. GetValues
 * builds one wrapper per value of an enum type, in the order Enum.GetValues returns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using BradeLia.Common.Attributes;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;

namespace BradeLia.UI.Extensions
{
    public partial class EnumViewModel : IViewModel
    {
        /// <summary>
        /// Lazy defers the attribute lookups and image decoding until a binding first reads the
        /// property, so building large lists stays cheap.
        /// </summary>
        private readonly Lazy<ImageSource> _previewImage;
        private readonly Lazy<string> _toolTip;
        private readonly Lazy<string> _displayValue;

        public Enum EnumValue { get; }
        public string DisplayValue => _displayValue.Value;
        public string ToolTip => _toolTip.Value;
        public ImageSource PreviewImage => _previewImage.Value;

        /// <summary>
        /// Shows <paramref name="displayValue"/>, or the value's description when it is null, with the
        /// tooltip and preview image its attributes name.
        /// </summary>
        public EnumViewModel(Enum enumValue, string displayValue = null)
        {
            EnumValue = enumValue;
            // Only null falls back to the description: an explicit empty string is shown as is.
            _displayValue = new Lazy<string>(() => displayValue ?? enumValue.GetDescription());
            _toolTip = new Lazy<string>(() => enumValue.GetTooltip());
            _previewImage = new Lazy<ImageSource>(() => enumValue.GetPreviewImage());
        }

        public bool IsSelected
        {
            get => this.Get<bool>();
            set => SetNotify(value);
        }

        public static List<EnumViewModel> GetValues<T>() where T : Enum
        {
            return Enum.GetValues(typeof(T))
                .OfType<T>()
                .Select(x => new EnumViewModel(x, null))
                .ToList();
        }
    }
}
