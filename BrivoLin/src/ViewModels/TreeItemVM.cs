/*
 * Represents one node of a hierarchical view that knows its parent, its children and its owning
 * tree. Children live in Nodes, with a ListCollectionView over them in NodesView, and SetNodes
 * replaces both together. Selection is mirrored into the owner's SelectedItem, and checking
 * cascades down to all descendants and up through the ancestors. ApplyFilter sets IsVisible from
 * the bottom up, so a node stays visible when any descendant matches. The expand, search and
 * refresh helpers walk the subtree either recursively or with an explicit stack.
 */
using BrivoLin.Utils;
using BrivoLin.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;

namespace BrivoLin.ViewModels
{
    public class TreeItemVM : VMBase, IComparable, IItemVM
    {
        #region Constructors

        /// <summary>
        /// Parent has no public setter, so it is fixed here. The constructor does not add this item
        /// to parent.Nodes; the caller does that. Each constructor gives the item its own empty
        /// child list and view.
        /// </summary>
        public TreeItemVM(TreeVM owner, TreeItemVM parent, string text1)
        {
            if (parent != null)
            {
                SetPropertyValue(() => Parent, parent);
            }
            SetNodes(new List<TreeItemVM>());
            OwnerTree = owner;
            Text1 = text1;
            Text2 = string.Empty;
            IsHighlighted = false;
            IsVisible = true;
            IsActive = true;
        }

        public TreeItemVM(TreeVM owner, TreeItemVM parent, string text1, string text2)
        {
            if (parent != null)
            {
                SetPropertyValue(() => Parent, parent);
            }
            SetNodes(new List<TreeItemVM>());
            OwnerTree = owner;
            Text1 = text1;
            // A null second text becomes empty, matching the other constructors.
            Text2 = text2 ?? string.Empty;
            IsHighlighted = false;
            IsVisible = true;
            IsActive = true;
        }

        public TreeItemVM(
            TreeVM owner,
            TreeItemVM parent,
            string text1,
            int id
        )
        {
            if (parent != null)
            {
                SetPropertyValue(() => Parent, parent);
            }
            SetNodes(new List<TreeItemVM>());
            OwnerTree = owner;
            Text1 = text1;
            Text2 = string.Empty;
            Id = id;
            IsHighlighted = false;
            IsVisible = true;
            IsActive = true;
        }
        public TreeItemVM(
            TreeVM owner,
            TreeItemVM parent,
            string text1,
            object tag
        )
        {
            if (parent != null)
            {
                SetPropertyValue(() => Parent, parent);
            }
            SetNodes(new List<TreeItemVM>());
            OwnerTree = owner;
            Text1 = text1;
            Text2 = string.Empty;
            Tag = tag;
            IsHighlighted = false;
            IsVisible = true;
            IsActive = true;
        }
        #endregion Constructors


        #region Properties

        /// <summary>
        /// Overridable defaults: -1 for ContextMenuId, no tooltip, and no notification image.
        /// </summary>
        public virtual int ContextMenuId
        {
            get { return -1; }
        }
        /// <summary>
        /// Zda item ma tooltip.
        /// </summary>
        public virtual bool HasTooltip
        {
            get { return false; }
        }

        public virtual bool IsActive
        {
            get { return PropertyValue(() => IsActive); }
            set { SetPropertyValue(() => IsActive, value); }
        }

        public List<TreeItemVM> Nodes
        {
            get { return PropertyValue(() => Nodes); }
        }
        public virtual ListCollectionView NodesView
        {
            get { return PropertyValue(() => NodesView); }
        }

        public TreeItemVM Parent
        {
            get { return PropertyValue(() => Parent); }
        }

        public int Id
        {
            get { return PropertyValue(() => Id); }
            set { SetPropertyValue(() => Id, value); }
        }

        public object Tag
        {
            get { return PropertyValue(() => Tag); }
            set { SetPropertyValue(() => Tag, value); }
        }

        public bool IsSelected
        {
            get { return PropertyValue(() => IsSelected); }

            set
            {
                // The value is stored before the owner is updated, so the tree sees the item
                // already selected.
                SetPropertyValue(() => IsSelected, value);

                // Reference na vybranou polozku
                if (OwnerTree != null)
                {
                    // Selecting points the owner tree at this item. Deselecting clears the owner's
                    // selection only while it still points here, so deselecting an older item
                    // leaves a newer selection intact.
                    if (IsSelected)
                    {
                        OwnerTree.SelectedItem = this;
                    }
                    else if (OwnerTree.SelectedItem != null && ReferenceEquals(OwnerTree.SelectedItem, this))
                    {
                        OwnerTree.SelectedItem = null;
                    }
                }
            }
        }

