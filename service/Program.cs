// The product's desktop upload service, without its main window: a Plumber serves the pipe "MainPipe" that the
// plug-in's spool upload writes its batch to, uploads the batch to the server the batch message names, and each of
// its events is printed as one line. Runs until stopped (Ctrl+C).
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using BradeLia.Common.Products;
using CalviRex;

namespace Service
{
    internal static class Program
    {
        private static void Main()
        {
            // The upload runs in the desktop app, which names itself at start.
            BradeLiaProducts.BradeLiaDesktop.SetAsCurrentApplicationProduct();

            var plumber = new Plumber();
            plumber.ShowMainWindow += (sender, e) => print(nameof(Plumber.ShowMainWindow), e);
            plumber.ServiceProcessingInitialized += (sender, e) => print(nameof(Plumber.ServiceProcessingInitialized), e);
            plumber.ServiceProcessingStarted += (sender, e) => print(nameof(Plumber.ServiceProcessingStarted), e);
            plumber.ServiceProcessingProgress += (sender, e) => print(nameof(Plumber.ServiceProcessingProgress), e);
            plumber.ServicePackageProcessingFinished += (sender, e) => print(nameof(Plumber.ServicePackageProcessingFinished), e);
            plumber.ServiceProcessingFinished += (sender, e) => print(nameof(Plumber.ServiceProcessingFinished), e);
            plumber.DataRetrievingFailed += (sender, e) => print(nameof(Plumber.DataRetrievingFailed), e);

            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
            plumber.Start();
            Console.WriteLine("Serving MainPipe; Ctrl+C stops.");
            stopped.Wait();
        }

        // One line an event: its name and its arguments' values (a list by its count).
        private static void print(string eventName, EventArgs e)
        {
            var values = e.GetType().GetProperties().Select(p => (p.Name, Value: p.GetValue(e)))
                .Select(p => $"{p.Name}={(p.Value is ICollection items ? items.Count + " items" : p.Value)}");
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {eventName} {string.Join(", ", values)}".TrimEnd());
        }
    }
}
