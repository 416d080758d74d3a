using System;
using BrivoLin.Utils;
using BrivoLin.Views.Utils;
using System.Windows.Controls;

namespace BrivoLin.Views.Windows
{
    /// <summary>
    /// This window is designed to host modal dialogs.
    /// When using this window you need to :
    ///     - Provide content to the content control inside this window tied to the data context of the window.
    ///     - Use the static ModalWindow.ContentSelectorFunc property to hook up a Func which selects the
    ///       DataTemplate for the dialog content (eg: based on the view model's specific type).
    /// </summary>
    public partial class ModalWindow : WindowBase
    {
        /// <summary>
        /// The static constructor installs a throwing default so a missing ContentSelectorFunc
        /// fails loudly at the first template selection instead of showing empty content.
        /// </summary>
        static ModalWindow()
        {
            ContentSelectorFunc = x =>
            {
                throw new InvalidOperationException("ContentSelectorFunc property hasn't been set. In order to use this class, " +
                                                    "you need to implement mechanism that selects correct content for the modal dialogs " +
                                                    "and assign corresponding Func delegate to this class.");
            };
        }

        /// <summary>
        /// Default contructor
        /// </summary>
        public ModalWindow()
        {
            InitializeComponent();
            // The lambda defers to the instance method so a subclass override of
            // SelectDialogContent is honoured; the item and container arguments are ignored.
            ContentTemplateSelector = new CommonTemplateSelector((x, y) => ContentSelectFunc(x, y));
        }

        /// <summary>
        /// Set the content provider for Content of this Window. In MainWindow constructor you can set this to some methods which
        /// provides Data Template mechanism. Ex., Create factory class to provide DataTemplate for Modal Dialog. 
        /// </summary>
        public static Func<ContentControl, System.Windows.DataTemplate> ContentSelectorFunc { get; set; }

        /// <summary>
        /// A method to Provide a custom template for the window's content area.
        /// By default uses ContentSelectorFunc provided delegate.
        /// May be overriden by subclasses to provide a custom templating mechanism.
        /// </summary>
        /// <returns>A DataTemplate for the window's content.</returns>
        protected virtual System.Windows.DataTemplate SelectDialogContent()
        {
            // Reads the static delegate on every call, so reassigning ContentSelectorFunc affects
            // windows already created.
            return ContentSelectorFunc(this);
        }

        /// <summary>
        /// Adapter matching the CommonTemplateSelector signature; both arguments are discarded in
        /// favour of the window itself.
        /// </summary>
        private System.Windows.DataTemplate ContentSelectFunc(object item, System.Windows.DependencyObject container)
        {
            return SelectDialogContent();
        }
    }
}
