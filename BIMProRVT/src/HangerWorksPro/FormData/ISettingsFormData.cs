/*
 * Settings form data: lists of MEP content and service mappings, plus a read-only flag for showing
 * the material and service tabs.
 */
using HangerWorksPro.Settings;
using System.Collections.Generic;

namespace HangerWorksPro.FormData
{
    public interface ISettingsFormData
    {
        List<MEPContent_Settings> MEPContents { get; set; }
        List<ServiceMapping_Settings> ServiceMaps { get; set; }
        bool ShowMaterialAndServiceTabs { get; }
    }
}
