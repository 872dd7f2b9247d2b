/*
 * View model for naming a spool: it holds the proposed name and the existing and ignorable names,
 * and it derives validity and an error message from the current name through
 * BradeLiaFabClient_NameValidator.
 */
using static BradeLia.Net.Utilities.StringValidators;
using BradeLia.ViewModels;
using System.Collections.Generic;

namespace ObroLix.Spools.UI;

internal class RunSpoolNaming_DataModel : IViewModel
{
    public string SpoolName
    {
        get => Get<string>("SpoolName");
        set
        {
            // Each call passes the same value under "SpoolName", together with one of the three
            // derived properties in turn.
            SetNotify(value, nameof(IsSpoolNameValid), "SpoolName");
            SetNotify(value, nameof(IsSpoolNameInvalid), "SpoolName");
            SetNotify(value, nameof(InvalidCharactersMessage), "SpoolName");
        }
    }

    public List<string> ExistingSpools
    {
        get => Get<List<string>>("ExistingSpools");
        set => base.SetNotify(value, null, "ExistingSpools");
    }

    public List<string> IgnorableNames
    {
        get => Get<List<string>>("IgnorableNames");
        set => base.SetNotify(value, null, "IgnorableNames");
    }
    public bool IsSpoolNameInvalid => BradeLiaFabClient_NameValidator.IsInvalid(SpoolName);
    
    public bool IsSpoolNameValid => !IsSpoolNameInvalid;

    /// <summary>
    /// Null or whitespace gives the empty-name message; otherwise the characters from
    /// GetInvalidChars are joined with commas, so two offenders a and b end the message with "a,b".
    /// </summary>
    public string InvalidCharactersMessage => string.IsNullOrWhiteSpace(SpoolName)
        ? "Spool name cannot be empty."
        : $"Invalid characters in spool name:  {string.Join(",", BradeLiaFabClient_NameValidator.GetInvalidChars(SpoolName))}";

    internal RunSpoolNaming_DataModel(
        string spoolName,
        List<string> existingSpools,
        List<string> ignorableNames)
    {
        SpoolName = spoolName;
        ExistingSpools = existingSpools;
        IgnorableNames = ignorableNames;
    }
}
