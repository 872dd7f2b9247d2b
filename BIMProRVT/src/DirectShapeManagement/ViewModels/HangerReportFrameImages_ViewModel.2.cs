/*
 * Keeps one static list of two image resource paths, each wrapped in a FrameImage, so every
 * instance of the view model and any binding to the type share the same images.
 */
using System.Collections.Generic;

using BradeLia.UI.Commands;
using BradeLia.ViewModels;

namespace DirectShapeManagement.ViewModels
{
    public class FrameImage
    {
        public FrameImage(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; set; }
    }

    public class HangerReportFrameImages_ViewModel : IViewModel
    {
        public static List<FrameImage> Images { get; set; } = new List<FrameImage>()
        {
            new FrameImage("/ObroLix;component/Resources/SettingsImages/BRATERIO_CONSTRUCTION.png"),
            new FrameImage("/ObroLix;component/Resources/SettingsImages/BRADELIA_BIM.png"),
        };

        public HangerReportFrameImages_ViewModel() { }
    }
}
