/*
 * Typed wrapper over SimpleItemVM that exposes the item's Model as an Attachment of type T. Each
 * constructor forwards its texts and id to the matching base constructor. It then stores the
 * attachment through the Attachment setter, so an attachment given to a constructor ends up in
 * Model rather than in a separate field.
 */
namespace BrivoLin.ViewModels.Generic
{
    using BrivoLin.ViewModels.Generic.Interfaces;

    public class SimpleItemVM<T> : SimpleItemVM, IAttachmentHostVM<T>, System.IEquatable<SimpleItemVM<T>> where T : class
    {
        public SimpleItemVM(string text1, string text2, T attachement) : base(text1, text2)
        {
            Attachment = attachement;
        }

        /// <summary>
        /// Chains through the two-text overload, so Text3 is assigned after the attachment instead
        /// of being passed to a base constructor.
        /// </summary>
        public SimpleItemVM(string text1, string text2, string text3, T attachement) : this(text1, text2, attachement)
        {
            Text3 = text3;
        }

        public SimpleItemVM(string text, T attachement) : base(text)
        {
            Attachment = attachement;
        }

        public SimpleItemVM(string text, int id, T attachement) : base(text, id)
        {
            Attachment = attachement;
        }

        public SimpleItemVM(string text1, string text2, int id, T attachement) : base(text1, text2, id)
        {
            Attachment = attachement;
        }

        public SimpleItemVM(string text1, string text2, string text3, int id, T attachement) : base(text1, text2, text3, id)
        {
            Attachment = attachement;
        }

        public SimpleItemVM(string text1, string text2, string text3, string text4, int id, T attachement)
            : base(text1, text2, text3, text4, id)
        {
            Attachment = attachement;
        }

        public SimpleItemVM(T attachement)
        {
            Attachment = attachement;
        }

        public SimpleItemVM()
        {
        }

        /// <summary>
        /// Hides the base Attachment. Reading gives null when Model holds null or an object that is
        /// not a T, which is why T is restricted to reference types.
        /// </summary>
        public new T Attachment
        {
            get
            {
                return Model as T;
            }
            set
            {
                Model = value;
            }
        }

        /// <summary>
        /// Implements IEquatable (Typesafe). Compares the same way as SimpleItemVM does.
        /// </summary>
        public virtual bool Equals(SimpleItemVM<T> otherItem)
        {
            return base.Equals(otherItem);
        }
    }
}
