// PENDING: minimal declarations, replaced by the working stand-in.
using System.Drawing;
namespace AppLimit.NetSparkle
{
    public class NetSparkleConfiguration { }
    public class NetSparkleAppCastItem { }
    public class Sparkle
    {
        public Sparkle(string appcastUrl) { }
        public bool ShowDiagnosticWindow { get; set; }
        public Icon ApplicationWindowIcon { get; set; }
        public Image ApplicationIcon { get; set; }
        public void StartLoop(bool doInitialCheck, bool forceInitialCheck) { }
        public NetSparkleConfiguration GetApplicationConfig() { return null; }
        public bool IsUpdateRequired(NetSparkleConfiguration config, out NetSparkleAppCastItem latestVersion) { latestVersion = null; return false; }
        public void ShowUpdateNeededUI(NetSparkleAppCastItem item) { }
    }
}
