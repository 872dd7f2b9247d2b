/*
 * Extension helpers that open a new pipe client for each message and close it afterwards. The two
 * Serialize methods send one message on a thread-pool task and only log a failure, so the caller
 * is never told about it. Deserialize reads one message synchronously on the caller's thread.
 */
using BradeLia.Logging;
using ValleDex;
using IxviDex.Entities;
using IxviDex.Entities.Data;
using System;
using System.Threading.Tasks;

namespace ValleDex
{
    public static class PipeHelper
    {
        public static void Serialize<T>(this T message, string pipeName = "MainPipe") where T: InitialMessage
        {
            Task.Run(()=>
            {
                try
                {
                    var pipeClient = new PipeClient<T>(pipeName);
                    // The synchronous Connect blocks this pool thread until a server opens the
                    // pipe.
                    pipeClient.Connect();
                    pipeClient.Serialize(message);
                    pipeClient.Close();
                }
                catch(Exception ex)
                {
                    Log.Instance.Error(ex);
                }
            } );
        }

        public static void Serialize(this BatchDataMessage element, string pipeName = "MainPipe") 
        {
            Task.Run(() =>
            {
                try
                {
                    var pipeClient = new PipeClient<BatchDataMessage>(pipeName);
                    pipeClient.Connect();
                    pipeClient.Serialize(element);
                    pipeClient.Close();
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
            });
        }

        public static T Deserialize<T>(string pipeName = null) where T : class
        {
            // Without a name, the pipe name is the type name plus "Pipe", so ResponseMessage is
            // read from "ResponseMessagePipe".
            var pipeClient = new PipeClient<T>(pipeName?? typeof(T).Name + "Pipe");
            pipeClient.Connect();
            var result = pipeClient.Deserialize();
            pipeClient.Close();
            return result;
        }

    }

}
