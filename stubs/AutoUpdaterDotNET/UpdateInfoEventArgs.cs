// Stand-in for UpdateInfoEventArgs of the Autoupdater.NET.Official package, which no registry here serves.
using System;

namespace AutoUpdaterDotNET
{
    public class UpdateInfoEventArgs : EventArgs
    {
        public bool IsUpdateAvailable { get; set; }

        public Version InstalledVersion { get; set; }

        public Version CurrentVersion { get; set; }

        public string DownloadURL { get; set; }
    }
}
