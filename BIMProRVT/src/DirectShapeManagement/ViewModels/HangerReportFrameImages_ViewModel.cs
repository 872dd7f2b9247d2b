/*
 * Supplies the report frame's images. Each FrameImage wraps one resource path string, and the
 * static Images list is built by the static initializer and shared by every instance.
 */
using System;
using System.Collections.Generic;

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

    public class HangerReportFrameImages_ViewModel : BradeLia.ViewModels.IViewModel
    {
        /// <summary>
        /// There is nothing to set per instance, because the image list is static.
        /// </summary>
        public HangerReportFrameImages_ViewModel()
        {

        }
        /// <summary>
        /// These are pack URIs resolved against the resources of the ObroLix assembly.
        /// </summary>
        public static List<FrameImage> Images { get; set; } = new List<FrameImage>()
        {
            new FrameImage("/ObroLix;component/Resources/SettingsImages/BRATERIO_CONSTRUCTION.png"),
            new FrameImage("/ObroLix;component/Resources/SettingsImages/BRADELIA_BIM.png"),
        };
    }
}
