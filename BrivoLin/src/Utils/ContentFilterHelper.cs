/*
 * Links a filter input control to the view model behind a FrameworkElement through the
 * StringFilterControl attached property. Setting the property creates a helper that holds the
 * control and the element. The helper listens to the control's FilterConditionChanged and to the
 * element's DataContextChanged. On either event it copies the control's FilterCondition into the
 * DataContext when that implements IFilterableVM<string>, such as TreeVM, whose setter then
 * filters its tree. The helper is kept alive only by those event subscriptions, because the
 * returned instance is not stored anywhere.
 */
namespace BrivoLin.Utils
{
using System;
using System.Windows;
using BrivoLin.ViewModels.Interfaces;
using BrivoLin.Views.Interfaces;

    public class ContentFilterHelper
    {
        #region Data Members
        IFilterControl<string> source;
        FrameworkElement target;
        #endregion

        #region Public Interface
        public static IFilterControl<string> GetStringFilterControl(DependencyObject obj)
        {
            return (IFilterControl<string>)obj.GetValue(StringFilterControlProperty);
        }

        public static void SetStringFilterControl(DependencyObject obj, IFilterControl<string> value)
        {
            obj.SetValue(StringFilterControlProperty, value);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Subscriptions are added once for each non-null value set and are never removed. A
        /// replaced helper therefore keeps receiving events, and HandleConditionChanged filters
        /// those out.
        /// </summary>
        private static ContentFilterHelper Create(IFilterControl<string> filterSource, FrameworkElement filterTarget)
        {
            ContentFilterHelper helper = new ContentFilterHelper();
            helper.target = filterTarget;
            helper.source = filterSource as IFilterControl<string>;
            filterSource.FilterConditionChanged += helper.OnFilterConditionChanged;
            helper.target.DataContextChanged += helper.TargetDataContextChanged;

            return helper;
        }
        #endregion

        #region Dependency Property
        /// <summary>
        /// Attaches a string filter control to a FrameworkElement whose DataContext implements IFilterableVM&lt;string&gt;.
        /// </summary>
        public static readonly DependencyProperty StringFilterControlProperty =
            DependencyProperty.RegisterAttached("StringFilterControl", typeof(IFilterControl<string>), typeof(ContentFilterHelper),
                new PropertyMetadata(null, OnStringFilterSet));

        /// <summary>
        /// Clearing the property to null detaches the filter; the null check applies only to
        /// non-null values.
        /// </summary>
        private static void OnStringFilterSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement target = d as FrameworkElement;
            if (target == null)
            {
                throw new InvalidOperationException("StringFilterControl attached property must be used with FrameworkElement.");
            }

            // A null value creates no helper. Helpers created earlier stay subscribed but stop
            // writing, because their identity check in HandleConditionChanged no longer matches.
            if (e.NewValue == null)
            {
                return;
            }

            IFilterControl<string> source = e.NewValue as IFilterControl<string>;
            if (source == null)
            {
                throw new InvalidOperationException("Given filter control doesn't implement IFilterControl<string>.");
            }

            Create(source, target);
        }

        void TargetDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A new DataContext gets the current condition at once, so a view model swapped in
            // after the user typed is filtered without waiting for the next edit. A null
            // DataContext is skipped.
            if (target.DataContext != null)
            {
               HandleConditionChanged(source);
            }
        }
        #endregion

        #region Events
        private void OnFilterConditionChanged(object s, EventArgs e)
        {
            HandleConditionChanged(s);
        }

        private void HandleConditionChanged(object sender)
        {
            // The ReferenceEquals check below compares the attached value with this helper's own
            // source. When a second control is attached to the same element, only the newest
            // helper writes.
            IFilterableVM<string> filterableVM = target.DataContext as IFilterableVM<string>;
            IFilterControl<string> fControl = sender as IFilterControl<string>;
            // Silently ignored when the DataContext cannot be filtered or this control is no longer attached.
            if (filterableVM == null || fControl == null || !ReferenceEquals(GetStringFilterControl(target), source))
            {
                return;
            }
            filterableVM.FilterCondition = fControl.FilterCondition;
        }
        #endregion
    }
}
