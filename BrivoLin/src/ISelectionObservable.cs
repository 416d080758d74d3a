/*
 * Exposes a selection and a SelectionChanged event that carries no selection data, so listeners
 * re-read SelectedItems.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;

namespace BrivoLin
{
    namespace Data
    {
        public interface ISelectionObservable<T>
        {
            event System.EventHandler SelectionChanged;

            IList<T> SelectedItems { get; }
        }
    }
}
