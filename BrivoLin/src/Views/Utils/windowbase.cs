using BrivoLin.Utils;
using BrivoLin.ViewModels;
using BrivoLin.ViewModels.Interfaces;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;

namespace BrivoLin.Views.Utils
{
    /// <summary>
    /// Each window created inside Welvidor's WPF platform should be derived from this class, or class derived from it in order to fit into platform's
    /// MVVM infrastructure.
    /// To provide a common behavior for all windows Welvidor's window base class includes a callback mechanism that is invoked when the Window is
    /// Loaded and Closed. The view model can be passed to the constructor and receives these callbacks by implementing the IWindowVM interface.
    /// View models implementing IConfirmOnExitVM are asked for confirmation before the window is accepted or cancelled.
    /// </summary>
    public class WindowBase : Window
    {
        public WindowBase() : base()
        {
            Loaded += Window_Loaded;

            // In some cases it's needed to hide a modeless window and then show it again. Eg. when platform's MainWindow is hidden,
            // all of the modeless windows parented to it should be re-shown when it becomes valid again.
            // Here we're monitoring the window's visibility state and raise a callback if needed.
            IsVisibleChanged += OnWindowVisibilityChanged;
            // Only OK gets a command here; ModelessWindowBase replaces it and adds CancelCommand.
            OkCommand = new RelayCommand(param => { OkClicked(); });
        }

        /// <summary>
        /// This constructor will automatically initialize DataContext with supplied view model (viewModel
        /// will be assigned to DataContext property).
        /// </summary>
        /// <param name="viewModel">The view model for this window. Note: This variable shouldn't be null.</param>
        public WindowBase(WindowVM viewModel) : this()
        {
            if (viewModel == null)
            {
                // Only this constructor enforces a non-null view model; the parameterless one
                // leaves DataContext unset.
                throw new ArgumentNullException("viewModel");
            }

            DataContext = viewModel;
        }

        /// <summary>
        /// Used by viewmodels to show foreign windows and bubble results back.
        /// </summary>
        public Func<IntPtr, object, int> ExternalUICallback { get; set; }

        public RelayCommand OkCommand { get; protected set; }

        #region Show external UI
        /// <summary>
        /// We need window to have ShowExternalUI/ExternalUIParam/ExternalUIResult API in order
        /// to successfully bubble external UI requests to the platform.
        /// This is implementation of depedency property being used for this.
        /// </summary>
        public static readonly DependencyProperty ExternalUIParamProperty = DependencyProperty.Register(
            "ExternalUIParam", typeof(object), typeof(WindowBase));
        public Object ExternalUIParam
        {
            get => GetValue(ExternalUIParamProperty);
            set => SetValue(ExternalUIParamProperty, value);
        }

        public static readonly DependencyProperty ShowExternalUIProperty = DependencyProperty.Register(
            "ShowExternalUI", typeof(bool), typeof(WindowBase), new UIPropertyMetadata(false, OnShowExternalUIChanged));

        public static readonly DependencyProperty ExternalUIResultProperty = DependencyProperty.Register(
            "ExternalUIResult", typeof(int), typeof(WindowBase), new UIPropertyMetadata(0));
        public int ExternalUIResult
        {
            get => (int)GetValue(ExternalUIResultProperty); 
            set => SetValue(ExternalUIResultProperty, value);
        }

        public bool ShowExternalUI
        {
            get => (bool)GetValue(ShowExternalUIProperty);
            set => SetValue(ShowExternalUIProperty, value);
        }

