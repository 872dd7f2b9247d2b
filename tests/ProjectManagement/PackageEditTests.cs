/*
 * Checks that the package edit view reads a stored due date the same way under a non-Gregorian
 * culture, and that a job site state code sets the country and its list of states.
 */
using System;
using System.Globalization;
using ObroLix.ProjectManagement.Views;
using PriraFen.Controllers_2_5;
using Xunit;

namespace BIMPro.Tests.ProjectManagement
{
    // The package edit dialog shows a package's due date and job site address.
    public class PackageEditTests
    {
        [Fact]
        public void TheDueDateReadsTheSameUnderAThaiCalendar()
        {
            var package = new Package { DueDate = "2024-03-07" };
            var culture = CultureInfo.CurrentCulture;
            // The current culture is restored in finally, so a failed assertion does not leave
            // later tests running under th-TH.
            try
            {
                // th-TH uses the Thai Buddhist calendar, whose year numbers differ from Gregorian
                // years.
                CultureInfo.CurrentCulture = new CultureInfo("th-TH");
                var view = new RunPackagesEditPackageView(package);

                // The view must hold the Gregorian date written in the package, whatever the
                // current culture.
                Assert.Equal(new DateTime(2024, 3, 7), view.DueDate);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ACanadianJobSiteOffersTheProvinceItIsIn()
        {
            // Only the state code is set, and the view works out the country from it.
            var package = new Package { JobSiteState = "ON" };
            var view = new RunPackagesEditPackageView(package);

            Assert.Equal("Canada", view.JobSiteCountry);
            Assert.Contains("ON", view.States);
        }
    }
}
