/*
 * Event data for Authenticated; it carries no values, so handlers query the client.
 */
using System;

namespace BradeLia.Fab.Authentication
{
    public class BradeLiaAuthArgs : EventArgs
    {
        public BradeLiaAuthArgs()
        {
        }
    }
}
