using BradeLia.ViewModels;
using PriraFen.Controllers_2_5;

namespace ObroLix.Spools.Views
{
    /// <summary>
    /// One package of the current job in a package pick list: its name and id, and whether it is
    /// ticked.
    /// </summary>
    public class CheckBoxPackageViewModel : IViewModel
    {
        public CheckBoxPackageViewModel(Package package)
            : this(package?.PackageName, package?.Id?.ToString())
        { }

        public CheckBoxPackageViewModel(string packageName, string packageId, bool isChecked = false)
        {
            PackageName = packageName;
            PackageId = packageId;
            IsChecked = isChecked;
        }

        public string PackageName { get => Get<string>(); set => SetNotify(value); }

        public string PackageId { get => Get<string>(); set => SetNotify(value); }

        public bool IsChecked { get => Get<bool>(); set => SetNotify(value); }

        public override string ToString() => PackageName;
    }
}
