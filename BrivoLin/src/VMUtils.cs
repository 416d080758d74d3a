/*
 * Gathers small enums and interfaces shared by the view models: auto-scroll and dialog-result
 * settings, close modes, data grid cell edit kinds, and contracts for closeable, confirmable,
 * filterable, modal, modeless, restorable and selection-aware view models. None of it contains
 * logic; it fixes the names and numeric values that views and view models agree on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BrivoLin
{
    namespace Utils
    {
        /// <summary>
        /// Disabled is 0, so it is the value of an unset field; the later members take 1 and 2.
        /// </summary>
        public enum AutoScrollToCurrentItem
        {
            Disabled = 0,
            Enabled,
            DisableOnUserAction
        }
    }

    namespace ViewModels
    {
        public enum ModalDlgVMResult
        {
            None = 0,
            OK,
            Cancel
        }
    }

    namespace Utils.Interfaces
    {
        /// <summary>
        /// The in modifier lets a rule for a base type, such as IValidationRule&lt;object&gt;,
        /// serve where a rule for a derived type is expected; Validate returns the outcome and
        /// passes a message back through error.
        /// </summary>
        public interface IValidationRule<in T>
        {
            bool Validate(T val, out string error);
        }
    }

    namespace ViewModels.Interfaces
    {
        public enum CloseMode
        {
            CloseThis = 0,
            CloseOthers,
            CloseAll
        }

        /// <summary>
        /// None is 0 and the rest count up implicitly, so inserting a member shifts the numbers of
        /// those after it.
        /// </summary>
        public enum DataGridCellEditType
        {
            None = 0,
            FreeDecimal,
            FreeNumber,
            FreeText,
            List,
            Boolean
        }

        public interface ICloseableVM
        {
            BrivoLin.Utils.RelayCommand CloseCommand { get; }
        }

        public interface IConfirmOnExitVM
        {
            bool ConfirmOnOK();
            bool ConfirmOnCancel();
        }

        public interface IDataGridCellItemVM
        {
            DataGridCellEditType EditType { get; }
            bool IsReadOnly { get; }
        }

        public interface IFilterableVM<T>
        {
            T FilterCondition { get; set; }
        }

        public interface IInterruptableWindowVM
        {
            System.Windows.Input.ICommand InterruptCommand { get; set; }
            int InterruptId { get; set; }
            bool Interrupted { get; set; }
        }

        public interface IItemVM
        {
            bool IsActive { get; }
            int Id { get; set; }
            bool IsSelected { get; set; }
            bool IsHighlighted { get; set; }
            bool IsVisible { get; set; }
            string Text1 { get; set; }
            string Text2 { get; set; }
        }

        public interface IModalDlgVM
        {
            int DialogResult { get; set; }
            Window HostWindow { get; set; }
            bool IsOpen { get; set; }
            string Tittle { get; set; }
        }

        public interface IModelessWindowVM
        {
            void OnWindowVisibilityChanged(bool isVisible);
        }

        /// <summary>
        /// GetRestorableState captures a VMState that ApplyRestorableState can later take back.
        /// </summary>
        public interface IRestorableVM
        {
            void ApplyRestorableState(ViewModels.Utils.VMState state);
            ViewModels.Utils.VMState GetRestorableState();
        }

        public interface ISelectionObserverVM
        {
            bool SelectionHasChanged { get; set; }
        }

        public interface IWindowVM
        {
            void OnWindowClosed(bool result);
            void OnWindowLoaded();
        }
    }
}

namespace BrivoLin.ViewModels.Generic.Interfaces
{
    public interface IAttachmentHostVM<T>
    {
        T Attachment { get; set; }
    }
}
