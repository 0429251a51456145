using System.ComponentModel.Composition;
using Autodesk.Revit.UI;
using pelriVio.Core.Common.Serialization;
using pelriVio.Revit.Framework;

namespace pelriVio.Revit.CadConnector
{
    /// <summary>
    /// The commands the CAD program can send, and the entry its requests reach.
    /// </summary>
    public static class CmdHandler
    {
        public delegate ProNode WrapperCallback(UIApplication uiApp, ProNode request);

        private static readonly Dictionary<string, WrapperCallback> callbacks_ = new();

        public static void defWrapperCallback(string key, WrapperCallback callback)
        {
            lock (callbacks_)
                callbacks_[key] = callback;
        }

        /// <summary>
        /// Runs the command; false, with no result, when no command of that name is defined.
        /// </summary>
        public static bool callWrapper(UIApplication uiApp, string key, ProNode request, out ProNode result)
        {
            WrapperCallback callback;
            lock (callbacks_)
                callbacks_.TryGetValue(key, out callback);

            result = callback?.Invoke(uiApp, request);
            return callback != null;
        }

        /// <summary>
        /// A request of the CAD program, on Revit's thread: the buffer holds the command name and
        /// the request node, and receives a status (1 when the command answered, else 0) and the
        /// answer node. The answer must fit the buffer's size in bytes.
        /// </summary>
        public static unsafe bool ProcessRequest(UIApplication uiApp, byte* buffer, int size)
        {
            var reader = new ParBuff(buffer);
            var command = reader.getString();
            var request = reader.getProNode() ?? new ProNode(string.Empty);

            callWrapper(uiApp, command, request, out var answer);
            var text = answer?.ToString(false, 0) ?? string.Empty;
            if (4 + 2 * (text.Length + 1) > size)
                throw new ArgumentException($"The answer to {command} does not fit the request buffer.", nameof(size));

            var writer = new ParBuff(buffer);
            writer.setUint(answer != null ? 1u : 0u);
            if (answer != null)
                writer.setProNode(answer);
            else
                *(char*)(buffer + 4) = '\0';
            return answer != null;
        }
    }

    /// <summary>
    /// Defines the connector's commands when the add-in starts.
    /// </summary>
    [Export(typeof(IExtensionModuleController))]
    internal class ModuleController : IExtensionModuleController
    {
        public Result OnStartup(UIControlledApplication application)
        {
            CommandHandlers.Register();
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application) => Result.Succeeded;
    }
}
