/*
 * Reads a set number of messages from a named pipe and writes each one to a text file named after
 * its Id, in a folder under C:\ named after the message type. ContinueProcessing runs the loop,
 * counting saved and failed messages and raising started, progress and finished events. After the
 * loop it opens a second pipe, named after the type plus "ResponsePipe", and sends back the counts
 * and the elapsed time. SaveElement writes every public instance property as a "Name: value" line.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using IxviDex.Abstractions;
using IxviDex.Entities;
using IxviDex.Entities.Data;
using CalviRex.Helpers.EventArguments;
using CalviRex.Services.Abstractions;

namespace CalviRex.Services.BaseClasses
{
    public class FileMessageService<T> : MessageService<T> where T : RevitPipeDataMessage
    {
        private PipeServer<T> pipeServer;

        public override event EventHandler<EventArgs> ServiceProcessingInitialized;

        public override event EventHandler<EventArgs> ServiceProcessingStarted;

        public override event EventHandler<EventArgs> ServiceProcessingProgress;

        public override event EventHandler<EventArgs> ServiceProcessingFinished;

        /// <summary>
        /// For a type named WallMessage, the folder is C:\WallMessage\, which is created at the
        /// start of each run.
        /// </summary>
        private readonly string PATH = $@"C:\{typeof(T).Name}\";

        protected override void ContinueProcessing(InitialMessage initialMessage, CancellationToken cancelationToken)
        {
            Directory.CreateDirectory(PATH);

            // Set when the first message is read, so the started event fires once and the response
            // pipe is used only if at least one message was read. With a Max of 0 neither happens,
            // but the finished event still fires.
            var isInitialization = false;

            var successes = 0;
            var fails = 0;

            var name = initialMessage.PipeName.ToString();

            pipeServer = new PipeServer<T>(name);
            pipeServer.Start();
            var stopWatch = System.Diagnostics.Stopwatch.StartNew();

            for (var i = 0; i < initialMessage.Max; i++)
            {
                var deserializedObject = pipeServer.Deserialize();

                if (!isInitialization)
                {
                    ServiceProcessingStarted?.Invoke(this, new OnServiceProcessingStartedEventArgs(name, initialMessage.DataType, initialMessage.Max));
                    isInitialization = true;
                }

                if (SaveElement(deserializedObject))
                {
                    Interlocked.Increment(ref successes);
                }
                else
                {
                    Interlocked.Increment(ref fails);
                }

                // Checked after the current message has been saved and counted, so that message is
                // kept; the pipe is stopped first, and the exception then skips the response pipe
                // and the finished event.
                if (cancelationToken.IsCancellationRequested)
                {
                    pipeServer.Stop();
                    cancelationToken.ThrowIfCancellationRequested();
                }

                ServiceProcessingProgress?.Invoke(this, new OnServiceProcessingProgressEventArgs(name, successes, fails));
            }
            stopWatch.Stop();
            pipeServer.Stop();

            if(isInitialization)
            {
                var responsePipeServer = new PipeServer<T>($"{typeof(T).Name}ResponsePipe");
                responsePipeServer.Start();
                responsePipeServer.Serialize(new ResponseMessage(successes, fails, stopWatch.ElapsedMilliseconds));
            }

            ServiceProcessingFinished?.Invoke(this, new OnServiceProcessingFinishedEventArgs(name, successes, fails, stopWatch.ElapsedMilliseconds));
        }

        /// <summary>
        /// Returns false for a null message, or when reading a property or writing the file throws;
        /// an existing file with the same Id is overwritten.
        /// </summary>
        private bool SaveElement(T element)
        {
            try
            {
                if (element is not null)
                {
                    StringBuilder stringBuilder = new StringBuilder();

                    foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public))
                    {
                        // Retrieve the property value and append to the stringBuilder
                        stringBuilder.AppendLine($"{property.Name}: {property.GetValue(element)}");
                    }

                    File.WriteAllText(PATH + element.Id + ".txt", stringBuilder.ToString());

                    return true;
                }
            }
            catch
            {

            }

            return false;
        }
    }
}
