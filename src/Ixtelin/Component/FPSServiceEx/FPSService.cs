/*
 * A single process-wide service that answers commands over a named pipe. Start must run first: it
 * fills handlers by composing this assembly's exported IHandler parts through MEF, then opens the
 * pipe server named PipeName. Each incoming message goes to the handler whose Command equals its
 * type, and any non-null result is sent back under that same type. The class also sets an engine
 * property, reads the selected account from the settings file, and writes the debug log.
 * LastGameTitleInfo is shared state that other code sets and reads.
 */
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Component.FPSServiceEx.Service;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx
{
    public class FPSService
    {
        public const string PipeName = "FPSServiceEx";

        public static FPSService Instance { get; } = new FPSService();

        private readonly Logger logger = new LoggerDomainWrapper().IntitlizeDebugLog("FPSServiceEx");
        private NamePipeHelper pipeHelper;

        /// <summary>
        /// This stays null until ComposeParts runs in Start. Only parts exported as IHandler appear
        /// here, and with none every message is dropped.
        /// </summary>
        [ImportMany]
        private IEnumerable<IHandler> handlers = null;

        public GameTitleInfo LastGameTitleInfo { get; set; }

        private FPSService()
        {
        }

        public void Start()
        {
            new CompositionContainer(new AssemblyCatalog(typeof(FPSService).Assembly)).ComposeParts(this);
            pipeHelper = new NamePipeHelper();
            pipeHelper.ReceivePipeData += PipeHelper_ReceivePipeData;
            pipeHelper.CreateServer(PipeName);
            PrintLog("FPSServiceEx started");
        }

        /// <summary>
        /// The wire carries no pid, so every command runs with pid 0; a type that no handler takes is dropped.
        /// </summary>
        private async void PipeHelper_ReceivePipeData(object sender, PipeData e)
        {
            // If two handlers share a Command, the first one in the composed sequence takes the
            // message.
            var handler = handlers.FirstOrDefault(m => m.Command == e.Type);
            if (handler == null) return;
            // BaseHandler gives null when its work throws, so a failed command sends no reply at
            // all.
            var result = await handler.ExecuteAsync(0, e.DataInfo);
            if (result != null)
                pipeHelper.Send(e.Type, result);
        }

        public Task KeepAspectRatioAsync(bool isEnable)
        {
            // bool.ToString gives "True" or "False", so it is lowered to the "true" or "false"
            // that the engine property is given.
            return XSplitGameCasterEx.Instance.SetGamecasterProperty(@"consoleviewer\keepaspectratio", isEnable.ToString().ToLower());
        }

        public Task<StreamingAccount> GetSelectedStreamingAccount()
        {
            // The settings file is read and parsed on a pool thread. The result is null when the
            // file is missing or no account is selected.
            return Task.Run(() => FPSConfigManager.GetSelectedStreamingAccount());
        }

        public void PrintLog(string message)
        {
            if (logger != null)
                logger.WriteLog(message);
        }
    }
}
