/*
 * Each call arrives as one JSON line naming a method, its type arguments and its arguments, and
 * each answer goes back as one JSON line holding either a result or an error message. The
 * constructor starts listening at once. Listen runs on a background thread and gives each accepted
 * client its own background thread running Serve. Serve reads lines until the stream ends or
 * fails. Answer resolves the method on the interface, converts the arguments, invokes the method
 * on the current service object and fills in the answer. Stop closes the listener, which ends
 * Listen.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;

namespace GalsaNia.GameCoreLib.Remoting
{
    // Serves the methods of one service to remote callers over TCP on the loopback address.
    public class RemoteServer
    {
        private readonly Type _interface;
        /// <summary>
        /// Called for every call, so each call goes to whatever object the delegate returns at that
        /// moment.
        /// </summary>
        private readonly Func<object> _service;
        private readonly TcpListener _listener;

        public RemoteServer(Type serviceInterface, Func<object> service, int port)
        {
            _interface = serviceInterface;
            _service = service;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            var thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Name = "RemoteServer " + serviceInterface.Name;
            thread.Start();
        }

        internal void Stop()
        {
            // Only stops accepting new clients; clients that are already connected keep being
            // served on their own threads.
            _listener.Stop();
        }

        private void Listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    // Stop makes this blocking accept throw, and the catches below then end the
                    // thread.
                    client = _listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (InvalidOperationException)
                {
                    // stopped between two clients
                    return;
                }
                var thread = new Thread(() => Serve(client));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (var stream = client.GetStream())
                using (var reader = new StreamReader(stream))
                using (var writer = new StreamWriter(stream))
                {
                    string line;
                    while ((line = ReadLine(reader)) != null)
                    {
                        // The writer is flushed after each answer, so the caller receives it
                        // before sending its next line.
                        writer.WriteLine(JsonSerializer.Serialize(Answer(line), RemoteCall.Options));
                        writer.Flush();
                    }
                }
            }
            catch (IOException)
            {
                // the caller went away before the answer was written
            }
        }

        private static string ReadLine(StreamReader reader)
        {
            try
            {
                return reader.ReadLine();
            }
            catch (IOException)
            {
                return null;
            }
        }

        private RemoteCall Answer(string line)
        {
            var answer = new RemoteCall();
            try
            {
                var call = JsonSerializer.Deserialize<RemoteCall>(line, RemoteCall.Options);
                var arguments = call.Arguments ?? new JsonElement[0];
                // The method is matched by name, type argument names and argument count; missing
                // type arguments or arguments count as empty.
                var method = RemoteCall.Find(_interface, call.Method, call.TypeArguments ?? new string[0], arguments.Length);
                // Each JSON argument is converted to the type of the parameter at the same
                // position.
                var values = method.GetParameters().Select((p, i) => arguments[i].Deserialize(p.ParameterType, RemoteCall.Options)).ToArray();
                var result = method.Invoke(_service(), values);
                // A void method yields null, serialized as object, so the answer holds a JSON
                // null.
                answer.Result = JsonSerializer.SerializeToElement(result, method.ReturnType == typeof(void) ? typeof(object) : method.ReturnType, RemoteCall.Options);
            }
            catch (TargetInvocationException e)
            {
                // Invoke wraps exceptions that the method throws; the caller receives the message
                // of the method's own exception, not the message of the wrapper.
                answer.Error = e.InnerException.Message;
            }
            catch (Exception e)
            {
                // Any other failure, such as bad JSON or a failed lookup or conversion, becomes
                // the error text, and the connection stays open for the next line.
                answer.Error = e.Message;
            }
            return answer;
        }
    }
}
