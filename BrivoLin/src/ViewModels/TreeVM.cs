/*
 * View model for a tree whose top-level items live in Items, with an optional ListCollectionView
 * over them in ItemsView. Filtering, refreshing, searching and the expand, collapse, check and
 * uncheck commands all start at the top-level items. The work below them is left to each
 * TreeItemVM. FilterCondition is the entry point reached through IFilterableVM<string>, for
 * example by ContentFilterHelper, and setting it filters the tree at once. Selection changes are
 * reported through ItemSelected.
 */
namespace BrivoLin.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Data;
    using BrivoLin.ViewModels.Interfaces;
    using BrivoLin.Utils;
    using BrivoLin.ViewModels.Utils;

    public class TreeVM: VMBase, IFilterableVM<string>
    {
        #region Events
        public event EventHandler<TreeItemVMEventArgs> ItemSelected;
        #endregion

        #region Ctor.
        public TreeVM()
        {
            // Items starts as an empty list so the commands and ApplyFilter can loop over it
            // without a null check. ItemsView stays null until it is assigned.
            SetPropertyValue(() => Items, new List<TreeItemVM>());

            ExpandAllCmd = new RelayCommand(
                (param) =>
                {
                    ExpandAllCmdExecute(param);
                });

            CollapseAllCmd = new RelayCommand(
                (param) =>
                {
                    CollapseAllCmdExecute(param);
                });

            CheckAllCmd = new RelayCommand(
                (param) =>
                {
                    CheckAllCmdExecute(param);
                });

            UnCheckAllCmd = new RelayCommand(
                (param) =>
                {
                    UncheckAllCmdExecute(param);
                });
        }
        #endregion

        #region Public Interface
        public virtual int ContextMenuId
        {
            get
            {
                return -1;
            }
        }

        public List<TreeItemVM> Items
        {
            get
            {
                return PropertyValue(() => Items);
            }
            set
            {
                SetPropertyValue(() => Items, value);
            }
        }

        public ListCollectionView ItemsView
        {
            get
            {
                return PropertyValue(() => ItemsView);
            }
            set
            {
                SetPropertyValue(() => ItemsView, value);
            }
        }

        public virtual TreeItemVM SelectedItem
        {
            get
            {
                return PropertyValue(() => SelectedItem);
            }
            set
            {
                // The value is stored and PropertyChanged raised before ItemSelected fires, so
                // handlers that read SelectedItem see the new item. The event fires on every set,
                // even when the value is unchanged or null.
                SetPropertyValue(() => SelectedItem, value);
                // Fire the event
                if (ItemSelected != null)
                {
                    ItemSelected(this, new TreeItemVMEventArgs(value));
                }
            }
        }

        public string FilterCondition
        {
            get
            {
                return PropertyValue(() => FilterCondition);
            }
            set
            {
                SetPropertyValue(() => FilterCondition, value);
                // Runs after the value is stored, so each top-level item filters with the new
                // text. Setting the same text again applies the filter again.
                ApplyFilter(value);
            }
        }

        public RelayCommand CollapseAllCmd { get; set; }
        public RelayCommand ExpandAllCmd { get; set; }
        public RelayCommand CheckAllCmd { get; set; }
        public RelayCommand UnCheckAllCmd { get; set; }

        public void ApplyFilter(string filterStr)
        {
            foreach (TreeItemVM item in Items)
            {
                item.ApplyFilter(filterStr);
            }
        }

        public void RefreshAll()
        {
            // Deselecting first means the item ends up selected only if a later step sets
            // IsSelected back to true.
            TreeItemVM selItem = SelectedItem;
            if (selItem != null)
            {
                selItem.IsSelected = false;
            }

            //Enumerate all items
            if (Items != null)
            {
                foreach (TreeItemVM item in Items)
                {
                    item.RefreshAll(selItem);
                }
            }

            //Refresh the view
            if (ItemsView != null)
            {
                ItemsView.Refresh();
                // Only a top-level item is reselected here, and only if the view's filter still
                // accepts it. A nested item is handed to each top-level item's RefreshAll instead.
                if (selItem != null)
                {
                    if (selItem.Parent == null)
                    {
                        //Top level item
                        if (ItemsView.PassesFilter(selItem))
                        {
                            selItem.IsSelected = true;
                        }
                    }
                }
            }

            //Refresh the changes in treeview
            if (selItem != null)
            {
                // When the item ended up selected, setting false and then true assigns the
                // selection anew after the refresh.
                if (selItem.IsSelected)
                {
                    selItem.IsSelected = false;
                    selItem.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Asks each top-level item in order and returns the first non-null match from its
        /// SearchItem, skipping null entries. Returns null when nothing matches or Items is null.
        /// </summary>
        public TreeItemVM SearchItem<T>(Predicate<T> condition) where T : TreeItemVM
        {
            if (null == condition)
            {
                throw new ArgumentNullException("condition");
            }

            if (Items != null)
            {
                foreach (TreeItemVM itemVM in Items)
                {
                    TreeItemVM result = itemVM?.SearchItem(condition);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }
        #endregion

        #region Command Methods
        /// <summary>
        /// The command parameter is ignored here and in the other three command methods.
        /// </summary>
        void ExpandAllCmdExecute(object dummy)
        {
            foreach (TreeItemVM item in Items)
            {
                item.SetExpandStateAllItems(true);
            }
        }

        void CollapseAllCmdExecute(object dummy)
        {
            foreach (TreeItemVM item in Items)
            {
                item.SetExpandStateAllItems(false);
            }
        }

        /// <summary>
        /// Only top-level items are set here; whether their children follow depends on
        /// TreeItemVM.IsChecked.
        /// </summary>
        void CheckAllCmdExecute(object dummy)
        {
            foreach (TreeItemVM item in Items)
            {
                item.IsChecked = true;
            }
        }

        void UncheckAllCmdExecute(object dummy)
        {
            foreach (TreeItemVM item in Items)
            {
                item.IsChecked = false;
            }
        }
        #endregion
    }
    
}