        /// <summary>
        /// Delegate for the DependencyPropertyChanged event handler.
        /// Delegate is fired only when flag bubbles from false to true not otherwise.
        /// </summary>
        public static void OnShowExternalUIChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            if(!(s is WindowBase target))
            {
                return;
            }
            bool showExternalNew = (bool)e.NewValue;
            bool showExternalOld = (bool)e.OldValue;
            // Reacts only to a false to true transition, so the reset to false below does not
            // start the callback again.
            if (!showExternalNew || showExternalNew == showExternalOld)
            {
                return;
            }
            if (target.ExternalUICallback != null)
            {
                // The handle is IntPtr.Zero until the window has been shown, and that value is
                // passed on to the callback as the parent.
                IntPtr hparent = new WindowInteropHelper(target).Handle;
                target.ExternalUIResult = target.ExternalUICallback(hparent, target.ExternalUIParam);
                // Reset so a later true raises the callback again; with no callback set the flag
                // stays true and a second true does nothing.
                target.ShowExternalUI = false;
            }
        }
        #endregion

        #region Base class overrides
        protected override void OnClosing(CancelEventArgs e)
        {
            // Unless the dialog was accepted, the view model may veto closing
            if (DialogResult == null || DialogResult == false)
            {
                if (DataContext is IConfirmOnExitVM && !(DataContext as IConfirmOnExitVM).ConfirmOnCancel())
                {
                    // Cancelling here also skips the base Closing event, so Closing handlers see
                    // only closes that go ahead.
                    e.Cancel = true;
                    return;
                }
            }
            RaiseClosingEvent(e);
        }

        /// <summary>
        /// Lets subclasses that replace OnClosing still raise the Window Closing event without
        /// running this class's check.
        /// </summary>
        protected void RaiseClosingEvent(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            if (DataContext is IWindowVM)
            {
                (DataContext as IWindowVM).OnWindowClosed(DialogResult ?? false);
            }
            base.OnClosed(e);
        }

        protected void Window_Loaded(object sender, RoutedEventArgs e)
        {
            OnLoaded();
        }

        /// <summary>
        /// Override this method when you need to run additional procedures when your window is loaded into screen.
        /// </summary>
        protected virtual void OnLoaded()
        {
            if (DataContext is IWindowVM)
            {
                (DataContext as IWindowVM).OnWindowLoaded();
            }
        }
        #endregion

        #region Button click events handlers
        /// <summary>
        /// OK button clicked. OkClicked() virtual method called to handle standard routine.
        /// </summary>
        protected void OnOkButton_Click(object sender, RoutedEventArgs e)
        {
            OkClicked();
        }

        /// <summary>
        /// Virtual method called to finalize dialog by pressing OK button. Default implementation suits most the needs.
        /// </summary>
        protected virtual void OkClicked()
        {
            if (DataContext is IConfirmOnExitVM && !(DataContext as IConfirmOnExitVM).ConfirmOnOK())
            {
                return;
            }
            // Setting DialogResult throws unless the window was opened with ShowDialog; modeless
            // windows override this method.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Cancel button clicked. CancelClicked() virtual method called to handle standard routine.
        /// </summary>
        protected void OnCancelButton_Click(object sender, RoutedEventArgs e)
        {
            CancelClicked();
        }

        /// <summary>
        /// Hide button clicked on modeless window. The window is hidden, not closed.
        /// </summary>
        protected void OnHideButton_Click(object sender, RoutedEventArgs e)
        {            
            Hide();
        }

        /// <summary>
        /// Virtual method called to finalize dialog by pressing Cancel button. Default implementation suits most the needs.
        /// </summary>
        protected virtual void CancelClicked()
        {
            if (DataContext is IConfirmOnExitVM && !(DataContext as IConfirmOnExitVM).ConfirmOnCancel())
            {
                return;
            }
            // Same ShowDialog requirement as OkClicked. The view model is asked ConfirmOnCancel
            // here and again in OnClosing, because DialogResult is false.
            DialogResult = false;
            Close();
        }
        #endregion

        protected void OnWindowVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(DataContext is IModelessWindowVM)
            {
                // Hidden and Collapsed both count as not visible.
                var visibility = (Visibility)(sender as Window).Visibility;
                bool isVisible = false;
                if(visibility == Visibility.Visible)
                {
                    isVisible = true;
                }
                (DataContext as IModelessWindowVM).OnWindowVisibilityChanged(isVisible);
            }
        }
    }
}
