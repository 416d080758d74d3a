/*
 * Represents one selectable list entry with up to four texts, an integer Id, a Guid, a number, a
 * flag value and an arbitrary Model. It also carries state flags for visibility, selection,
 * activity and editing. Every constructor ends in the parameterless one, which sets the defaults,
 * and each layer above it overwrites only its own values. The static predicates and ApplyFilter
 * drive list filtering through IsVisible, and CompareTo orders items by Text1. Equality uses the
 * Guid or Id keys when both sides have them, and Clone copies state through the protected virtual
 * CloneTo, which subclasses can extend.
 */
using BrivoLin.Utils;
using BrivoLin.ViewModels.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;

namespace BrivoLin.ViewModels
{
    /// <summary>
    /// Objekt pro jeden option (zaznam) o prirazenem cislu, textu, neco jako objekt KeyValuePair.
    /// Muze obsahovat 2 texty - opet druh dvojice.
    /// </summary>
    public class SimpleItemVM : VMBase, IItemVM, ICloneable, IComparable, IEquatable<SimpleItemVM>
    {
        #region Constructors and destructor

        /// <summary>
        /// Chains through the two-text constructor, so Id stays 0.
        /// </summary>
        public SimpleItemVM(
            string text1,
            string text2,
            string text3
            ) : this(text1, text2)
        {
            Text3 = text3;
        }

        public SimpleItemVM(
            string text1,
            string text2
        ) : this(text1)
        {
            Text2 = text2;
        }

        public SimpleItemVM(string text) : this()
        {
            Text1 = text;
        }

        public SimpleItemVM(string text, int id) : this(text)
        {
            Id = id;
        }

        public SimpleItemVM(
            string text1,
            string text2,
            int id) : this(text1, id)
        {
            Text2 = text2;
        }

        /// <summary>
        /// Runs the (text1, id) constructor, then sets Text2, then Text3, each step on top of the
        /// parameterless defaults.
        /// </summary>
        public SimpleItemVM(
            string text1,
            string text2,
            string text3,
            int id) : this(text1, text2, id)
        {
            Text3 = text3;
        }

        public SimpleItemVM(
            string text1,
            string text2,
            string text3,
            string text4,
            int id) : this(text1, text2, text3, id)
        {
            Text4 = text4;
        }

        /// <summary>
        /// Texts start as empty strings rather than null; Description, ApplyFilter and the list
        /// lookups call methods on them.
        /// </summary>
        public SimpleItemVM()
        {
            IsActive = true;
            IsEnabled = true;
            IsHighlighted = false;
            IsSelected = false;
            IsEditable = false;
            Text1 = string.Empty;
            Text2 = string.Empty;
            Text3 = string.Empty;
            Text4 = string.Empty;
            IsVisible = true;
            Role = 0;
            Priority = 0;
            Id = 0;
            UniqueId = Guid.Empty;
            ValueDouble = 0;
        }
        #endregion Constructors and destructor


        #region Events

        /// <summary>
        /// Each event is raised only when its flag actually changes value, and only after the new
        /// value is stored.
        /// </summary>
        public event EventHandler ActiveStateChanged;
        public event EventHandler SelectedStateChanged;

        #endregion Events


        #region Properties
        /// <summary>
        ///  Zda je polozka aktivni, tj. dostupna pro uzivatele.
        /// </summary>
        public bool IsActive
        {
            get { return PropertyValue(() => IsActive); }
            set
            {
                // The old value is captured before storing, so assigning the same value again does
                // not raise ActiveStateChanged.
                bool oldVal = IsActive;
                SetPropertyValue(() => IsActive, value);
                if (oldVal != value && ActiveStateChanged != null)
                {
                    ActiveStateChanged(this, new EventArgs());
                }
            }
        }
        /// <summary>
        /// Zda je prvek dostupny v danem providku.
        /// </summary>
        public bool IsEnabled
        {
            get { return PropertyValue(() => IsEnabled); }
            set { SetPropertyValue(() => IsEnabled, value); }
        }
        /// <summary>
        /// Zda je mozne polozku editovat (zmenit texty)
        /// </summary>
        public bool IsEditable
        {
            get => PropertyValue(() => IsEditable);
            set { SetPropertyValue(() => IsEditable, value); }
        }
        public int Priority
        {
            get { return PropertyValue(() => Priority); }
            set { SetPropertyValue(() => Priority, value); }
        }
        public int Role
        {
            get { return PropertyValue(() => Role); }
            set { SetPropertyValue(() => Role, value); }
        }

