/*
 * Carries the item passed to TreeVM.ItemSelected, which is null when the selection was cleared.
 */
namespace BrivoLin.ViewModels.Utils
{
    using System;
    public class TreeItemVMEventArgs : EventArgs
    {
        public TreeItemVMEventArgs(TreeItemVM ti)
        {
            Item = ti;
        }

        public TreeItemVM Item { get; set; }
    }
}
