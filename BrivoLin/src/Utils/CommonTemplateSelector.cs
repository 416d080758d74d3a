/*
 * Lets the template choice be supplied as a delegate instead of a subclass. The constructor takes
 * a function of item and container and refuses null, so SelectTemplate never has to check it.
 * SelectTemplate passes both arguments straight to that function and returns whatever template it
 * gives back, including null.
 */
namespace BrivoLin.Utils
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public class CommonTemplateSelector : DataTemplateSelector
    {
        #region Ctor.
        /// <summary>
        /// Creates CommonTemplateSelector with defined template selection function.
        /// </summary>
        public CommonTemplateSelector(Func<object, DependencyObject, DataTemplate> templateSelFunc)
        {
            if (templateSelFunc == null)
            {
                throw new ArgumentNullException("templateSelFunc");
            }
            this.templateSelectionFunc = templateSelFunc;
        }
        #endregion

        #region Selector Methods
        /// <summary>
        /// Select a template for using in DataTemplate.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
             return this.templateSelectionFunc(item, container);
        }
        #endregion

        #region Data Members
        /// <summary>
        /// Set once in the constructor and never null afterwards.
        /// </summary>
        private Func<object, DependencyObject, DataTemplate> templateSelectionFunc;
        #endregion
    }
}
