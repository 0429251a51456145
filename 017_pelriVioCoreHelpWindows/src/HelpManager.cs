using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;

namespace pelriVio.Core.Help
{
    /// <summary>
    /// Opens context help topics.
    /// </summary>
    public interface IHelpManager
    {
        void OpenHelpTopic(uint helpId);
    }

    /// <summary>
    /// Opens a topic of the help the product ships beside this assembly: Help/&lt;helpId&gt;.html,
    /// else the help's start page Help/index.html, with the program the system opens HTML with.
    /// </summary>
    [Export(typeof(IHelpManager))]
    public sealed class HelpManager : IHelpManager
    {
        private static readonly string HelpFolder = Path.Combine(Path.GetDirectoryName(typeof(HelpManager).Assembly.Location), "Help");

        public void OpenHelpTopic(uint helpId)
        {
            var topic = Path.Combine(HelpFolder, $"{helpId}.html");
            if (!File.Exists(topic))
                topic = Path.Combine(HelpFolder, "index.html");
            if (!File.Exists(topic))
                throw new FileNotFoundException("The help is not installed.", topic);

            Process.Start(new ProcessStartInfo(topic) { UseShellExecute = true })?.Dispose();
        }
    }
}
