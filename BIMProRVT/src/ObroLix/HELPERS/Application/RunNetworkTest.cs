/*
 * Reads once, when the object is built, whether any network connection is available, and keeps
 * that answer as a read-only flag.
 */
using System.Net.NetworkInformation;

namespace ObroLix.HELPERS.Application
{
    class RunNetworkTest
    {
        #region Private Fields
        private bool _connected;
        #endregion

        #region Public Properties
        public bool CONNECTED
        {
            get { return this._connected; }
        }
        #endregion

        #region Constructor
        public RunNetworkTest()
        {
            // The flag is fixed at this point. Later connectivity changes are seen only by
            // creating a new instance.
            this._connected = this.ConnectionExists();
        }
        #endregion

        #region IsConnectedToInternet
        private bool ConnectionExists()
        {
            // Reports true when any network interface is up, which alone does not show that the
            // internet can be reached.
            return NetworkInterface.GetIsNetworkAvailable();
        }
        #endregion
    }
}
