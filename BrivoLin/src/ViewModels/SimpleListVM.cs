/*
 * Holds a list of SimpleItemVM entries with a text filter and a single selected item. Setting
 * FilterCondition pushes the text to every item, each item sets its own IsVisible, and
 * VisibleItems is rebuilt from Items on every read. Selecting an item marks it selected and raises
 * ItemSelected, and the lookups by Text1 or Id return the first match.
 */
using BrivoLin.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivoLin.ViewModels
{
    public class SimpleListVM : VMBase, IFilterableVM<string>
    {
        #region Constructors and destructor

        /// <summary>
        /// Leaves Items unset, so Items must be assigned before VisibleItems or the lookup methods
        /// are used.
        /// </summary>
        public SimpleListVM()
        {
        }

        /// <summary>
        ///  Constructor z pouhych stringu
        /// </summary>
        public SimpleListVM(
            List<string> items
        )
        {
            // Each string becomes the Text1 of a new item with default flags, so all items start
            // visible and active, in input order.
            var simpleItems = new List<SimpleItemVM>();
            foreach (var s in items)
            {
                simpleItems.Add(new SimpleItemVM(s));
            }
            Items = simpleItems;
        }

        #endregion Constructors and destructor


        #region Events

        public event EventHandler ItemSelected;
        #endregion Events


        #region Properties

        public List<SimpleItemVM> Items
        {
            get { return PropertyValue(() => Items); }
            set { SetPropertyValue(() => Items, value); }
        }
        /// <summary>
        /// Filter condition for list items.
        /// </summary>
        public virtual string FilterCondition
        {
            get { return PropertyValue(() => FilterCondition); }
            set {
                SetPropertyValue(() => FilterCondition, value);
                // The condition is stored first and then applied, so the items reflect it as soon
                // as the assignment returns.
                ApplyFilter(value);
            }
        }
        public List<SimpleItemVM> VisibleItems
        {
            // Recomputed from Items on every read, so it shows item visibility at that moment.
            get { return Items.Where(si => si.IsVisible).ToList(); }
            private set { SetPropertyValue(() => VisibleItems, value); }
        }

        public SimpleItemVM SelectedItem
        {
            get { return PropertyValue(() => SelectedItem); }
            set
            {
                SetPropertyValue(() => SelectedItem, value);
                // Null clears the selection without raising ItemSelected, and the previously
                // selected item's IsSelected is not reset here. Reassigning the same item raises
                // ItemSelected again.
                if (value != null)
                {
                    SelectedItem.IsSelected = true;
                    ItemSelected?.Invoke(this, new EventArgs());
                }
            }
        }

        #endregion Properties


        #region Methods

        public virtual void ApplyFilter(string filterText)
        {
            if (Items == null)
            {
                return;
            }
            foreach (var si in Items)
            {
                si?.ApplyFilter(filterText);
            }
        }
        /// <summary>
        /// Metoda vraci subObj dle Text1.
        /// </summary>
        public virtual SimpleItemVM ItemByText1(string text, bool exact = true)
        {
            foreach (var si in Items)
            {
                // Within each item the exact test runs before the partial one, so in non-exact
                // mode the first item containing the text wins. With items "ab" then "a" and text
                // "a", "ab" is returned. string.CompareTo is culture-sensitive.
                if (si.Text1.CompareTo(text) == 0)
                {
                    return si;
                }
                if (!exact && si.Text1.Contains(text))
                {
                    return si;
                }
            }

            return null;
        }
        /// <summary>
        /// Metoda vraci subObj dle Id.
        /// </summary>
        public virtual SimpleItemVM ItemById(int id)
        {
            foreach (var si in Items)
            {
                // Items never given an Id have 0, so ItemById(0) returns the first such item.
                if (si.Id == id)
                {
                    return si;
                }
            }

            return null;
        }
        /// <summary>
        /// Method for refresh of visible list items.
        /// </summary>
        public void RefreshVisibleItems()
        {
            // Writes null through SetPropertyValue; reads of VisibleItems still return the list
            // computed from Items.
            VisibleItems = null;
        }
        #endregion Methods
    }
}
