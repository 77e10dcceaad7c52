// Stand-in for AutoUpdater of the Autoupdater.NET.Official package, which no registry here serves:
// only the members Bramezo Converter Center calls.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

    public static class AutoUpdater
    {
        /// <summary>
        /// Raised on the thread that called Start once the app-cast is read
        /// </summary>
        public static event CheckForUpdateEventHandler CheckForUpdateEvent;

        /// <summary>
        /// Where the downloaded update runs
        /// </summary>
        public static string InstallationPath { get; set; }

        /// <summary>
        /// Reads the app-cast XML (its version and url elements) in the background
        /// and compares its version with the assembly's, the entry assembly's when null
        /// </summary>
        public static void Start(string appCastUrl, Assembly assembly)
        {
            Version installed = (assembly ?? Assembly.GetEntryAssembly()).GetName().Version;
            SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();

            Task.Run(() =>
            {
                UpdateInfoEventArgs args = ReadAppCast(appCastUrl, installed);
                context.Post(state => CheckForUpdateEvent?.Invoke((UpdateInfoEventArgs)state), args);
            });
        }

        private static UpdateInfoEventArgs ReadAppCast(string appCastUrl, Version installed)
        {
            UpdateInfoEventArgs args = new UpdateInfoEventArgs { InstalledVersion = installed };
            try
            {
                string xml;
                using (WebClient client = new WebClient())
                {
                    xml = client.DownloadString(appCastUrl);
                }

                XDocument document = XDocument.Parse(xml);
                args.CurrentVersion = new Version(document.Descendants("version").First().Value.Trim());
                args.DownloadURL = document.Descendants("url").First().Value.Trim();
                args.IsUpdateAvailable = args.CurrentVersion > installed;
            }
            catch (Exception)
            {
                // no app-cast: no update
            }
            return args;
        }

        /// <summary>
        /// Downloads the update and starts it; false when either fails
        /// </summary>
        public static bool DownloadUpdate(UpdateInfoEventArgs args)
        {
            try
            {
                string fileName = Path.GetFileName(new Uri(args.DownloadURL).LocalPath);
                string path = Path.Combine(Path.GetTempPath(), string.IsNullOrEmpty(fileName) ? "update.exe" : fileName);
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(args.DownloadURL, path);
                }

                Process.Start(new ProcessStartInfo(path)
                {
                    UseShellExecute = true,
                    WorkingDirectory = InstallationPath ?? Environment.CurrentDirectory
                });
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