        public bool IsChecked
        {
            get { return PropertyValue(() => IsChecked); }
            // Setting cascades to all descendants and recomputes every ancestor through
            // SetIsChecked.
            set { SetIsChecked(value, true, true); }
        }

        public bool IsExpanded
        {
            get { return PropertyValue(() => IsExpanded); }
            set { SetPropertyValue(() => IsExpanded, value); }
        }

        public bool IsHighlighted
        {
            get { return PropertyValue(() => IsHighlighted); }
            set { SetPropertyValue(() => IsHighlighted, value); }
        }

        /// <summary>
        /// True only when no parent was passed to the constructor.
        /// </summary>
        public bool IsRootItem { get { return Parent == null; } }

        public bool IsVisible
        {
            get { return PropertyValue(() => IsVisible); }
            set { SetPropertyValue(() => IsVisible, value); }
        }

        public virtual object Model { get; set; }

        public virtual string NotificationImagePath
        {
            get { return string.Empty; }
        }

        public TreeVM OwnerTree
        {
            get { return PropertyValue(() => OwnerTree); }
            set { SetPropertyValue(() => OwnerTree, value); }
        }

        public string Text1
        {
            get { return PropertyValue(() => Text1); }
            set { SetPropertyValue(() => Text1, value); }
        }

        public string Text2
        {
            get { return PropertyValue(() => Text2); }
            set { SetPropertyValue(() => Text2, value); }
        }

        #endregion Properties


        #region Methods
        /// <summary>
        /// Apply filter for exact item.
        /// </summary>
        /// <returns>Number of items with filter condition.</returns>
        public virtual int ApplyFilter(string filterStr)
        {
            // Case-insensitive match on either text; a null text counts as no match.
            bool visible = Text1 != null && Text1.ToUpper().Contains(filterStr.ToUpper());
            visible |= Text2 != null && Text2.ToUpper().Contains(filterStr.ToUpper());
            int condCounter = 0;
            // Children are filtered first, because this item's visibility depends on their counts.
            if (Nodes != null)
            {
                foreach (TreeItemVM node in Nodes)
                {
                    condCounter += node.ApplyFilter(filterStr);
                }
            }
            // The result counts matching items in the subtree. A matching item counts itself plus
            // its matching descendants. For example, a non-matching parent with one matching child
            // and one matching grandchild returns 2 and stays visible. A match does not make
            // non-matching children visible.
            if (!visible)
            {
                IsVisible = (condCounter > 0);
            }
            else
            {
                IsVisible = true;
                ++condCounter;
            }

            return condCounter;
        }
        /// <summary>
        /// Search item with given condition.
        /// </summary>
        /// <typeparam name="T">Object type.</typeparam>
        /// <param name="condition">Seek condition.</param>
        public TreeItemVM SearchItem<T>(Predicate<T> condition) where T : TreeItemVM
        {
            if (condition == null)
            {
                throw new ArgumentNullException(nameof(condition));
            }

            // Pre-order and depth-first: this item is tested before its children, and the first
            // hit is returned. The cast throws InvalidCastException when any visited node is not a
            // T.
            if (condition((T)this))
            {
                return this;
            }
            if (Nodes?.Count > 0)
            {
                foreach (TreeItemVM item in Nodes)
                {
                    TreeItemVM foundItm = item.SearchItem(condition);
                    if (foundItm != null)
                    {
                        return foundItm;
                    }
                }
            }

            return null;
        }

