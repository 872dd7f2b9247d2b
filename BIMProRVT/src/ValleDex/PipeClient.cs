/*
 * Wraps a named pipe client that exchanges XML-serialized objects of one type T. A client
 * connects, writes one or more objects or reads one, and then closes. One static XmlSerializer for
 * T is shared by every client of that T, because static fields exist once per closed generic type.
 */
using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace ValleDex
{
    public class PipeClient<T> where T : class
    {
        private readonly NamedPipeClientStream client;
        private static readonly XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

        public PipeClient(string pipeName)
        {
            // Only creates the stream; nothing connects until Connect or ConnectAsync is called.
            client = new NamedPipeClientStream(pipeName);
        }

        public async Task ConnectAsync(CancellationToken cancellationToken = default)
        {
            if (!client.IsConnected)
            {
                await client.ConnectAsync(cancellationToken);
            }
        }

        public void Connect()
        {
            if (!client.IsConnected)
            {
                client.Connect();
            }
        }

        public T Deserialize()
        {
            // Reads one XML document from the pipe; the as cast gives null instead of throwing
            // when the result is not a T.
            return xmlSerializer.Deserialize(client) as T;
        }

        public void Serialize(object obj)
        {
            // The serializer is built for typeof(T), so obj must be a T or a type the serializer
            // knows; any other type makes XmlSerializer throw.
            xmlSerializer.Serialize(client, obj);

            // Blocks until the server has read everything, so a later write or Close does not
            // overtake it. Unix has no drain wait (it throws there), nor needs one: closing its
            // socket drops nothing written.
            if (OperatingSystem.IsWindows())
                client.WaitForPipeDrain();
        }

        public void Serialize(params object[] objects)
        {
            // An empty array writes nothing and skips the drain wait; null entries are skipped as
            // well.
            if (objects.Length == 0)
            {
                return;
            }

            foreach(var obj in objects)
            {
                if(obj != null)
                {
                    xmlSerializer.Serialize(client, obj);
                }
            }

            client.WaitForPipeDrain();
        }

        public void Close()
        {
            client.Close();
        }
    }
}
