namespace BrivoLin.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Diagnostics;
    using System.Linq;
    using System.Linq.Expressions;

    /// <summary>
    /// Base view model storing every property value in a name-keyed dictionary, raising
    /// PropertyChanged on each set and validating through DataAnnotations attributes.
    /// </summary>
    public abstract class VMBase: INotifyPropertyChanged, IDataErrorInfo
    {
        #region Data Members

        readonly Dictionary<string, object> propertyValues = new Dictionary<string, object>();

        #endregion

        #region Constructor

        public VMBase()
        {
            //By default, every view model is in use (must be explicitly sets to false)
            InUse = true;
        }
        #endregion

        #region INotifyPropertyChanged & IDataErrorInfo Members

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region IDataErrorInfo Members
        /// <summary>
        /// Not supported, use IDataErrorInfo.this[propertyName] instead.
        /// </summary>
        string IDataErrorInfo.Error
        {
            // Binding engines read Error; any binding that queries it will throw, so only
            // per-property errors are available.
            get { throw new NotSupportedException("IDataErrorInfo.Error is not supported, use IDataErrorInfo.this[propertyName] instead."); }
        }
        #endregion

        #region Public VM Properties

        /// <summary>
        /// Set to <c>true</c> when VM is in use (associated window is open).
        /// </summary>
        public bool InUse
        {
            get
            {
                return PropertyValue<bool>("InUse");
            }
            set
            {
                SetPropertyValue("InUse", value);
            }
        }
        #endregion

        #region Protected VM Properties

        /// <summary>
        /// Gets/sets whether to throw an exception in the event a property is accessed that does not exist.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        /// <summary>
        /// Returns a message describing any error for the property.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get { return OnValidate(propertyName); }
        }

        /// <summary>
        /// Sets a property value and fires PropertyChanged through the propertySelector expression
        /// </summary>
        protected void SetPropertyValue<T>(Expression<Func<T>> propertySelector, T value)
        {
            string propertyName = PropertyName(propertySelector);
            SetPropertyValue(propertyName, value);
        }

        /// <summary>
        /// Sets a property value by its name and fires PropertyChanged.
        /// </summary>
        protected void SetPropertyValue<T>(string propertyName, T value)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException("Invalid property name", propertyName);
            }

            // No equality check: every set raises PropertyChanged, even when the value is
            // unchanged.
            propertyValues[propertyName] = value;
            NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Gets a property value through the propertySelector expression.
        /// </summary>
        protected T PropertyValue<T>(Expression<Func<T>> propertySelector)
        {
            string propertyName = PropertyName(propertySelector);
            return PropertyValue<T>(propertyName);
        }

        /// <summary>
        /// Gets a value of any property by its name.
        /// </summary>
        protected T PropertyValue<T>(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException("Invalid property name", propertyName);
            }

            // A missing key is stored as default(T) on first read, so reading a property never
            // throws and later reads return the same default.
            if (!propertyValues.TryGetValue(propertyName, out var val))
            {
                val = default(T);
                propertyValues.Add(propertyName, val);
            }
            // The cast throws if a value of another type was stored under the same name.
            return (T)val;
        }

        /// <summary>
        /// Performs VM validation.
        /// </summary>
        /// <param name="propertyName">The name of the VM property to validate.</param>
        /// <returns>An error message indicating what is wrong with this property. The default is an empty string ("").</returns>
        protected virtual string OnValidate(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException("Invalid property name", propertyName);
            }

            string error = string.Empty;
            // Uses the untyped lookup, which falls back to the property's own getter for names
            // never stored, so plain CLR properties can be validated too.
            object value = PropertyValue(propertyName);
            List<ValidationResult> validationResults = new List<ValidationResult>(1);
            ValidationContext context = new ValidationContext(this, null, null) { MemberName = propertyName };
            if (!Validator.TryValidateProperty(value, context, validationResults))
            {
                // Only the first validation error is reported; an empty string means the property
                // is valid.
                error = validationResults.First().ErrorMessage;
            }

            return error;
        }

        /// <summary>
        /// Verifies that all properties marked with validation attributes are valid.
        /// <see cref="VMBase.ValidatableProperties"/> method for more details.
        /// </summary>
        protected virtual bool ValidateProperties()
        {
            // Stops at the first invalid property, so later properties are not validated.
            foreach (PropertyDescriptor descriptor in ValidatableProperties())
            {
                if (!string.IsNullOrEmpty(OnValidate(descriptor.Name)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns array of property descriptors which are marked with any validation attribute.
        /// This method is thus used by VMBase.ValidateProperties(), which iterates through
        /// returned descriptors and validates each property.
        /// </summary>
        protected virtual PropertyDescriptorCollection ValidatableProperties()
        {
            PropertyDescriptorCollection all = TypeDescriptor.GetProperties(this);
            PropertyDescriptor[] validatable = new PropertyDescriptor[0];

            // Sized for the worst case, then trimmed to the count found; e.g. 10 properties with 3
            // validatable ends as a 3-element array.
            Array.Resize(ref validatable, all.Count);
            int i = 0;
            foreach (PropertyDescriptor descriptor in all)
            {
                foreach (Attribute attribute in descriptor.Attributes)
                {
                    // Matches only subclasses of ValidationAttribute; one matching attribute is
                    // enough to include the property once.
                    if (attribute.GetType().IsSubclassOf(typeof(ValidationAttribute)))
                    {
                        validatable.SetValue(descriptor, i);
                        ++i;
                        break;
                    }
                }
            }
            Array.Resize(ref validatable, i);

            return new PropertyDescriptorCollection(validatable);
        }
        #endregion

        #region Protected Functions
        /// <summary>
        /// Notifies subscribers that the specified property value has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property whose value has changed.</param>
        protected void NotifyPropertyChanged(string propertyName)
        {
            // Only active in DEBUG builds; Release builds notify any name.
            VerifyPropertyName(propertyName);

            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        /// <summary>
        /// Notifies subscribers that the specified property value has changed.
        /// </summary>
        /// <remarks>The property is determined using the given expression.</remarks>
        /// <example>
        /// NotifyPropertyChanged(() => SomeProp)
        /// </example>
        protected void NotifyPropertyChanged<T>(Expression<Func<T>> propertySelector)
        {
            // The generic overload skips the name check and builds the name only when someone is
            // subscribed.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                string propertyName = PropertyName(propertySelector);
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Gets property name from a lambda expression.
        /// </summary>
        string PropertyName(LambdaExpression expression)
        {
            MemberExpression memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
            {
                // Only a direct member access such as () => Prop is accepted; any other lambda
                // body throws.
                throw new InvalidOperationException();
            }

            return memberExpression.Member.Name;
        }

        object PropertyValue(string propertyName)
        {
            if (!propertyValues.TryGetValue(propertyName, out var val))
            {
                PropertyDescriptor descriptor = TypeDescriptor.GetProperties(GetType()).Find(propertyName, false);
                if (descriptor == null)
                {
                    throw new ArgumentException("Invalid property name", propertyName);
                }

                // The getter is called on every read, so a plain CLR property is validated with
                // its current value. A VM property's getter stores its default under this name.
                val = descriptor.GetValue(this);
            }
            return val;
        }
        #endregion

        #region Private Helpers
        /// <summary>
        /// Warns the developer if this Object does not have
        /// a public property with the specified name. This 
        /// method does not exist in a Release build.
        /// </summary>
        [Conditional("DEBUG")]
        void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this Object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                if (this.ThrowOnInvalidPropertyName)
                {
                    throw new Exception(msg);
                }
            }
        }
        #endregion
    }
}
