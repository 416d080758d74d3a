/*
 * Snapshots and restores the properties of a view model that are marked with
 * RestorablePropertyAttribute. The constructor reads every public, non-indexed marked property
 * into a dictionary keyed by property name. It copies plain values and turns nested view models
 * into child VMState snapshots. ApplyTo walks the target's marked properties, writes copies of the
 * stored values back and pushes child snapshots into the target's existing child view models.
 * WindowVM uses it for GetRestorableState and ApplyRestorableState.
 */
namespace BrivoLin.ViewModels.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    public class VMState
    {
        #region Data Members

        /// <summary>
        /// Each stored value is null, a boxed value type, a clone of an ICloneable object or a
        /// child VMState. Other reference values are never stored.
        /// </summary>
        readonly Dictionary<string, object> stateValues = new Dictionary<string, object>();
        #endregion

        #region Ctors.
        public VMState(VMBase vm)
        {
            InitFromVM(vm);
        }
        #endregion

        #region Public Interface

        public bool ApplyTo(VMBase vm)
        {
            // Properties are matched by name only, so a state can be applied to a different VM
            // type that has restorable properties with the same names.
            PropertyInfo[] properties = vm.GetType().GetProperties();
            bool hasValues = true;

            foreach (PropertyInfo propInfo in properties)
            {
                if (!IsPropertyValid(propInfo))
                {
                    continue;
                }

                // Set property value
                object val = null;

                // hasValues is overwritten for each restorable property. The result therefore
                // reflects only the last one checked, and stays true when the type has none.
                hasValues = stateValues.TryGetValue(propInfo.Name, out val);
                if (hasValues)
                {
                    RestorablePropertyAttribute attribute = GetPropertyAttribute(propInfo);
                    if (attribute != null)
                    {
                        if (attribute.IsNested)
                        {
                            // A value that is not a VMState was stored from a non-nested property
                            // with the same name.
                            if (!typeof(VMState).IsAssignableFrom(val.GetType()))
                            {
                                string message = string.Format("Nested restorable property value must be type of CRevVMState (property: {0}).",
                                    propInfo.Name);
                                throw new InvalidOperationException(message);
                            }

                            // The child is restored in place rather than replaced, and a null
                            // child property is left as it is.
                            VMBase propVM = propInfo.GetValue(vm, null) as VMBase;
                            if (propVM != null)
                            {
                                ((VMState)val).ApplyTo(propVM);
                            }
                        }
                        else
                        {
                            object value = null;
                            // A fresh copy is made on every restore, so the VM never receives the
                            // stored ICloneable instance itself and the state can be applied
                            // repeatedly.
                            if (GetPropertyValueCopy(val, out value))
                            {
                                propInfo.SetValue(vm, value, null);
                            }
                        }
                    }
                }
            }
            return hasValues;
        }

        /// <summary>
        /// Returns false when the name is missing or the stored value is not a TValue. A stored int
        /// 5 read as long fails, and a stored null always fails because null is never a TValue.
        /// </summary>
        public bool TryGetPropertyValue<TValue>(string property, out TValue val)
        {
            object temp = null;
            val = default(TValue);

            if (!stateValues.TryGetValue(property, out temp))
            {
                return false;
            }
            if (temp is TValue)
            {
                val = (TValue)temp;
                return true;
            }
            return false;
        }
        #endregion

        #region Private Helpers

        private static RestorablePropertyAttribute GetPropertyAttribute(PropertyInfo propInfo)
        {
            // Only the first matching attribute is used.
            object[] attributes = propInfo.GetCustomAttributes(typeof(RestorablePropertyAttribute), true);

            RestorablePropertyAttribute attribute = null;
            if (attributes != null && attributes.Length > 0)
            {
                attribute = (RestorablePropertyAttribute)attributes[0];
            }
            return attribute;
        }

        private bool GetPropertyValueCopy(object source, out object copy)
        {
            copy = null;  // out default

            // Null counts as copied and is stored, so a restore writes null back.
            if (null == source)
            {
                return true;
            }

            if (source is ValueType)
            {
                copy = source;
                return true;
            }

            if (source is ICloneable)
            {
                copy = ((ICloneable)source).Clone();
                return true;
            }

            // Reference types that cannot be cloned are reported as not copied and are left out of
            // the state.
            return false;
        }

        private void InitFromVM(VMBase vm)
        {
            foreach (PropertyInfo prop in vm.GetType().GetProperties())
            {
                if (IsPropertyValid(prop))
                {
                    StorePropertyValue(prop, vm);
                }
            }
        }

        private bool IsPropertyValid(PropertyInfo propInfo)
        {
            // Properties with index parameters are not supported
            if (propInfo.GetIndexParameters().GetLength(0) > 0)
            {
                return false;
            }
            if (!propInfo.IsDefined(typeof(RestorablePropertyAttribute), true))
            {
                return false;
            }
            return true;
        }

        /// <param name="vm">
        /// Type of the class holding the property value. This may be different from
        /// propInfo.DeclaringType.
        /// </param>
        private bool StorePropertyValue(PropertyInfo propInfo, VMBase vm)
        {
            string key = propInfo.Name;
            object val = propInfo.GetValue(vm, null);

            RestorablePropertyAttribute attribute = GetPropertyAttribute(propInfo);
            if (attribute == null)
            {
                return false;
            }

            // A nested value must itself be a VMBase, and its marked properties are captured by
            // constructing a child VMState.
            if (attribute.IsNested)
            {
                // A null nested value is left out of the snapshot, as restore skips null children.
                if (val == null)
                {
                    return false;
                }
                if (!typeof(VMBase).IsAssignableFrom(val.GetType()))
                {
                    string message = string.Format("Nested restorable property must be inherited from CRevVMBase (property: {0}).",
                        propInfo.Name);
                    throw new InvalidOperationException(message);
                }

                // recurrence
                VMState vmVal = new VMState((VMBase)val);
                stateValues.Add(key, vmVal);

                return true;
            }
            object copy = null;
            if (GetPropertyValueCopy(val, out copy))
            {
                stateValues.Add(key, copy);
                return true;
            }

            return false;
        }
        #endregion
    }
}