        public Guid UniqueId
        {
            get { return PropertyValue(() => UniqueId); }
            set { SetPropertyValue(() => UniqueId, value); }
        }
        public bool IsHighlighted
        {
            get { return PropertyValue(() => IsHighlighted); }
            set { SetPropertyValue(() => IsHighlighted, value); }
        }
        public virtual bool IsSelected
        {
            get { return PropertyValue(() => IsSelected); }
            set
            {
                bool oldVal = IsSelected;
                SetPropertyValue(() => IsSelected, value);
                if (oldVal != value && SelectedStateChanged != null)
                {
                    SelectedStateChanged(this, new EventArgs());
                }
            }
        }
        public virtual bool IsVisible
        {
            get { return PropertyValue(() => IsVisible); }
            set { SetPropertyValue(() => IsVisible, value); }
        }
        public string Text1
        {
            get => PropertyValue(() => Text1);
            set { SetPropertyValue(() => Text1, value); }
        }
        public string Text2
        {
            get => PropertyValue(() => Text2);
            set { SetPropertyValue(() => Text2, value); }
        }
        public string Text3
        {
            get => PropertyValue(() => Text3);
            set { SetPropertyValue(() => Text3, value); }
        }
        public string Text4
        {
            get => PropertyValue(() => Text4);
            set { SetPropertyValue(() => Text4, value); }
        }
        public object Model
        {
            get { return PropertyValue(() => Model); }
            set { SetPropertyValue(() => Model, value); }
        }
        public double ValueDouble
        {
            get { return PropertyValue(() => ValueDouble); }
            set { SetPropertyValue(() => ValueDouble, value); }
        }
        public virtual bool ValueBool
        {
            get { return PropertyValue(() => ValueBool); }
            set { SetPropertyValue(() => ValueBool, value); }
        }
        /// <summary>
        /// Cislo polozky (napr. count of items, SQLid, etc.)
        /// </summary>
        public int Id
        {
            get => PropertyValue(() => Id);
            set { SetPropertyValue(() => Id, value); }
        }
        /// <summary>
        /// Popis objektu, slouceny Text1 - 4.
        /// </summary>
        public virtual string Description
        {
            // Joins the non-empty texts in order with " - " separators, so Text1 "A", an empty
            // Text2 and Text3 "C" give "A - C". A separator goes before every non-empty text after
            // Text1, so an empty Text1 with Text2 "B" gives " - B".
            get
            {
                string outStr = string.Empty;
                if (!string.IsNullOrEmpty(Text1))
                {
                    outStr += Text1;
                }
                if (!string.IsNullOrEmpty(Text2))
                {
                    outStr += " - ";
                    outStr += Text2;
                }
                if (!string.IsNullOrEmpty(Text3))
                {
                    outStr += " - ";
                    outStr += Text3;
                }
                if (!string.IsNullOrEmpty(Text4))
                {
                    outStr += " - ";
                    outStr += Text4;
                }

                return outStr;
            }
        }

        #endregion Properties


        #region Methods
        /// <summary>
        /// Static filter method for ListView, etc.
        /// </summary>
        public static bool IsItemVisible(object obj)
        {
            // Any object that is not a SimpleItemVM, null included, raises ArgumentException
            // instead of being filtered out, so the filtered collection must hold only these
            // items.
            if (!(obj is SimpleItemVM))
            {
                throw new ArgumentException("Given object not type of SimpleItemVM.", nameof(obj));
            }

            return ((SimpleItemVM)obj).IsVisible;
        }
        /// <summary>
        /// Static filter method for ListView, etc.
        /// </summary>
        public static bool IsItemActive(object obj)
        {
            if (!(obj is SimpleItemVM))
            {
                throw new ArgumentException("Given object not type of SimpleItemVM.", nameof(obj));
            }

            return ((SimpleItemVM)obj).IsActive;
        }
        public static bool IsItemEditable(object obj)
        {
            if (!(obj is SimpleItemVM))
            {
                throw new ArgumentException("Given object not type of SimpleItemVM.", nameof(obj));
            }

            return ((SimpleItemVM)obj).IsEditable;
        }
        public virtual void ApplyFilter(string filterString)
        {
            // Case-insensitive substring match on Text1 and Text2 only; Text3 and Text4 are
            // ignored. For example, Text1 "Door A" with filter "door" stays visible. An empty
            // filter string matches every item, so clearing the filter makes all items visible
            // again.
            bool vis = Text1.ToLower().Contains(filterString.ToLower());
            vis |= Text2.ToLower().Contains(filterString.ToLower());
            IsVisible = vis;
        }
        #endregion Methods

