/*
 * Shows a view model as a modal ModalWindow through bindings. When IsOpen turns true, Show builds
 * a window owned by the enclosing window, passes it this control's DataContext and dialog
 * settings, and blocks in ShowDialog. When IsOpen turns false, Close shuts that window. If the
 * user closes the window directly, OnWindowClosing runs CloseCommand instead, and the
 * internalClose and externalClose flags keep the two close paths from calling back into each
 * other.
 */
using BrivoLin.Views.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BrivoLin.Utils
{
    public class ModalDialogManager : Control
    {
        public ModalDialogManager() => this.Loaded += this.OnManagerLoaded;

        private void OnManagerLoaded(object sender, RoutedEventArgs eventArgs)
        {
            // Unsubscribing first makes the host-window hookup run only once, even if Loaded fires
            // again.
            this.Loaded -= this.OnManagerLoaded;
            var hostWindow = StaticDialogUtils.FindVisualParent<Window>(this);
            // When the host window closes, the DataContext is cleared so this control stops
            // holding the view model.
            if (hostWindow != null)
                hostWindow.Closed += (s, e) => this.DataContext = null;
        }

        public ICommand CloseCommand
        {
            get => (ICommand)GetValue(CloseCommandProperty);
            set => SetValue(CloseCommandProperty, value);
        }

        public static readonly DependencyProperty CloseCommandProperty =
            DependencyProperty.Register("CloseCommand", typeof(ICommand), typeof(ModalDialogManager), new UIPropertyMetadata(null));

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(ModalDialogManager), new UIPropertyMetadata(false, IsOpenChanged));

        /// <summary>
        /// Runs inside the SetValue that changed IsOpen. Show blocks in ShowDialog, so setting
        /// IsOpen to true does not return until the dialog has closed.
        /// </summary>
        public static void IsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var winManager = d as ModalDialogManager;
            if ((bool)e.NewValue)
                winManager.Show();
            else
                winManager.Close();
        }

        /// <summary>
        /// DialogHeight, DialogWidth and DialogResizeMode have no metadata, so they default to 0.0,
        /// 0.0 and ResizeMode.NoResize.
        /// </summary>
        public double DialogHeight
        {
            get => (double)GetValue(DialogHeightProperty);
            set => SetValue(DialogHeightProperty, value);
        }

        public static readonly DependencyProperty DialogHeightProperty =
            DependencyProperty.Register("DialogHeight", typeof(double), typeof(ModalDialogManager));

        public double DialogWidth
        {
            get => (double)GetValue(DialogWidthProperty);
            set => SetValue(DialogWidthProperty, value);
        }

        public static readonly DependencyProperty DialogWidthProperty =
            DependencyProperty.Register("DialogWidth", typeof(double), typeof(ModalDialogManager));

        public ResizeMode DialogResizeMode
        {
            get => (ResizeMode)GetValue(DialogResizeModeProperty);
            set => SetValue(DialogResizeModeProperty, value);
        }

        public static readonly DependencyProperty DialogResizeModeProperty =
            DependencyProperty.Register("DialogResizeMode", typeof(ResizeMode), typeof(ModalDialogManager));

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ModalDialogManager), new UIPropertyMetadata(null));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ModalDialogManager), new UIPropertyMetadata(null));

        /// <summary>
        /// Plain CLR property, not bindable; Show copies it to each new window.
        /// </summary>
        public Func<IntPtr, object, int> ExternalUICallback { get; set; }

        /// <summary>
        /// The dialog currently shown, or null when none is open.
        /// </summary>
        private Window window;
        /// <summary>
        /// internalClose marks a close started by Close; externalClose marks one started by the
        /// user while CloseCommand runs.
        /// </summary>
        private bool internalClose;
        private bool externalClose;

        private void Show()
        {
            // A second Show while a dialog is open closes the old dialog first.
            if (this.window != null)
                this.Close();

            var modalWindow = new ModalWindow();
            this.window = modalWindow;

            modalWindow.Closing += this.OnWindowClosing;
            modalWindow.Owner = StaticDialogUtils.GetParentWindow(this);
            modalWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            modalWindow.ShowInTaskbar = false;
            (this.DataContext as BrivoLin.ViewModels.Interfaces.IModalDlgVM).HostWindow = this.window;
            modalWindow.DataContext = this.DataContext;
            // An empty binding path binds Content to the DataContext itself, so the view model
            // object becomes the window's content.
            modalWindow.SetBinding(ContentControl.ContentProperty, string.Empty);
            modalWindow.Title = Title;
            modalWindow.Icon = Icon;
            modalWindow.ExternalUICallback = this.ExternalUICallback;

            // When both sizes are zero the window sizes to content, and when both are positive
            // both are fixed. Otherwise only the positive one is fixed; for example, DialogHeight
            // 300 with DialogWidth 0 gives Height 300 and SizeToContent.Width.
            if (this.DialogHeight == 0 && this.DialogWidth == 0)
            {
                modalWindow.SizeToContent = SizeToContent.WidthAndHeight;
            }
            else if (this.DialogHeight > 0 && this.DialogWidth > 0)
            {
                modalWindow.SizeToContent = SizeToContent.Manual;
                modalWindow.Height = this.DialogHeight;
                modalWindow.Width = this.DialogWidth;
            }
            else
            {
                if (this.DialogHeight > 0)
                {
                    modalWindow.Height = this.DialogHeight;
                    modalWindow.SizeToContent = SizeToContent.Width;
                }

                if (this.DialogWidth > 0)
                {
                    modalWindow.Width = this.DialogWidth;
                    modalWindow.SizeToContent = SizeToContent.Height;
                }
            }

            modalWindow.MinHeight = this.MinHeight;
            modalWindow.MinWidth = this.MinWidth;
            modalWindow.ResizeMode = this.DialogResizeMode;

            modalWindow.ShowDialog();
            // Runs only after the dialog has closed, detaching the view model from the window.
            modalWindow.DataContext = null;
        }

        private void Close()
        {
            // Set before closing so that OnWindowClosing, raised by window.Close, skips
            // CloseCommand.
            this.internalClose = true;
            if (!externalClose)
                this.window.Close();
            this.window = null;
            this.internalClose = false;
        }

        private void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only a close not started by Close reaches here, such as the title-bar button. If
            // CloseCommand sets IsOpen to false, Close runs while externalClose is true and only
            // clears the window field.
            if (!this.internalClose)
            {
                this.externalClose = true;
                if (CloseCommand != null)
                    CloseCommand.Execute(null);
                this.externalClose = false;
            }
        }
    }
}
