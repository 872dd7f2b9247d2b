/*
 * Describes one hanger for display and saving: its name, a bearer flag, the services it is
 * available for, and an image stored as base64 text. Image is rebuilt from that text on every
 * read, and SetImageBase64 turns the current Image back into text. Equality and hashing use only
 * HangerName and IsBearerHanger, and sorting uses only HangerName, so entries that differ only in
 * services or image count as the same. Clone returns a copy with its own services set.
 */
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace ObroLix.Hangers.Views
{
    public class HangerServicesView : IViewModel, IEquatable<HangerServicesView>, IComparable<HangerServicesView>, ICloneable
    {
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public ImageSource Image
        {
            get
            {
                // An empty text or a failed byte conversion gives no image rather than an error.
                if (string.IsNullOrWhiteSpace(_imageBase64)) return null;
                var imageBytes = _imageBase64.AsBytes();
                if (imageBytes == null) return null;
                return imageBytes.AsBitmapImage();
            }
        }

        private string _imageBase64;

        public string HangerName { get; set; }

        public bool IsBearerHanger { get; set; }

        public string ImageBase64
        {
            get => _imageBase64;
            // Image is named as well because it is computed from this field.
            set { _imageBase64 = value; SetNotify(value, nameof(Image), nameof(ImageBase64)); }
        }

        public void SetImageBase64()
        {
            if (Image != null)
            {
                try
                {
                    // Writes the field directly, so SetNotify is not called here; an exception is
                    // logged and the old text is kept.
                    _imageBase64 = (Image as BitmapSource)?.AsBitmap()?.AsBytes()?.AsBase64();
                }
                catch (System.Exception ex)
                {
                    Log.Instance.Error(ex);
                }
            }
        }
        public bool IsInCurrentModel { get; set; } = true;

        public HashSet<string> AvailableServices { get; set; } = new HashSet<string>();

        public HangerServicesView(){}

        object ICloneable.Clone() => Clone();

        /// <summary>
        /// The services set is copied, so changing the clone's set leaves this one untouched.
        /// </summary>
        public HangerServicesView Clone() => new HangerServicesView
        {
            HangerName = this.HangerName,
            IsBearerHanger = this.IsBearerHanger,
            IsInCurrentModel = this.IsInCurrentModel,
            AvailableServices = this.AvailableServices.ToHashSet(),
            ImageBase64 = this.ImageBase64
        };

        public Brush Brush
        {
            get
            {
                if (!IsInCurrentModel) return Brushes.DarkGoldenrod;
                else return Brushes.Black;
            }
        }

        public string IsRackToolTip
        {
            get
            {
                if (!IsBearerHanger)
                    return "Can only place on single run";
                else
                    return "Can place along parallel runs.";
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as HangerServicesView;
            if ((object)other == null)
                return false;
            return Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses only the fields compared in Equals, so equal entries get equal hashes;
                // unchecked lets the multiplication wrap on overflow.
                return ((HangerName?.GetHashCode() ?? 0) * 397) ^ IsBearerHanger.GetHashCode();
            }
        }

        public bool Equals(HangerServicesView other)
        {
            return other.HangerName == HangerName && other.IsBearerHanger == IsBearerHanger;
        }

        public int CompareTo(HangerServicesView other)
        {
            // string.Compare puts a null HangerName before any non-null name.
            return string.Compare(HangerName, other.HangerName);
        }
    }
}