        [SuppressMessage("Critical Code Smell", "S2292:Trivial properties should be auto-implemented", Justification = "Only for compare, no persistent property")]
        public virtual int CompareTo(object obj)
        {
            TreeItemVM tiObj = obj as TreeItemVM;
            if (tiObj == null)
            {
                return 0;
            }
            var nc = new NaturalStringOrderComparer();
            return nc.Compare(Text1, tiObj.Text1);
        }
        /// <summary>
        /// Make nodes branch visible
        /// </summary>
        public void ExpandBranch()
        {
            // Walks upward from this item through every ancestor, expanding each one, so the whole
            // path to the root is open. The stack never holds more than one item.
            var stack = new Stack<TreeItemVM>();
            stack.Push(this);

            while (stack.Count != 0)
            {
                var item = stack.Pop();
                if (item == null)
                {
                    continue;
                }
                item.IsExpanded = true;
                if (item.Parent != null)
                {
                    stack.Push(item.Parent);
                }
            }
        }
        /// <summary>
        /// Vraci vybranou subpolozku.
        /// </summary>
        public TreeItemVM SelectedChild(bool recursive)
        {
            // Depth-first, so a selected grandchild under the first child is returned before a
            // selected second child. This item itself is not tested.
            foreach (var item in Nodes)
            {
                if (item.IsSelected)
                {
                    return item;
                }
                if (recursive)
                {
                    var selNode = item.SelectedChild(recursive);
                    if (selNode != null)
                    {
                        return selNode;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Set expand state for all nodes.
        /// </summary>
        public List<TreeItemVM> SetExpandStateAllItems(bool expanded)
        {
            // Iterative depth-first walk over Nodes that sets IsExpanded on every item, this one
            // included. When collapsing, the list collects the root items met; when expanding, it
            // collects the leaves. For example, expanding a root with a leaf child B and a child C
            // whose only child is D returns B and D.
            var stack = new Stack<TreeItemVM>();
            stack.Push(this);

            var retList = new List<TreeItemVM>();

            while (stack.Count != 0)
            {
                var item = stack.Pop();
                if (!expanded)
                {
                    if (item.IsRootItem)
                    {
                        retList.Add(item);
                    }
                }
                item.IsExpanded = expanded;
                if (item.Nodes == null || item.Nodes.Count == 0)
                {
                    if (expanded)
                    {
                        retList.Add(item);
                    }
                    continue;
                }
                foreach (TreeItemVM node in item.Nodes)
                {
                    stack.Push(node);
                }
            }
            return retList;
        }
        /// <summary>
        /// Set expand state for all nodes.
        /// </summary>
        public List<TreeItemVM> SetExpandStateAllViewItems(bool expanded)
        {
            var stack = new Stack<TreeItemVM>();
            stack.Push(this);
            var retList = new List<TreeItemVM>();

            while (stack.Count != 0)
            {
                var item = stack.Pop();
                if (!expanded)
                {
                    if (item.IsRootItem)
                    {
                        retList.Add(item);
                    }
                }
                item.IsExpanded = expanded;
                // Same walk as SetExpandStateAllItems, but through NodesView. Children that the
                // view filters out are neither changed nor returned, and a node whose view is
                // empty counts as a leaf.
                if (item.NodesView == null || item.NodesView.IsEmpty)
                {
                    if (expanded)
                    {
                        retList.Add(item);
                    }
                    continue;
                }
                foreach (TreeItemVM node in item.NodesView)
                {
                    stack.Push(node);
                }
            }

            return retList;
        }
        /// <summary>
        /// Hook for subclasses. RefreshAll calls it after the children and before this item's view
        /// is refreshed.
        /// </summary>
        public  virtual void Refresh()
        {
        }
        /// <summary>
        /// Refresh Nodes views on all levels.
        /// </summary>
        /// <param name="prefSelected">Preffered selected item.</param>
        public void RefreshAll(TreeItemVM prefSelected)
        {
            // Post-order: descendants refresh first, so each level's view is refreshed after its
            // children have updated.
            if(Nodes != null)
            {
                foreach (var si in Nodes)
                {
                    si.RefreshAll(prefSelected);
                }
            }

            Refresh();
            if (NodesView != null)
            {
                NodesView.Refresh();
                // Only the direct parent of prefSelected selects it, and only if it passes the
                // refreshed view's filter. Since RefreshAll reaches every level, the selection
                // happens once, at the right parent.
                if(prefSelected != null && prefSelected.Parent == this && NodesView.PassesFilter(prefSelected))
                {
                    prefSelected.IsSelected = true;
                }
            }
        }

        public void SetNodes(List<TreeItemVM> nodeList)
        {
            // Nodes is stored first because the new view is built from it; the previous view is
            // replaced, not updated.
            SetPropertyValue(() => Nodes, nodeList);
            SetPropertyValue(() => NodesView, new ListCollectionView(Nodes));
        }

        #endregion Methods


        #region Help methods

        private void SetIsChecked(bool value, bool updateChildren, bool updateParent)
        {
            // Stops the recursion: a node already holding the value does not cascade further,
            // which also ends the upward walk once an ancestor's value stays the same.
            if (value == IsChecked)
            {
                return;
            }

            SetPropertyValue("IsChecked", value);

            if (updateChildren)
            {
                // Children are updated with updateParent false, so they do not each recompute this
                // node while it is being set.
                foreach (var child in Nodes)
                {
                    child.SetIsChecked(value, true, false);
                }
            }

            if (updateParent && Parent != null)
            {
                // Pouze v pripade pridani aktualniho parent.IsChecked
                bool hasCheckedNode = false;
                // The parent becomes checked if any of its children is checked, and passes that
                // upward with updateChildren false so its other children keep their state. For
                // example, unchecking the only checked child unchecks the parent, and the
                // grandparent is then recomputed the same way.
                foreach (var child in Parent.Nodes)
                {
                    if (child.IsChecked)
                    {
                        hasCheckedNode = true;
                        break;
                    }
                }
                Parent.SetIsChecked(hasCheckedNode, false, true);
            }
        }
        #endregion Help methods
    }
}
