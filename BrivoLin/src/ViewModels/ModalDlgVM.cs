/*
 * Holds the state of a modal message dialog: its title, message, icon and an optional
 * do-not-show-again checkbox. It also exposes two commands that close the dialog with a result
 * code. Each command passes through a private wrapper to a protected virtual method, so subclasses
 * change how the dialog closes, or whether it can close, by overriding those methods. Closing sets
 * DialogResult first and then sets IsOpen to false. Opening again through IsOpen resets
 * DialogResult to 0, so during a showing 0 means neither command has run yet.
 */
using BrivoLin.Utils;
using BrivoLin.ViewModels.Interfaces;
using System.Windows;

namespace BrivoLin.ViewModels
{
    public class ModalDlgVM : WindowVM, IModalDlgVM
    {
        public ModalDlgVM()
        {
            // The lambdas ignore the command parameter, so both execution and availability always
            // go through the virtual methods below.
            CloseCommand = new RelayCommand(param => CloseCommandExecute(), param => CanCloseCommandExecute());
            CloseOKCommand = new RelayCommand(param => OKCloseCommandExecute(), param => CanOKCloseCommandExecute());
            CheckBoxVisible = false;
            DoNotShowAnymore = false;
            Image = MessageBoxImage.None;
        }


        #region Object properties

        public bool CheckBoxVisible { get; set; }
        /// <summary>
        /// 1 - OK
        /// 2 - Cancel
        /// </summary>
        public int DialogResult { get; set; }
        public bool DoNotShowAnymore { get; set; }
        public bool ExecuteShowExternalUI
        {
            get { return PropertyValue(() => ExecuteShowExternalUI); }
            set { SetPropertyValue(() => ExecuteShowExternalUI, value); }
        }
        public bool IsOpen
        {
            get { return PropertyValue(() => IsOpen); }
            set
            {
                // Only the change from closed to open clears the result. Assigning true while
                // already open keeps the current DialogResult, and closing leaves the result in
                // place for the caller to read.
                if (!IsOpen && value)
                {
                    DialogResult = 0;
                }
                SetPropertyValue(() => IsOpen, value);
            }
        }
        public MessageBoxImage Image
        {
            get { return PropertyValue(() => Image); }
            set { SetPropertyValue(() => Image, value); }
        }
        public string Message
        {
            get { return PropertyValue(() => Message); }
            set { SetPropertyValue(() => Message, value); }
        }
        public string Tittle
        {
            get { return PropertyValue(() => Tittle); }
            set { SetPropertyValue(() => Tittle, value); }
        }
        public Window HostWindow { get; set; }

        #endregion Object properties


        #region Commands

        public RelayCommand CloseCommand { get; set; }
        public RelayCommand CloseOKCommand { get; set; }
        #endregion Commands


        #region Command methods

        protected virtual void ExecuteOKCloseCommand()
        {
            // The result is stored before IsOpen is cleared, so code that reacts to the dialog
            // closing already finds 1 here.
            DialogResult = 1;
            IsOpen = false;
        }
        /// <summary>
        /// Both availability checks return true by default; an override that returns false disables
        /// the matching command.
        /// </summary>
        protected virtual bool CanExecuteOKCloseCOmmand() { return true; }
        protected virtual bool CanExecuteCloseCommand() { return true; }
        protected virtual void ExecuteCloseCommand()
        {
            // Same order as the OK path, with 2 marking a close without confirmation.
            DialogResult = 2;
            IsOpen = false;
        }

        #endregion Command methods


        #region Help methods

        private void CloseCommandExecute()
        {
            ExecuteCloseCommand();
        }

        private void OKCloseCommandExecute()
        {
            ExecuteOKCloseCommand();
        }

        private bool CanOKCloseCommandExecute()
        {
            return CanExecuteOKCloseCOmmand();
        }

        private bool CanCloseCommandExecute()
        {
            return CanExecuteCloseCommand();
        }

        #endregion Help methods
    }
}
