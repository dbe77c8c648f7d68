namespace PhotoSync
{
    /// <summary>
    /// A System.Timers.Timer that, with AutoStart set, raises its first Elapsed at once on Start
    /// instead of after the first Interval; the ticks after it come at the Interval as usual.
    /// </summary>
    public class EagerTimer : System.Timers.Timer
    {
        private System.Timers.ElapsedEventHandler handlers;

        public bool AutoStart { get; set; }

        public new event System.Timers.ElapsedEventHandler Elapsed
        {
            add { handlers += value; base.Elapsed += value; }
            remove { handlers -= value; base.Elapsed -= value; }
        }

        public new void Start()
        {
            System.Timers.ElapsedEventHandler first = handlers;
            if (AutoStart && first != null)
            {
                // ElapsedEventArgs has no public constructor; the handlers do not read it.
                System.Threading.ThreadPool.QueueUserWorkItem(state => first(this, null));
            }
            base.Start();
        }
    }

    public delegate void AutotransferCompletedDelegate(bool result);
}
