using BrivoLin.Views.Interfaces;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace BrivoLin.Views.Utils
{
    /// <summary>
    /// Static class with set of attached properties and (if necessary) related event handlers
    /// Attached dependency properties below are used to notify handlers when the mouse enters or leaves WPF Controls
    /// </summary>
    public class WindowExtenders
    {
        public static void SetMouseEnterLeaveHandler(DependencyObject element, IEnterLeaveHandler value)
        {
            element.SetValue(MouseEnterLeaveHandlerProperty, value);
        }
        public static IEnterLeaveHandler GetMouseEnterLeaveHandler(DependencyObject element)
        {
            return (IEnterLeaveHandler)element.GetValue(MouseEnterLeaveHandlerProperty);
        }
        // Using a DependencyProperty as the backing store for MouseEnterLeaveHandler.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MouseEnterLeaveHandlerProperty =
            DependencyProperty.RegisterAttached("MouseEnterLeaveHandler", typeof(IEnterLeaveHandler), typeof(WindowExtenders), new PropertyMetadata(null, OnMouseEnterLeaveHandlerChanged));

        private static void OnMouseEnterLeaveHandlerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement fwe = d as FrameworkElement;
            IEnterLeaveHandler handler = e.NewValue as IEnterLeaveHandler;
            if (fwe == null || handler == null)
            {
                return;
            }
            DispatcherTimer timer = null;

            fwe.MouseEnter += (object sender, MouseEventArgs args) =>
            {
                // A re-entry within the leave delay cancels the pending OnLeave, so a quick
                // out-and-in raises no leave notification.
                if (timer != null && timer.IsEnabled)
                {
                    timer.Stop();
                }
                // Focus is taken on every enter, which may take focus from another control.
                fwe.Focus();
                handler.OnEnter(fwe.DataContext);
            };
            fwe.MouseLeave += (object sender, MouseEventArgs args) =>
            {
                // The timer variable is captured by the closures and passed by ref, so the enter
                // and deactivate handlers see the newest timer.
                StartLeaveTimer(ref timer, fwe, handler);
            };
            Window wnd = d as Window;
            if (wnd != null)
            {
                wnd.Deactivated += (object sender, EventArgs args) =>
                {
                    // When the window loses activation a pending leave is dropped, so OnLeave is
                    // not sent.
                    if(timer == null ? false : timer.IsEnabled)
                    {
                        timer.Stop();
                    }
                };
            }
        }

        // Leave delay necessary when 'moving' from underlying element to this element - in that case you can experiment with sizes when
        // 'parent' element border is close to element where you actually are. This helps a bit.
        private static int leaveDelayms = 300;
        private static void StartLeaveTimer(ref DispatcherTimer timer, FrameworkElement element, IEnterLeaveHandler handler)
        {
            if(timer == null ? false : timer.IsEnabled)
            {
                timer.Stop();
            }
            // A new timer is made on each leave. With a 300 ms delay, leaving and re-entering
            // within 300 ms stops it before it fires.
            var leaveTimer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 0, 0, leaveDelayms)
            };
            leaveTimer.Tick += (object sender, EventArgs args) =>
            {
                leaveTimer.Stop();
                // A second check that the pointer has not come back while hit testing lagged.
                if (element.IsMouseOver)
                {
                    return;
                }
                Point mousePos = Mouse.GetPosition(element);
                // Bounds are in the element's own coordinates, so a point from 0 to ActualWidth by
                // 0 to ActualHeight counts as inside.
                var elementbounds = new Rect(0,0,element.ActualWidth,element.ActualHeight);
                if(elementbounds.Contains(mousePos))
                {
                    return;
                }
                handler.OnLeave(element.DataContext);
            };
            timer = leaveTimer;
            leaveTimer.Start();
        }
    }
}
