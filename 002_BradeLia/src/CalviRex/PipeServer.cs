using System.IO.Pipes;
using System.Runtime;
using System.Runtime.Serialization.Formatters.Binary;

namespace CalviRex
{
    public class PipeServer
    {
        private static readonly BinaryFormatter binaryFormatter = new BinaryFormatter();
        private NamedPipeServerStream server;

        public bool IsConnected { get { return this.server.IsConnected; } }

        public PipeServer(string pipeName)
        {
            this.server = new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.CurrentUserOnly);
        }

        public void Start()
        {
            if (!this.server.IsConnected)
            {
                this.server.WaitForConnection();
            }
        }

        public void Serialize(object obj)
        {
            binaryFormatter.Serialize(this.server, obj);
            this.server.WaitForPipeDrain();
        }

        public T Deserialize<T>() where T : class
        {
            return binaryFormatter.Deserialize(this.server) as T;
        }

        public void Disconnect()
        {
            this.server.Disconnect();
        }

        public void Stop()
        {
            this.server.Disconnect();
            this.server.Dispose();
        }
    }
}
