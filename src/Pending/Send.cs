// PENDING: minimal declarations, replaced by the real classes.
using System.Collections.Generic;
using System.Windows.Forms;
namespace PhotoSync
{
    public class ServiceData
    {
        public ServiceData() { }
        public ServiceData(ManualDevice device) { manualDevice = device; }
        public ZeroconfService.NetService service { get; set; }
        public string Device { get { return ""; } }
        public string OS { get { return null; } }
        public ManualDevice manualDevice { get; private set; }
        public bool isManual() { return manualDevice != null; }
    }
    public static class ShortcutParser { public static string ResolveShortcut(string lnk) { return lnk; } }
    public class ScanDirectory
    {
        public static string[] allowedExtensions = new string[0];
        public List<string> WalkDirectory(string dir) { return new List<string>(); }
    }
    public class CreateNewAlbum : Form { public string albumname = ""; public CreateNewAlbum(string lastParentDirectory) { } }
    public class CreateNewAlbumTitle : Form { public string albumTitle = ""; public CreateNewAlbumTitle(bool isAlbum, string lastParentDirectory) { } }
}
