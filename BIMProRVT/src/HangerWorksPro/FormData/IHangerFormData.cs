using HangerWorksPro.Settings;
using System.Collections.Generic;

namespace HangerWorksPro.FormData
{
    public interface IHangerFormData
    {
        /// <summary>
        /// Hanger definitions available to the form, held separately from the two support lists
        /// below.
        /// </summary>
        List<Hanger_Settings> Hangers { get; set; }
        /// <summary>
        /// Supports defined by the application itself, kept apart from the BradeLia set so the two
        /// sources can be shown or saved separately.
        /// </summary>
        List<HangerSupport_Settings> ApplicationHangerSupports { get; set; }
        List<HangerSupport_Settings> BradeLiaHangerSupports { get; set; }
    }

    /// <summary>
    /// Looks up one form object by its display name; behaviour on an unknown or duplicate name is
    /// left to the implementer.
    /// </summary>
    public interface IHangerObjectFormData<T>
    {
        T GetObjectByName(string name);
    }
}
