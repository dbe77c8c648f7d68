// PENDING: minimal declarations, replaced by the real classes.
namespace PhotoSync
{
    public class BonjourServiceDetector
    {
        public void DoWork() { }
        public void RequestStop() { }
    }
}
