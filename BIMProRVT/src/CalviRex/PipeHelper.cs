/*
 * Sends or receives one message over a named pipe, starting a fresh PipeServer and stopping it
 * afterward.
 */
using IxviDex.Entities;

namespace CalviRex
{
	public static class PipeHelper
	{
		public static void Serialize<T>(this T response, string pipeName = null) 
			where T : ResponseMessage
		{
			// The default name uses the runtime type, so a StatusResponse sent as T gets
			// StatusResponsePipe.
			PipeServer<T> pipeServer = new PipeServer<T>($"{pipeName ?? response.GetType().Name + "Pipe"}");
			pipeServer.Start();
			pipeServer.Serialize(response);
			pipeServer.Stop();
		}

		public static T Deserialize<T>(string pipeName = null) where T : class
		{
			PipeServer<T> pipeServer = new PipeServer<T>($"{pipeName ?? typeof(T).Name + "Pipe"}");
			pipeServer.Start();
			T message = pipeServer.Deserialize();
			pipeServer.Stop();

			return message;
		}
	}
}
