/*
 * Fills the credits dialog with one clickable link per listed library, each on its own line in the
 * tbCredits text block, and opens a link's address through the operating system shell when it is
 * clicked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Documents;
using System.Windows.Navigation;
using ObroLix.BRADELIA.WPF.Controls;

namespace CydeVio.Dialogs
{
    /// <summary>
	/// Interaction logic for Credits.xaml
	/// </summary>
	public sealed partial class Credits : BIMProWindow
    {
        public Credits()
        {
            // Must run first: tbCredits is created by the XAML load, and adding inlines before
            // this would fail.
            this.InitializeComponent();
            var credits = new List<Hyperlink>()
            {
                hyperLink("NLog, BSD", new Uri("https://github.com/NLog/NLog.git")),
                hyperLink("UnitsNet, MIT", new Uri("https://github.com/angularsen/UnitsNet")),
                hyperLink("RestSharp, Apache-2", new Uri("https://github.com/restsharp/RestSharp.git")),
                hyperLink("NewtonSoft, MIT", new Uri("https://github.com/JamesNK/Newtonsoft.Json")),
                hyperLink("DocumentFormat.OpenXml, MIT", new Uri("https://github.com/OfficeDev/Open-XML-SDK")),
                hyperLink("ImageProcessor, Apache-2", new Uri("https://github.com/JimBobSquarePants/ImageProcessor")),
                hyperLink("OpenXmlPowerTools, MIT", new Uri("https://github.com/OfficeDev/Open-Xml-PowerTools")),
                hyperLink("NUnit, MIT", new Uri("https://github.com/nunit/nunit")),
                hyperLink("Helix Toolkit, MIT", new Uri("https://github.com/helix-toolkit/helix-toolkit")),
                hyperLink("InnoSetup", new Uri("https://github.com/HeliumProject/InnoSetup")),
                hyperLink("Revit.TestRunner, MIT", new Uri("https://github.com/geberit/Revit.TestRunner")),
                hyperLink("PSPDF Kit",new Uri("https://pspdfkit.com/")),
            };

            // Add credits to the UI
            credits.ForEach(creditLink =>
            {
                this.tbCredits.Inlines.Add(creditLink);
                // A newline run follows every link, the last one included, so each link sits on
                // its own line.
                this.tbCredits.Inlines.Add("\n");
            });
        }
        
        /// <summary>
        /// Wraps the display text in a single Run and hooks every link to the same navigate
        /// handler, because a WPF Hyperlink hosted in a plain window does not follow its
        /// NavigateUri by itself.
        /// </summary>
        private Hyperlink hyperLink(string displayText, Uri uri)
        {
            Hyperlink hyperlink = new Hyperlink(new Run(displayText));
            hyperlink.NavigateUri = uri;
            hyperlink.RequestNavigate += Link_RequestNavigate;

            return hyperlink;
        }
        private void Link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute hands the address to the shell so the default handler, normally a
            // browser, opens it; without it Process.Start would try to run the address as a
            // program.
            var startInfo = new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true };
            Process.Start(startInfo);
        }
    }
}
