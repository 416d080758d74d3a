/*
 * Static helpers for parsing a number and for searching WPF visual and logical trees;
 * ModalDialogManager uses FindVisualParent and GetParentWindow to find its host window. Child
 * searches are depth-first and never test the starting object itself. Single-result searches
 * return the first match in that order, not the nearest.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace BrivoLin.Utils
{
    public class StaticDialogUtils
    {
        /// <summary>
        /// Get Double from string
        /// </summary>
        /// <param name="strNum"></param>
        /// <returns>Double or null</returns>
        public static Double? DoubleFromString(string strNum)
        {
            // Commas become dots and only a leading sign and a decimal point are allowed. So 1,5
            // gives 1.5 and -2.25 gives -2.25, while 1,000.5, 1e3, a value with surrounding spaces
            // and null all give null.
            if (strNum != null)
            {
                Double doubleValue = 0;
                strNum = strNum.Replace(',', '.');
                var dnStyle = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;
                if (Double.TryParse(strNum, dnStyle, CultureInfo.InvariantCulture, out doubleValue))
                {
                    return doubleValue;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks for a child control within a parent by type
        /// </summary>
        public static childItemType FindVisualChild<childItemType>(DependencyObject obj)
          where childItemType : DependencyObject
        {
            // A deep descendant of an earlier child is found before a direct but later child.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItemType)
                    return (childItemType)child;
                else
                {
                    childItemType childOfChild = FindVisualChild<childItemType>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches only FrameworkElements by Name. A child of the requested type with a different
        /// name is skipped without searching inside it, and children that are not FrameworkElements
        /// are not descended into.
        /// </summary>
        public static childItemType FindVisualChild<childItemType>(FrameworkElement obj, string name)
        where childItemType : FrameworkElement
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItemType)

                    if ((child as FrameworkElement).Name == name)
                        return (childItemType)child;
                    else
                        continue;
                else if (child != null && child is FrameworkElement)
                {
                    childItemType childOfChild = FindVisualChild<childItemType>(child as FrameworkElement, name);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks for all childs that can convert to controls by type
        /// </summary>
        public static List<childItemType> FindVisualChildren<childItemType>(DependencyObject obj) where childItemType : DependencyObject
        {
            List<childItemType> childlist = new List<childItemType>();

            // Collection stops at each match, so elements of the type nested inside a match are
            // not added; a Grid inside a Grid yields only the outer one.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                childItemType item = child as childItemType;
                if (item != null)
                    childlist.Add(item);
                else
                    childlist.AddRange(FindVisualChildren<childItemType>(child));
            }
            return childlist;
        }

        public static childItemType FindLogicalChild<childItemType>(DependencyObject obj)
          where childItemType : DependencyObject
        {
            foreach (object child in LogicalTreeHelper.GetChildren(obj))
            {
                var dependencyChild = child as DependencyObject;
                // Logical children can be plain objects such as strings; those are skipped.
                if (dependencyChild == null)
                    continue;

                childItemType item = child as childItemType;
                if (item != null)
                    return item;
                else
                {
                    childItemType childOfChild = FindLogicalChild<childItemType>(dependencyChild);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            // Starts at the parent, so the child itself is never returned; the climb ends with
            // null at the root.
            DependencyObject parent = VisualTreeHelper.GetParent(child);

            if (parent == null)
                return null;

            T parentElement = parent as T;
            if (parentElement != null)
            {
                return parentElement;
            }
            else
            {
                return FindVisualParent<T>(parent);
            }
        }

       
        /// <summary>    
        /// Return Parent window
        /// </summary>    
        /// <param name="current">current control</param>    
        /// <returns>window</returns>    
        public static Window GetParentWindow(FrameworkElement current)
        {
            // Returns the element itself if it is a Window. Otherwise it walks the logical Parent
            // chain while that is a FrameworkElement, then searches visual parents from the last
            // element reached.
            if (current is Window)
            {
                return current as Window;
            }
            else if (current.Parent is FrameworkElement)
            {
                return GetParentWindow(current.Parent as FrameworkElement);
            }
            return FindVisualParent<Window>(current);
        }
    }
}
