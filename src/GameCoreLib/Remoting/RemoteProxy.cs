/*
 * Turns calls on an interface into JSON lines over a TCP connection, and turns the answers back
 * into return values or exceptions. Create connects, builds a DispatchProxy for T and gives it a
 * reader and writer on the socket's stream. Every interface call then lands in Invoke, which sends
 * one RemoteCall line and reads one line back. The lock on the client keeps each write together
 * with its read, so calls from different threads don't take each other's answers.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;

namespace GalsaNia.GameCoreLib.Remoting
{
    // Stands for a service served by a RemoteServer elsewhere: each call goes over the connection made on creation.
    public class RemoteProxy : DispatchProxy
    {
        private TcpClient _client;
        private StreamReader _reader;
        private StreamWriter _writer;

        public static T Create<T>(string host, int port)
        {
            var client = new TcpClient();
            client.Connect(host, port);
            var proxy = DispatchProxy.Create<T, RemoteProxy>();
            var self = (RemoteProxy)(object)proxy;
            self._client = client;
            self._reader = new StreamReader(client.GetStream());
            self._writer = new StreamWriter(client.GetStream());
            return proxy;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            var parameters = targetMethod.GetParameters();
            // Each argument is serialized with its declared parameter type rather than its runtime
            // type. A null args array, as for a parameterless method, becomes no arguments.
            var call = new RemoteCall
            {
                Method = targetMethod.Name,
                TypeArguments = targetMethod.GetGenericArguments().Select(t => t.FullName).ToArray(),
                Arguments = (args ?? new object[0]).Select((a, i) => JsonSerializer.SerializeToElement(a, parameters[i].ParameterType, RemoteCall.Options)).ToArray()
            };
            string line;
            lock (_client)
            {
                _writer.WriteLine(JsonSerializer.Serialize(call, RemoteCall.Options));
                _writer.Flush();
                line = _reader.ReadLine();
            }
            if (line == null)
            {
                throw new IOException("The remote server closed the connection");
            }
            var answer = JsonSerializer.Deserialize<RemoteCall>(line, RemoteCall.Options);
            if (answer.Error != null)
            {
                throw new InvalidOperationException(answer.Error);
            }
            // A void method returns null without looking at Result; any other method has Result
            // deserialized to its declared return type.
            return targetMethod.ReturnType == typeof(void) ? null : answer.Result.Value.Deserialize(targetMethod.ReturnType, RemoteCall.Options);
        }
    }
}
