namespace BrivoLin.Utils {
    using System;
    using System.Windows.Threading;

    /// <summary>
    /// An Execution Timeout to perform
    /// a delayed set of operations after the timeout passes without cancellation.
    /// </summary>
    public class DispatcherTimeout : DispatcherTimer {
        /// <summary>
        /// Protected so instances are made only through Timeout, which wires the tick handler and
        /// starts the timer.
        /// </summary>
        protected DispatcherTimeout(DispatcherPriority priority)
            : base(priority) {
        }

        public Action<DispatcherTimeout> Callback { get; set; }

        /// <summary>
        /// Creates and starts a new timeout
        /// 
        /// To cancel the timeout call Stop()
        /// To retrigger a timeout just create a new one
        /// </summary>
        public static DispatcherTimeout Timeout(DispatcherPriority priority, TimeSpan duration, Action<DispatcherTimeout> callback) {

            var res = new DispatcherTimeout(priority) { Interval = duration, Callback = callback };
            res.Tick += res.HandleTick;
            res.Start();
            return res;
        }

        /// <summary>
        /// Stops and unsubscribes before the callback, so each timeout fires at most once even if
        /// the callback is slow or throws.
        /// </summary>
        private void HandleTick(object sender, EventArgs e) {
            this.Stop();
            this.Tick -= this.HandleTick;

            if (this.Callback != null)
                this.Callback(this);
        }
    }
}
