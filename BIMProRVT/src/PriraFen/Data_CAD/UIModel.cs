/*
 * Holds the selection state for a client of a remote job service: the current job, package,
 * drawing and flow, the lists they are picked from, the drawing file path, and the user's
 * credentials. The user name picks which of two server addresses is used. GetClient builds a REST
 * client with basic authentication from those credentials. GetFlowId and GetDueDate look up a
 * package's details in Packages by its Id.
 */
using PriraFen.Controllers_2_5;
using PriraFen.Controllers_CAD;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Job = PriraFen.Controllers_2_5.Job;
using Package = PriraFen.Controllers_2_5.Package;
using Drawing = PriraFen.Controllers_CAD.Drawing;

namespace PriraFen.Data_CAD
{
    public class UIModel
    {

        public SettingsModel _settings;

        public Job Job { get; set; }

        public Package Package { get; set; }

        public Drawing Spool { get; set; }

        public List<Drawing> Spools { get; set; }

        public List<Job> Jobs { get; set; }

        public List<Package> Packages { get; set; }

        public List<Flow> Flows { get; set; }

        public List<Drawing> DwgSpools { get; set; }

        // authentication

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// True only for a non-blank user name that ends with the fixed domain suffix, compared
        /// case-insensitively after trimming.
        /// </summary>
        private bool _isBradeliaUser => !string.IsNullOrWhiteSpace(UserName) && UserName.Trim().EndsWith("@company.example", StringComparison.InvariantCultureIgnoreCase);

        public string Server
        {
            get
            {
                // A user name with that domain suffix gets the second address; every other user,
                // including one with a blank name, gets the first.
                return !_isBradeliaUser ? "https:\\\\app.vendor.example" : "https:\\\\devapp.vendor-dev.example";
            }
        }

        public string DwgPath { get; set; }

        public DateTime DueDate { get; set; }

        public bool IsAuthenticated { get; set; }

        public Flow Flow { get; set; }

        public UIModel()
        {
            Job = null;
            Package = null;
            Spool = null;
            Spools = new List<Drawing>();
            Jobs = new List<Job>();
            Flows = new List<Flow>();
            DwgSpools = new List<Drawing>();
            DueDate = DateTime.Now;
            if (_settings != null)
            {
                UserName = _settings.UserName;
                Password = _settings.Password;
                IsAuthenticated = _settings.IsAuthenticated;
            }
        }

        internal static string ParseServerName(string sServerName)
        {
            string sUpdateServerName = sServerName;
            if (!sServerName.StartsWith("http"))
            {
                sUpdateServerName = "http://" + sServerName;
            }
            else if (sServerName.StartsWith("https"))
            {
                string s = string.Empty;
                if (sServerName.Contains("/"))
                {
                    s = sServerName.Substring(sServerName.IndexOf(':') + 1).TrimStart('/');
                }
                else if (sServerName.Contains(":"))
                {
                    s = sServerName.Substring(sServerName.LastIndexOf(':') + 1);
                }
                else
                {
                    // Drops the five letters "https", so "httpshost" yields "host".
                    s = sServerName.Substring(5);
                }
                sUpdateServerName = "http://" + s;
            }
            return sUpdateServerName;
        }

        internal object DwgFolder()
        {
            return Path.GetDirectoryName(DwgPath);
        }

        public RestClient GetClient()
        {
            // Returns null rather than a client when the user name or password is blank, so
            // callers must check the result.
            return !string.IsNullOrWhiteSpace(Server) && !string.IsNullOrWhiteSpace(UserName) && !string.IsNullOrWhiteSpace(Password) ? new RestClient(Server) { Authenticator = new HttpBasicAuthenticator(UserName, Password) } : null;
        }

        /// <summary>
        /// Packages must be assigned first. An Id with no match gives -1.
        /// </summary>
        public int GetFlowId(Package pm)
        {
            Package q = Packages.Where((Package p) => pm.Id == p.Id).FirstOrDefault();
            return q != null ? q.WorkFlowId.Value : -1;
        }

        public DateTime GetDueDate(Package pm)
        {
            Package q = Packages.Where((Package p) => pm.Id == p.Id).FirstOrDefault();
            // A package that is not found falls back to the current time.
            return q != null ? q.DueDateTime : DateTime.Now;
        }
    }
}
