/*
 * Adds a typed Attachment to DataGridPropertyItemVM, kept in a plain auto-property, given at
 * construction and replaceable later.
 */
namespace BrivoLin.ViewModels.Generic
{
    using BrivoLin.ViewModels.Generic.Interfaces;

    public abstract class DataGridPropertyItemVM<T>: DataGridPropertyItemVM, IAttachmentHostVM<T>
    {
        public DataGridPropertyItemVM(string name, T attachement) : base(name)
        {
            Attachment = attachement;
        }

        public T Attachment { get; set; }
    }
}
