/*
 * Exchanges XML messages with one client at a time over a named pipe open only to the current
 * user. Start blocks until a client connects. Deserialize and Serialize then read requests and
 * write replies on the same stream. Disconnect frees the pipe for the next client, and Stop ends
 * the server. Serializers are cached per type and shared by every instance.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace CalviRex
{
    /// <summary>
    /// Server end of one named pipe on this machine (current user only), reading messages of type
    /// <typeparamref name="T"/> and writing replies. Messages travel as XML, the format of the
    /// plug-in's ValleDex.PipeClient&lt;T&gt; on the other end.
    /// </summary>
    public class PipeServer<T> where T : class
    {
        /// <summary>One serializer per type, shared by all servers.</summary>
        private static readonly ConcurrentDictionary<Type, XmlSerializer> serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        /// <summary>
        /// The single stream used for both reading and writing; Stop disposes it, so an instance
        /// serves only until then.
        /// </summary>
        private readonly NamedPipeServerStream server;

        public bool IsConnected { get { return this.server.IsConnected; } }

        public PipeServer(string pipeName)
        {
            // MaxAllowedServerInstances lets several servers share one pipe name, so more than one
            // can wait for clients at once.
            this.server = new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.CurrentUserOnly);
        }

        /// <summary>
        /// Blocks until a client connects; does nothing when one already is.
        /// </summary>
        public void Start()
        {
            if (!this.server.IsConnected)
            {
                this.server.WaitForConnection();
            }
        }

        /// <summary>
        /// Writes <paramref name="obj"/> as XML of its own type (a reply need not be a
        /// <typeparamref name="T"/>) and waits until the client has read it (on Windows: Unix has no drain
        /// wait, nor needs one, since closing its socket drops nothing written).
        /// </summary>
        public void Serialize(object obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            serializerFor(obj.GetType()).Serialize(this.server, obj);
            if (OperatingSystem.IsWindows())
                this.server.WaitForPipeDrain();
        }

        /// <summary>
        /// Reads one <typeparamref name="T"/>. A message that is not a readable
        /// <typeparamref name="T"/> throws <see cref="SerializationException"/>, so the caller can
        /// drop the connection and wait for the next client.
        /// </summary>
        public T Deserialize()
        {
            try
            {
                // XmlSerializer reports malformed XML, or a root element that is not a T, as
                // InvalidOperationException, which the catch below converts.
                return serializerFor(typeof(T)).Deserialize(this.server) as T;
            }
            catch (InvalidOperationException ex)
            {
                throw new SerializationException($"The message on the pipe is not a readable {typeof(T).Name}.", ex);
            }
        }

        public void Disconnect()
        {
            // Leaves the stream open, so Start can wait for another client on the same instance.
            this.server.Disconnect();
        }

        /// <summary>
        /// Drops the client, if any, and releases the pipe.
        /// </summary>
        public void Stop()
        {
            // Disconnect is only called while a client is connected, because it throws when none
            // is.
            if (this.server.IsConnected)
            {
                this.server.Disconnect();
            }
            this.server.Dispose();
        }

        /// <summary>
        /// Under a race, GetOrAdd may build two serializers for a type, but it keeps and returns
        /// only one.
        /// </summary>
        private static XmlSerializer serializerFor(Type type) => serializers.GetOrAdd(type, t => new XmlSerializer(t));
    }
}
