/*
 * Starts the desktop app when no process with its name is running, then gathers elements from the
 * subclass and sends them over named pipes on a background task. An initial message on the main
 * pipe carries the current API address, the element type name and the element count. The elements
 * then go over the pipe that this message names. Finally, one reply read from the type's response
 * pipe is shown as a summary. The steps must run in this order, because the entity pipe name only
 * exists once the initial message is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using ObroLix;
using ObroLix.HELPERS;
using System.Diagnostics;
using System.Threading.Tasks;
using ValleDex;
using IxviDex.Entities;
using BradeLia.Fab.Authentication;
using System.Net.Http;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace SolmeRia.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public abstract class INamedPipeCommand<T> : IBIMProCommand where T : class
    {
        private const string WPF_APP_NAME = "BradeLia_DesktopApp.exe";
        private const string DESKTOP_APP_PATH = @"C:\ProgramData\FabPro\BradeLiaDesktopApp\Debug";

        /// <summary>
        /// Shared main pipe; ConnectAsync in PipeClient only connects when the stream is not
        /// already connected.
        /// </summary>
        private PipeClient<InitialMessage> mainPipeClient = new PipeClient<InitialMessage>("MainPipe");

        protected abstract ICollection<T> GetElements();

        private protected override Result RunMethod()
        {
            InitializeProcess();

            // Collected before Task.Run, so the subclass's Revit reads run on the calling thread
            // and only the pipe traffic moves to the background.
            var entities = GetElements();
            var sendEntitiesTask =
                Task.Run(async () =>
                         {
                             var pipeName = await SendInitialMessage(entities.Count);

                             await SendEntities(entities, pipeName);

                             await StartResponsePipe();
                         });

            // Returned as soon as the task starts, without waiting for it; the user learns the
            // outcome only from the message box in StartResponsePipe.
            return Result.Succeeded;
        }

        private async Task<string> SendInitialMessage(int entitiesCount)
        {
            var currentBaseAddress = BradeLiaFabRestClient.Instance.CurrentApiUrl;
            var initialMessage = new InitialMessage(currentBaseAddress, typeof(T).Name, entitiesCount);

            await mainPipeClient.ConnectAsync();
            mainPipeClient.Serialize(initialMessage);

            // The entity pipe name is read from the message just sent, which is why the initial
            // message has to go first.
            return initialMessage.PipeName.ToString();
        }

        private async Task StartResponsePipe()
        {
            var responsePipe = new PipeClient<ResponseMessage>(typeof(T).Name + "ResponsePipe");
            await responsePipe.ConnectAsync();

            // Blocks until one ResponseMessage has been read. TimeSpent is in milliseconds: 83450
            // shows as 01:23.45, and because the format has no hours field, 3723000 (1 h 2 min 3
            // s) shows as 02:03.00.
            ResponseMessage responseMessage = responsePipe.Deserialize();

            MessageBox.Show(typeof(T).Name + " transfer is finished\n" +
                            $"Successfuly saved entities: {responseMessage.SuccessedMessages}\n" +
                            $"Failed entities: {responseMessage.FailedMessages}" + "\n" +
                            $"Time spent: {TimeSpan.FromMilliseconds(responseMessage.TimeSpent).ToString(@"mm\:ss\.ff")}"
                            );
        }

        private async Task SendEntities(ICollection<T> entities, string pipeName)
        {
            var entityPipeClient = new PipeClient<T>(pipeName);
            await entityPipeClient.ConnectAsync();

            foreach (var entity in entities)
            {
                // Each element goes through the single-object Serialize overload, which on Windows
                // waits for the pipe to drain before the next element is written.
                entityPipeClient.Serialize(entity);
            }
        }

        /// <summary>
        /// Starts BradeLia desktop app process if it is not running yet.
        /// </summary>
        private static void InitializeProcess()
        {
            var pro = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(WPF_APP_NAME));
            // Any running process whose name matches the exe name without its extension counts as
            // started, and nothing is launched then.
            if (pro.Length != 0)
            {
                return;
            }

            var _process = new Process
            {
                StartInfo =
                        {
                            FileName = GetBradeLiaDesktopPath()
                        }
            };

            _process.Start();
        }

        private static string GetBradeLiaDesktopPath()
        {
            return Path.Combine(DESKTOP_APP_PATH, WPF_APP_NAME);
        }
    }
}
