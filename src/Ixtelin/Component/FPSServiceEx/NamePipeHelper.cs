/*
 * Exchanges typed messages over a named pipe in either a server or a client role, with
 * StreamString framing each message as a two-byte big-endian length followed by UTF-16 bytes. Send
 * joins the type and the JSON form of the data with a fixed separator and writes one frame to
 * whichever pipe exists. The server waits on a background task for one client, then reads frames
 * in a loop, splits each into type and payload, and raises ReceivePipeData. The client only
 * connects and sends. Clean stops that loop and disposes both pipes so that a new server or client
 * can be created.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx
{
    public class NamePipeHelper
    {
        private NamedPipeServerStream pipeServer = null;
        private NamedPipeClientStream pipeClient = null;
        private StreamString ss = null;
        private bool isRunning = false;
        /// <summary>
        /// The receiver keeps only the first two pieces after splitting on this marker, so if it
        /// also appears inside the JSON, the text after that occurrence is dropped.
        /// </summary>
        const string constSeparator = ")(*&^%$#";

        public event EventHandler<PipeData> ReceivePipeData;
        //
        // Summary:
        //     Raises the ReceivePipeData event.
        //
        // Parameters:
        //   e:
        //     Arguments of event which is raised.
        private void RaiseReceivePipeData(PipeData e)
        {
            // Copying the delegate first keeps an unsubscribe on another thread from leaving it
            // null between the check and the call.
            var handler = ReceivePipeData;
            if (handler == null) return;
            handler(this, e);
        }



        /// <summary>
        /// namePipeNameServer
        /// </summary>
        /// <param name="pipeName"></param>
        public Task CreateServerAsync(string pipeName)
        {
            // CreateServer returns as soon as the pipe object exists, so this task completes
            // before any client connects.
            return Task.Run(() =>
            {
                CreateServer(pipeName);
            });
        }

        /// <summary>
        /// 创建server
        /// </summary>
        /// <param name="pipeName"></param>
        public void CreateServer(string pipeName)
        {
            // A second call is ignored until Clean sets the field back to null.
            if (pipeServer != null) return;
            pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.InOut);
            Task.Run(() =>
            {
                // Blocks the background task until one client connects; this pipe serves only that
                // client.
                pipeServer.WaitForConnection();

                isRunning = true;
                ss = new StreamString(pipeServer);
                // The flag is checked only between messages, so clearing it doesn't interrupt a
                // read that is already waiting.
                while (isRunning)
                {
                    try
                    {
                        // Blocks until a whole frame arrives; when the stream ends, the read
                        // throws and the outer catch ends the loop.
                        string strReceive = ss.ReadString();

                        // For example, "Status)(*&^%$#{\"a\":1}" splits into "Status" and
                        // "{\"a\":1}". Because empty entries are removed, an empty type shifts the
                        // JSON into Type.
                        string[] datas = strReceive.Split(new string[] { constSeparator },
                            StringSplitOptions.RemoveEmptyEntries);
                        // A message that is empty or consists only of separators gives no entries
                        // and is skipped.
                        if (datas == null || datas.Length < 1) continue;
                        var tmp = new PipeData()
                        {
                            Type = datas[0],
                            DataInfo = datas.Length > 1 ? datas[1] : null
                        };
                        try
                        {
                            // Handlers run on the reading task, so a slow handler delays reading
                            // of the next message.
                            RaiseReceivePipeData(tmp);
                        }
                        catch (Exception e)
                        {
                            // A handler that throws loses only its own message.
                        }
                    }
                    catch (Exception e)
                    {
                        // A read exception stops receiving for good; the pipe is not re-listened.
                        break;
                    }
                }

            });
        }

        public Task CreateClientAsync(string pipeName)
        {
            return Task.Run(() =>
            {
                CreateClient(pipeName);
            });
        }

        public void CreateClient(string pipeName)
        {
            if (pipeClient != null) return;
            // "." means the local machine; the server is allowed to impersonate this client's
            // identity.
            pipeClient = new NamedPipeClientStream(".",
               pipeName, PipeDirection.InOut, PipeOptions.None, TokenImpersonationLevel.Impersonation);

            ss = new StreamString(pipeClient);
            // Waits with no timeout until a server with this name accepts the connection.
            pipeClient.Connect();
        }

        public Task SendAsync(string type, object data)
        {
            return Task.Run(() =>
            {
                Send(type, data);
            });
        }
        public void Send(string type, object data)
        {
            try
            {
                // If both pipes exist, the server's stream is used.
                if (ss == null)
                {
                    if (pipeServer != null) ss = new StreamString(pipeServer);
                    else if (pipeClient != null) ss = new StreamString(pipeClient);
                }
                // When nothing is connected, the message is dropped silently rather than queued.
                if (ss == null || (pipeClient != null && !pipeClient.IsConnected)
                    || (pipeServer != null && !pipeServer.IsConnected)) return;

                //数据编码发送
                string json = JsonHelper.JsonSerialize(data);
                string strTmp = $"{type}{NamePipeHelper.constSeparator}{json}";//分隔符
                // Write errors such as a broken pipe are swallowed by the catch below, so the
                // caller never learns of a failure.
                ss.WriteString(strTmp);
            }
            catch (Exception e)
            {
            }

        }

        public void Clean()
        {
            isRunning = false;
            if (pipeServer != null)
            {
                pipeServer.Dispose();
                // Nulling the fields lets a later CreateServer or CreateClient build fresh pipes.
                pipeServer = null;
            }

            if (pipeClient != null)
            {
                pipeClient.Dispose();
                pipeClient = null;
            }
        }
    }

    /// <summary>
    /// 定义双向流字符串读写
    /// </summary>
    public class StreamString
    {
        private Stream ioStream;
        /// <summary>
        /// UnicodeEncoding produces UTF-16 little-endian bytes with no byte order mark, two bytes
        /// for each ordinary character.
        /// </summary>
        private UnicodeEncoding streamEncoding;

        public StreamString(Stream ioStream)
        {
            this.ioStream = ioStream;
            streamEncoding = new UnicodeEncoding();
        }

        public string ReadString()
        {
            // The length header is big-endian: bytes 1 and 44 give 1*256 + 44 = 300.
            int len = ioStream.ReadByte() * 256;
            len += ioStream.ReadByte();
            var inBuffer = new byte[len];
            // A message may arrive in several chunks, so read until all len bytes are in.
            for (int read = 0, count; read < len; read += count)
                if ((count = ioStream.Read(inBuffer, read, len - read)) == 0) throw new EndOfStreamException();

            return streamEncoding.GetString(inBuffer);
        }

        public int WriteString(string outString)
        {
            byte[] outBuffer = streamEncoding.GetBytes(outString);
            int len = outBuffer.Length;
            // Longer payloads are cut to 65535 bytes, so the reader receives only that prefix.
            if (len > UInt16.MaxValue)
            {
                len = UInt16.MaxValue;
            }

            // A length of 300 is written as 300/256 = 1 followed by 300&255 = 44, which matches
            // the order ReadString expects.
            ioStream.WriteByte((byte)(len / 256));
            ioStream.WriteByte((byte)(len & 255));
            ioStream.Write(outBuffer, 0, len);
            // Flushing pushes the whole frame to the pipe now, so the reader isn't left waiting on
            // buffered bytes.
            ioStream.Flush();

            return outBuffer.Length + 2;
        }
    }
}
