using System;
using System.IO.Pipes;
using System.Runtime.Serialization;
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
            var formatter = new BinaryFormatter { Binder = new RestrictedBinder(typeof(T)) };
            return formatter.Deserialize(client) as T;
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

        private sealed class RestrictedBinder : SerializationBinder
        {
            private readonly Type expected;

            public RestrictedBinder(Type expected)
            {
                this.expected = expected;
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Type not permitted: " + typeName);
                }
                return type;
            }

            private bool IsAllowed(Type type)
            {
                if (type.IsArray) return IsAllowed(type.GetElementType());
                bool ownAssembly = type.Assembly == expected.Assembly && expected.Assembly != typeof(object).Assembly;
                if (type.IsGenericType)
                {
                    Type definition = type.GetGenericTypeDefinition();
                    if (!ownAssembly && definition != typeof(System.Collections.Generic.List<>) && definition != typeof(Nullable<>)) return false;
                    foreach (Type argument in type.GetGenericArguments())
                    {
                        if (!IsAllowed(argument)) return false;
                    }
                    return true;
                }
                return type == expected || ownAssembly || type.IsPrimitive || type.IsEnum
                    || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                    || type == typeof(TimeSpan) || type == typeof(Guid);
            }
        }
        #endregion
    }
}
