// Stand-in for the remote application server: answers the IAppServerService contract on the wire
// that ServiceWrapper's channel speaks (net.tcp message framing, duplex, binary encoding with a
// session, no security). It keeps what sessions share: the providers' rows and params, and a log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using RemoteAppServer.ServiceReference;

namespace AppServerStandIn
{
    public class StandInServer
    {
        private static readonly string ContractNamespace = typeof(IAppServerService).GetCustomAttribute<ServiceContractAttribute>().Namespace;
        private readonly TcpListener listener;
        private readonly List<TcpClient> connections = new List<TcpClient>();
        private readonly BufferManager buffers = BufferManager.CreateBufferManager(0, int.MaxValue);
        public readonly Dictionary<string, List<object>> Rows = new Dictionary<string, List<object>>();
        public readonly Dictionary<string, object> Params = new Dictionary<string, object>();
        public readonly List<string> Log = new List<string>();
        /// <summary>Milliseconds that the next reply is held after its call has run.</summary>
        public int ReplyDelay;

        public StandInServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (connections)
            {
                connections.ForEach(connection => connection.Close());
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient connection = listener.AcceptTcpClient();
                    lock (connections)
                    {
                        connections.Add(connection);
                    }
                    new Thread(() => Serve(connection)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient connection)
        {
            try
            {
                Stream stream = connection.GetStream();
                // Preamble: version, mode, via, known encoding, until the preamble end record.
                for (int record = ReadByte(stream); record != 0x0C; record = ReadByte(stream))
                {
                    // Every record other than version (two bytes) and via (a sized string) is read
                    // as one byte long. A full net.tcp listener also accepts records with longer
                    // bodies, such as an upgrade request.
                    stream.ReadExactly(new byte[record == 0x00 ? 2 : record == 0x02 ? ReadSize(stream) : 1]);
                }
                stream.WriteByte(0x0B);
                MessageEncoder encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
                StandInSession session = new StandInSession(this);
                // Any record other than a sized envelope, including the end record, stops serving,
                // and an end record is sent back. A full net.tcp listener would answer an
                // unexpected record with a fault record instead.
                while (ReadByte(stream) == 0x06)
                {
                    int size = ReadSize(stream);
                    byte[] envelope = buffers.TakeBuffer(size);
                    stream.ReadExactly(envelope, 0, size);
                    Message reply = Dispatch(session, encoder.ReadMessage(new ArraySegment<byte>(envelope, 0, size), buffers));
                    ArraySegment<byte> written = encoder.WriteMessage(reply, int.MaxValue, buffers);
                    stream.WriteByte(0x06);
                    for (uint rest = (uint)written.Count; ; rest >>= 7)
                    {
                        stream.WriteByte((byte)(rest < 0x80 ? rest : (rest & 0x7F) | 0x80));
                        if (rest < 0x80) break;
                    }
                    stream.Write(written.Array, written.Offset, written.Count);
                    buffers.ReturnBuffer(written.Array);
                }
                stream.WriteByte(0x07);
            }
            catch (Exception exception) when (exception is IOException || exception is ObjectDisposedException)
            {
                // The client went away or the stand-in was stopped.
            }
            finally
            {
                connection.Close();
            }
        }

        private Message Dispatch(StandInSession session, Message request)
        {
            string action = request.Headers.Action;
            MethodInfo method = typeof(IAppServerService).GetMethods().Single(m => m.GetCustomAttribute<OperationContractAttribute>().Action == action);
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            XmlDictionaryReader reader = request.GetReaderAtBodyContents();
            reader.ReadStartElement(method.Name, ContractNamespace);
            for (int i = 0; i < parameters.Length; i++)
            {
                if (!parameters[i].IsOut)
                {
                    args[i] = Serializer(parameters[i].ParameterType, parameters[i].Name).ReadObject(reader);
                }
            }
            Record("[" + session.User + "] " + method.Name + "(" + string.Join(", ", args.Where((arg, i) => !parameters[i].IsOut).Select(Describe)) + ")");
            Message reply;
            try
            {
                if (session.User == null && method.Name != nameof(IAppServerService.ProgramLogin))
                {
                    throw new InvalidOperationException("Sign in first: call ProgramLogin before " + method.Name);
                }
                object result = method.Invoke(session, args);
                Thread.Sleep(Interlocked.Exchange(ref ReplyDelay, 0));
                reply = Message.CreateMessage(request.Version, action + "Response", new ReplyWriter(method, result, args));
            }
            catch (Exception exception)
            {
                string reason = (exception as TargetInvocationException)?.InnerException.Message ?? exception.Message;
                reply = Message.CreateMessage(request.Version, new FaultCode("Receiver"), reason, "http://www.w3.org/2005/08/addressing/soap/fault");
            }
            reply.Headers.RelatesTo = request.Headers.MessageId;
            return reply;
        }

        private void Record(string line)
        {
            lock (Log)
            {
                Log.Add(line);
            }
            Console.WriteLine(line);
        }

        private static string Describe(object value)
        {
            return value is object[] items ? "{" + string.Join(", ", items.Select(Describe)) + "}" : value?.ToString() ?? "null";
        }

        private static DataContractSerializer Serializer(Type type, string name)
        {
            return new DataContractSerializer(type.IsByRef ? type.GetElementType() : type, name, ContractNamespace, new[] { typeof(object[]) });
        }

        private static int ReadByte(Stream stream)
        {
            int value = stream.ReadByte();
            return value < 0 ? throw new EndOfStreamException() : value;
        }

        private static int ReadSize(Stream stream)
        {
            int size = 0;
            for (int shift = 0, next = 0x80; (next & 0x80) != 0; shift += 7)
            {
                next = ReadByte(stream);
                size |= (next & 0x7F) << shift;
            }
            return size;
        }

        /// <summary>Writes {Operation}Response: the result, then each ref and out parameter.</summary>
        private class ReplyWriter : BodyWriter
        {
            private readonly MethodInfo method;
            private readonly object result;
            private readonly object[] args;

            public ReplyWriter(MethodInfo method, object result, object[] args) : base(true)
            {
                this.method = method;
                this.result = result;
                this.args = args;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(method.Name + "Response", ContractNamespace);
                if (method.ReturnType != typeof(void))
                {
                    Serializer(method.ReturnType, method.Name + "Result").WriteObject(writer, result);
                }
                ParameterInfo[] parameters = method.GetParameters();
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].ParameterType.IsByRef)
                    {
                        Serializer(parameters[i].ParameterType, parameters[i].Name).WriteObject(writer, args[i]);
                    }
                }
                writer.WriteEndElement();
            }
        }
    }
}
