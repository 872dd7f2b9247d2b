using System;
using System.IO.Pipes;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;

namespace ValleDex
{
    /// <summary>
    /// Client to read and write to a pipe
    /// </summary>
    public class PipeClient
    {
        #region Constructors

        /// <summary>
        /// Create a client
        /// </summary>
        /// <param name="pipeName">Unique name that identifies the pipename to connect</param>
        public PipeClient(string pipeName)
        {
            client = new NamedPipeClientStream(pipeName);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Connect to a pipe with Async
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task ConnectAsync(CancellationToken cancellationToken)
        {
            if (!client.IsConnected)
            {
                await client.ConnectAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Connect to a pipe
        /// </summary>
        public void Connect()
        {
            if (!client.IsConnected)
            {
                client.Connect();
            }
        }

        /// <summary>
        /// Get an object from the pipe client
        /// </summary>
        /// <typeparam name="T">Object of Type T</typeparam>
        /// <returns>An object that was passed to the PipeClient</returns>
        public T Deserialize<T>() where T : class
        {
            return binaryFormatter.Deserialize(client) as T;
        }

        /// <summary>
        /// Put single object on the pipe stream
        /// </summary>
        /// <param name="obj">Object to send</param>
        public void Serialize(object obj)
        {
            binaryFormatter.Serialize(client, obj);
            client.WaitForPipeDrain();  // Wait Until the pipe is empty, all data is read
        }

        /// <summary>
        /// Put list of objects on the pipe stream
        /// </summary>
        /// <param name="objects"></param>
        public void Serialize(params object[] objects)
        {
            if (objects.Length == 0) return;
            foreach (var obj in objects)
            {
                if(obj != null) binaryFormatter.Serialize(client, obj);
            }

            client.WaitForPipeDrain();  // Wait Until the pipe is empty, all data is read
        }

        /// <summary>
        /// Close a connection for the client
        /// </summary>
        public void Close()
        {
            client.Close();
        }

        #endregion

        #region Variables

        readonly NamedPipeClientStream client;
        private static readonly BinaryFormatter binaryFormatter = new BinaryFormatter();
        #endregion
    }
}