        #region IClonable, IEquatable

        public virtual object Clone()
        {
            // Creates a plain SimpleItemVM; a subclass that needs its own type copied overrides
            // Clone and calls CloneTo on its own instance.
            var si = new SimpleItemVM();
            CloneTo(si);
            return si;
        }

        [SuppressMessage("Critical Code Smell", "S2292:Trivial properties should be auto-implemented", Justification = "Only for compare, no persistent property")]
        public virtual int CompareTo(object obj)
        {
            // Anything that is not a SimpleItemVM, null included, compares as 0, the same result
            // as an item with equal text.
            SimpleItemVM siObj = obj as SimpleItemVM;
            if (siObj == null)
            {
                return 0;
            }
            // Only Text1 is compared, so items with equal Text1 but different Id or UniqueId sort
            // as equal.
            var nc = new NaturalStringOrderComparer();
            return nc.Compare(Text1, siObj.Text1);
        }

        public override bool Equals(object obj)
        {
            SimpleItemVM siObj = obj as SimpleItemVM;
            if (siObj == null)
            {
                return base.Equals(obj);
            }
            return Equals(siObj);
        }
        public virtual bool Equals(SimpleItemVM otherItem)
        {
            if(otherItem == null)
            {
                return base.Equals(otherItem);
            }
            // Keys are checked in priority order. When both UniqueIds are set, the Guid alone
            // decides, even if the Ids differ. Otherwise, when both Ids are non-zero, the Id
            // decides; failing both, the base comparison is used. For example, A {UniqueId g1, Id
            // 5} and B {UniqueId empty, Id 5} skip the Guid test because B has no Guid, and are
            // equal by Id.
            if (UniqueId != Guid.Empty && otherItem.UniqueId != Guid.Empty)
            {
                return UniqueId.Equals(otherItem.UniqueId);
            }
            if (Id != 0 && otherItem.Id != 0)
            {
                return Id == otherItem.Id;
            }
            return base.Equals(otherItem);
        }

        public override string ToString()
        {
            // An empty or null Text1 falls back to the base implementation.
            if(string.IsNullOrEmpty(Text1))
            {
                return base.ToString();
            }
            return Text1;
        }

        /// <summary>
        /// Equals may match items by either UniqueId or Id, so every item with either key set
        /// shares one hash code; items with neither key use reference hashing.
        /// </summary>
        public override int GetHashCode()
        {
            if (UniqueId != Guid.Empty || Id != 0)
            {
                return 0;
            }
            return base.GetHashCode();
        }

        protected virtual void CloneTo(SimpleItemVM targetItem)
        {
            if (targetItem == null)
            {
                return;
            }
            // IsActive and IsSelected are assigned through their setters, so a target with
            // handlers attached receives ActiveStateChanged or SelectedStateChanged when the
            // copied value differs.
            targetItem.IsActive = IsActive;
            targetItem.IsEnabled = IsEnabled;
            targetItem.IsHighlighted = IsHighlighted;
            targetItem.IsSelected = IsSelected;
            targetItem.IsVisible = IsVisible;
            targetItem.IsEditable = IsEditable;
            targetItem.Id = Id;
            targetItem.Priority = Priority;
            targetItem.Role = Role;
            targetItem.UniqueId = UniqueId;
            targetItem.ValueDouble = ValueDouble;
            targetItem.ValueBool = ValueBool;
            // Empty or null texts are skipped, so the target keeps its own values for them; a
            // fresh target from the parameterless constructor already has empty strings.
            if (!string.IsNullOrEmpty(Text1))
            {
                targetItem.Text1 = Text1.Clone() as string;
            }
            if (!string.IsNullOrEmpty(Text2))
            {
                targetItem.Text2 = Text2.Clone() as string;
            }
            if (!string.IsNullOrEmpty(Text3))
            {
                targetItem.Text3 = Text3.Clone() as string;
            }
            if (!string.IsNullOrEmpty(Text4))
            {
                targetItem.Text4 = Text4.Clone() as string;
            }
            // Model is copied only when it implements ICloneable, and then as a clone; otherwise
            // the target's Model is left as it was rather than shared.
            var ec = Model as ICloneable;
            if(ec != null)
            {
                targetItem.Model = ec.Clone();
            }
        }
        #endregion IClonable, IEquatable

    }
}
