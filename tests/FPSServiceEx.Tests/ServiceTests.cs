/*
 * Tests for the FPS service and its helpers. They drive each part through its public calls and
 * check what comes out. Two tests swap the process-wide console writer for a StringWriter and read
 * the engine's property lines from it, so the assembly attribute turns off parallel test runs. The
 * pipe tests use either the service's own pipe or a private server fed by a raw client.
 */
using Ixtelin.Component.FPSServiceEx;
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Ixtelin.Component.FPSServiceEx.StreamingWrappers;
using Ixtelin.Kel.Model.FPS;
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FPSServiceEx.Tests
{
    public class ServiceTests
    {
        internal static IStreamingWrapper Wrapper(StreamingPlatform platform)
        {
            // The catalog scans the assembly that holds IStreamingWrapper. Single throws if no
            // exported wrapper, or more than one, reports the given platform.
            var container = new CompositionContainer(new AssemblyCatalog(typeof(IStreamingWrapper).Assembly));
            return container.GetExportedValues<IStreamingWrapper>().Single(m => m.Plaform == platform);
        }

        /// <summary>
        /// The engine stand-in prints each property it is given.
        /// </summary>
        internal static StringWriter WatchEngine()
        {
            var engine = new StringWriter();
            // SetOut replaces output for the whole process, so every later Console write lands in
            // this writer until another test swaps it.
            Console.SetOut(engine);
            return engine;
        }

        [Fact]
        public void KeepAspectRatioCommandReachesTheEngineOnlyForABool()
        {
            var engine = WatchEngine();
            FPSService.Instance.Start();
            var client = new NamePipeHelper();
            client.CreateClient(FPSService.PipeName);
            // "enable" is a string, not a bool, so no engine line should come of it. Only the true
            // sent next should reach the engine.
            client.Send("KeepAspectRatio", "enable");
            client.Send("KeepAspectRatio", true);
            // Polls for up to 5000 ms because the pipe delivers the command asynchronously.
            Assert.True(SpinWait.SpinUntil(() => engine.ToString().Contains(@"consoleviewer\keepaspectratio = true"), 5000));
            // Exactly one line mentions keepaspectratio, which shows the string value was dropped.
            Assert.Single(engine.ToString().Split('\n'), m => m.Contains("keepaspectratio"));
            client.Clean();
        }

        [Fact]
        public void PrintLogWritesTheLineToTheLogBesideTheProgram()
        {
            var line = "print-log " + Guid.NewGuid();
            FPSService.Instance.PrintLog(line);
            var log = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FPSServiceEx.log"));
            Assert.Contains(line, log);
        }

        [Fact]
        public async Task PandaTvStreamsToTheGivenRtmpServerThroughTheEngine()
        {
            var panda = Wrapper(StreamingPlatform.PandaTV);
            // With no account set yet, starting fails with Failed_With_NotParameter.
            Assert.Equal(StartStreamingResult.Failed_With_NotParameter, await panda.StartStreamingAsync(new XsplitGame()));
            var account = await panda.SetAccountInfoAsync(new CustomRTMPParameter() { RtmpURL = "rtmp://127.0.0.1/live", StreamKey = "panda-key", ShareURL = "http://127.0.0.1/room" });
            Assert.Equal("Panda.tv", account.Result);

            // Watching starts after the account is set, so only the start and stop output is
            // captured.
            var engine = WatchEngine();
            Assert.Equal(StartStreamingResult.Success, await panda.StartStreamingAsync(new XsplitGame()));
            Assert.True(await panda.StopStreamingAsync());
            Assert.Contains(@"streaming\service-name = custom", engine.ToString());
            Assert.Contains(@"streaming\custom\rtmpurl = rtmp://127.0.0.1/live", engine.ToString());
            Assert.Contains(@"streaming\custom\streamname = panda-key", engine.ToString());
            Assert.Contains(@"streaming\state = start", engine.ToString());
            // EndsWith checks that the stop state is the last line written.
            Assert.EndsWith("streaming\\state = stop" + Environment.NewLine, engine.ToString());
        }

        [Fact]
        public void StreamStringFramesWithABigEndianLengthAndCutsPast65535Bytes()
        {
            var stream = new MemoryStream();
            var message = "KeepAspectRatio)(*&^%$#true";
            // The 27-char message becomes 54 UTF-16 bytes plus a 2-byte header, 56 in all.
            Assert.Equal(message.Length * 2 + 2, new StreamString(stream).WriteString(message));
            // The header is 0 then 54: the high byte comes first.
            Assert.Equal(new byte[] { 0, (byte)(message.Length * 2) }, stream.ToArray().Take(2));
            stream.Position = 0;
            Assert.Equal(message, new StreamString(stream).ReadString());

            stream = new MemoryStream();
            // 40000 chars make 80000 bytes. The header saturates at 255,255 and only 65535 payload
            // bytes are written.
            new StreamString(stream).WriteString(new string('x', 40000));
            Assert.Equal(new byte[] { 255, 255 }, stream.ToArray().Take(2));
            Assert.Equal(2 + 65535, stream.Length);
        }

        [Fact]
        public void ServerSplitsTypeFromJsonOfAMessageThatArrivesInChunks()
        {
            var server = new NamePipeHelper();
            var received = new BlockingCollection<PipeData>();
            server.ReceivePipeData += (sender, e) => received.Add(e);
            server.CreateServer("FPSServiceEx.Tests");
            var client = new NamedPipeClientStream("FPSServiceEx.Tests");
            client.Connect();
            // 30 chars become 60 bytes, so the length fits in the low header byte.
            var message = Encoding.Unicode.GetBytes("Title)(*&^%$#{\"Status\":\"live\"}");
            // The 2-byte header and the first 10 payload bytes make the 12 bytes sent here.
            client.Write(new byte[] { 0, (byte)message.Length }.Concat(message.Take(10)).ToArray(), 0, 12);
            // The pause lets the server read the partial frame alone, so it must wait for the
            // rest.
            Thread.Sleep(200);
            client.Write(message, 10, message.Length - 10);
            PipeData data;
            // Waits up to 5 s for the event handler to deliver the parsed message.
            Assert.True(received.TryTake(out data, 5000));
            Assert.Equal("Title", data.Type);
            Assert.Equal("{\"Status\":\"live\"}", data.DataInfo);
            client.Dispose();
            server.Clean();
        }
    }
}
