using System;
using System.Linq;
using System.Windows;
using BrivoLin.Utils.Interfaces;



namespace BrivoLin.ViewModels
{
  /// <summary>
  /// Modell einer Editierzelle in einer Linie der Modinputsmaske.
  /// Die Editierzelle besteht in der Regelun ein token-value Zeile.
  /// Das token beinhaltet den Name  des Werten Token.
  /// Der Value enthaölt den Wert des String der im Wert-Token enthalten ist-
  /// Handelt es sich bei der Editierzelle noch um einen Group-Value fuer die
  /// einem Unterbereich der Modinputmaske so wird in der Editierzelle noch ein
  /// Gruppenname hinterlegt.
  /// </summary>
  public class InputFieldVM<TInput> : VMBase , ICloneable , IEquatable<TInput>
  {

    #region Private Fields

    /// <summary>
    /// Value for wich the conversion to T failed. This interal field is
    /// inserted in the getter for the ValueString-Property to be displayed
    /// in the UI if the conversion to T failed. It is so a kind of invalid
    /// shadow Value. If set null a Tolmessage will be displayed if conversion
    /// of the valueString fails.
    /// </summary>
    private string invalidString;

    /// <summary>
    /// indication, that the Value is changed internaly and not part of a settings process.
    /// Notofications can be turned off.
    /// </summary>
    private bool internalValueChange;

    /// <summary>
    /// Indication hat the value in the cell has changed due to a user input.
    /// </summary>
    private bool selfChange;

    #endregion


    /// <summary>
    /// createing an instance of an edit cell
    /// </summary>
    /// <param name="defaultValue">initial value of the cell</param>
    public InputFieldVM (string inputFormatError, TInput defaultValue)
    {
      // The Value setter also builds ValueString, which the equality short-cut in that setter
      // relies on.
      Value = defaultValue;
      DefaultValue = defaultValue;

      object valStr = Value;
      // For string cells a null or empty default is normalised to an empty string, stored directly
      // without change notification logic.
      if (typeof (TInput).Equals (typeof (string)) && string.IsNullOrEmpty ((string) valStr))
      {
        SetPropertyValue<string> ( "Value" , string.Empty );
        SetPropertyValue<string> ( "DefaultValue" , string.Empty );
      }

      FormatErrorMessage = inputFormatError;
      IsEnabled = true;
      InformFormatError = false;
    }

    /// <summary>
    /// createing an instance of an edit cell
    /// </summary>
    public InputFieldVM (string inputFormatError)
      : this (inputFormatError , default (TInput))
    { }

    public InputFieldVM (string inputFormatError, ValidationDelegate validation, TInput defaultValue)
      :this (inputFormatError, defaultValue)
    {
			// Validation is attached after the chained constructor, so it is not run while the
			// default value is assigned.
			ValueValidation = validation;
      IsEnabled = true;
      InformFormatError = false;
    }

    public InputFieldVM (string inputFormatError, ValidationDelegate validation)
      : this (inputFormatError, validation, default (TInput))
    { }

    #region Events

    /// <summary>
    /// event send when our value has changed
    /// </summary>
    public event EventHandler ValueChanged;

    #endregion


    #region Public Properties

    /// <summary>
    /// Gets or sets a Value indicating whether an ErrMessage should be
    /// displayed if invalidate function is called.
    /// Default is false.
    /// </summary>
    public bool InformFormatError { get; set; }

    /// <summary>
    /// Gets or sets the function called at the end of the modification of 'Value'
    /// to validate if the value is valid or not
    /// </summary>
    public ValidationDelegate ValueValidation { get; set; }

    /// <summary>
    /// Gets or sets the ValidationRule applied to the edited Value if it is valid.
    /// If the edited Value is not valid this ValidationRule will be ignored (assumed to be false).
    /// </summary>
    public IValidationRule<TInput> ValidationRule { get; set; }

    /// <summary>
    /// string format specification string used if the given T in this class is 
    /// IFormattable and .ToString() is used.
    /// </summary>
    /// <see cref="IFormattable"/>
    public string StringRepresentationFormat { get; set; }

    /// <summary>
    /// Gets wether the current value is valid or not. This can change only on Value or
    /// ValueString change. A value is valid if it is convertible from String (this.ValueString)
    /// and the optional this.ValidationRule returns Validate = true.
    /// </summary>
    public bool IsValueValid
    {
      get
      {
        // A disabled field always counts as valid, and OnValidate reports no error for it.
        if (!IsEnabled)
        {
          return true;
        }

        // Text that could not be converted makes the field invalid regardless of the rules on the
        // last good Value.
        if (invalidString != null)
        {
          return false;
        }

        string dummy;
        return ValidateValue (out dummy);
      }
    }

    /// <summary>
    /// Gets or sets the actual Value of type T. This property is bindable.
    /// </summary>
    public TInput Value
    {
      get
      {
        return this.PropertyValue ( () => Value );
      }

      set
      {
        // selfChange stops TrySetValueString, reached through ValueString below, from assigning
        // Value a second time.
        selfChange = true;
        try
        {
          TInput oldVal = this.PropertyValue ( () => Value );

          // Null to null is not a change: no event and PreviousValue stays.
          if ((oldVal == null) && (value == null))
          {
            return;
          }

          // two times the same value
          if ((invalidString == null) && (ValueString != null) && (oldVal is IEquatable<TInput>)
              && ((IEquatable<TInput>) oldVal).Equals (value))
          {
            return;
          }

          // Saved before the store so PreviousValue holds the last value that was in place before
          // this change.
          PreviousValue = Value;
          SetPropertyValue ( () => Value , value );

          // Update the String Representation
          string newText = ConvertToString (value);
          bool textChanged = !string.Equals (ValueString , newText);
          ValueString = newText;
          // Cleared after the text update in case that update left a conversion failure behind.
          invalidString = null;

          // send event, unless the ValueString setter has already sent it
          if (!textChanged)
          {
            SendValueChanged ();
          }
        }
        finally
        {
          selfChange = false;
        }
      }
    }

    /// <summary>
    /// Gets or sets the default Value of type T.
    /// This is the Value that should be set, if the user input is bad, i.e.
    /// string-input is empty or in wrong format. This Value is also used to initialize
    /// 'Value' if not set otherwise. This property is bindable.
    /// </summary>
    public TInput DefaultValue
    {
      get
      {
        return this.PropertyValue ( () => DefaultValue );
      }

      set
      {
        this.SetPropertyValue ( () => DefaultValue , value );
      }
    }

    /// <summary>
    /// Gets or sets the actual Value in string representation. This property is
    /// bindable. The validation of the value is applied in the getter for
    /// 'ValueString', so that the actual Value is converted to string and the return
    /// value is validated by calling ValidateValue.
    /// </summary>
    /// <seealso cref="ValidateValue"/>
    public string ValueString
    {
      get
      {
        return this.PropertyValue ( () => ValueString );
      }

      set
      {
        // Identical text is ignored, so typing the same text again neither revalidates nor raises
        // ValueChanged.
        if (string.Equals (ValueString , value))
        {
          return;
        }

        invalidString = null;
        // On success the parsed value is stored into Value unless Value itself is driving this
        // change; on failure the text is kept as the invalid shadow and Value keeps its last good
        // content.
        if (!TrySetValueString (value))
        {
          invalidString = value;
        }

        SetPropertyValue ( () => ValueString , value );

        // Raised even when the text failed to convert, so listeners must check IsValueValid.
        SendValueChanged ();
      }
    }

    public string CommitValueString
    {
      get
      {
        return this.PropertyValue ( () => CommitValueString );
      }

      set
      {
        this.SetPropertyValue ( () => CommitValueString , value );

        // Falls back to DefaultValue only when the committed text is empty, the current invalid
        // text is also empty and the default renders to non-empty text.
        if ( string.Equals ( value , string.Empty ) &&
             string.Equals ( invalidString , string.Empty) &&
             !string.IsNullOrEmpty (System.Convert.ToString (DefaultValue)) )
        {
          // in den DefaultValue zurucltsetzen
          Value = DefaultValue;
        }
      }
    }

    /// <summary>
    /// If an edit is done, are new value is seet only if it is valid. In this case the valid
    /// value is stored in this.PreviousValue.
    /// This property is set BEFORE a valid modification is done.
    /// </summary>
    public TInput PreviousValue { get; private set; }

    /// <summary>
    /// Gets or sets wether or not the value of the text box up for modification is enabled.
    /// This property is bindable.
    /// </summary>
    public bool IsEnabled
    {
      get
      {
        return this.PropertyValue ( () => IsEnabled );
      }

      set
      {
        this.SetPropertyValue ( () => IsEnabled , value );
      }
    }

    /// <summary>
    /// Gets or sets an optional label, describing the value (for example, "Temperature:").
    /// This property is bindable.
    /// </summary>
    public string LabelString
    {
      get
      {
        return this.PropertyValue ( () => LabelString );
      }

      set
      {
        this.SetPropertyValue ( () => LabelString , value );
      }
    }

    public int GroupId
    {
      get
      {
        return this.PropertyValue ( () => GroupId );
      }

      set
      {
        this.SetPropertyValue ( () => GroupId , value );
      }
    }

    /// <summary>
    /// Gets or sets an optional label, describing the group (for example, "Parameters:").
    /// This property is bindable.
    /// </summary>
    public string HeaderString
    {
      get
      {
        return this.PropertyValue ( () => HeaderString );
      }

      set
      {
        this.SetPropertyValue ( () => HeaderString , value );
      }
    }

    protected string FormatErrorMessage { get; set; }

    #endregion


    #region Public Methods

    /// <summary>
    /// creates a DoubleEditCell to which a MinMaxValidationRule with the given min max values is attached.
    /// </summary>
    public static InputFieldVM<double> CreateForDouble ( string inputFormatError, double min, double max )
    {
      // Example: CreateForDouble(msg, 0, 100) starts at 0.0 and accepts only values the min/max
      // rule allows for 0 to 100.
      return new InputFieldVM<double> ( inputFormatError ) { ValidationRule = new BrivoLin.Utils.MinMaxValidationRule ( min , max ) };
    }

    public virtual bool Equals (TInput other)
    {
      TInput val = this.PropertyValue ( () => Value );
      if ((val == null) && (other == null))
      {
        return true;
      }

      // Compares the stored value, not the text, so a field holding invalid text still compares by
      // its last good value.
      if (val is IEquatable<TInput>)
      {
        return ((IEquatable<TInput>) val).Equals (other);
      }

      return (val != null) && val.Equals (other);
    }

    public virtual object Clone ()
    {
      // The copy gets the message and ValueValidation delegate but not ValidationRule, the enabled
      // state or the labels.
      var cloned = new InputFieldVM<TInput> ( FormatErrorMessage.Clone().ToString () ,this.ValueValidation);
      ICloneable cloneable = Value as ICloneable;
      if (cloneable != null)
      {
        // Values are written to the copy's store directly, bypassing the Value setter, and
        // UpdateValueString below then builds its text.
        cloned.SetPropertyValue ( () => cloned.Value , (TInput) cloneable.Clone () );
      }
      else if (Value != null)
      {
        cloned.SetPropertyValue ( () => cloned.Value , Value );
      }

      if (StringRepresentationFormat != null)
      {
        cloned.StringRepresentationFormat = StringRepresentationFormat.Clone ().ToString ();
      }

      cloned.UpdateValueString ();
      return cloned;
    }

    /// <summary>
    /// Raises the PropertyChanged event on the "ValueString"
    /// property. This forces the validation to evaluate on the current
    /// Value and report any errors.
    /// </summary>
    public void ForceValidation ()
    {
      NotifyPropertyChanged ( "ValueString" );
    }

    /// <summary>
    /// Used to set the Value property without notification, should only be used inside Model edited ViewModels
    /// </summary>
    /// <param name="value"></param>
    public void SetValueInternal (TInput value)
    {
      internalValueChange = true;
      try
      {
        // Goes through the normal setter so text and PreviousValue update; only the ValueChanged
        // event is suppressed.
        Value = value;
      }
      finally
      {
        internalValueChange = false;
      }
    }

    /// <summary>
    /// Abfrage des Wertes der Eidin Cell als String. Der Wert wird in die Definition einer UI-Zeile plaziiert.
    /// </summary>
    public void UpdateValueString ()
    {
      ValueString = ConvertToString (Value);
    }

    /// <summary>
    /// Überprüfung, ob ein einem in einer Editierzelle abgelegter String-Wert ein gültiger Wert für die Editierzelle ist.
    /// </summary>
    public virtual bool ValidateValue ( out string errStr )
    {
      errStr = string.Empty;

      if (invalidString != null)
      {
        // With InformFormatError set, the delegate is called with the default value so it can
        // report the failure; its error text is discarded.
        if ((ValueValidation != null) && (InformFormatError))
        {
          string errMsg = (string)FormatErrorMessage;
          ValueValidation ( default (TInput) , out errMsg );
        }

        errStr = FormatErrorMessage;
        return false;
      }

      bool res = true;

      if (ValidationRule != null)
      {
        // The rule sets errStr first; a failing delegate below overwrites it, and a passing
        // delegate may clear it.
        res = ValidationRule.Validate ( Value , out errStr );
      }

      if (ValueValidation != null)
      {
        // The delegate runs even after the rule failed, and either failure makes the result false.
        if (!ValueValidation ( Value , out errStr ) || !res)
        {
          res = false;
        }
      }

      return res;
    }

    protected override string OnValidate ( string propertyName )
    {
      if (!IsEnabled)
      {
        return string.Empty;
      }

      // Only ValueString carries conversion and rule errors; other properties use the base
      // validation.
      if (!string.Equals ( propertyName , "ValueString" , StringComparison.Ordinal ))
      {
        return base.OnValidate ( propertyName );
      }

      string errStr = null;
      ValidateValue ( out errStr );
      return errStr;
    }

    protected virtual string ConvertToString ( TInput val )
    {
      if (val == null)
      {
        return string.Empty;
      }

      string ret;
      // StringRepresentationFormat applies only to IFormattable values, with the current culture
      // since no provider is given.
      if ((val is IFormattable) && !string.IsNullOrEmpty ( StringRepresentationFormat ))
      {
        ret = (val as IFormattable).ToString ( StringRepresentationFormat , null );
      }
      else
      {
        ret = val.ToString ();
      }

      return ret;
    }


    /// <summary>
    /// Wandelt einen in einem Textfeld einer Editierzelle angezeigten String in einen Zellenwert um.
    /// Abhängig von der Art der Editierzelle (numerisch, bool oder String) werden diese umgewandelt.
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    protected virtual TInput ConvertFromString ( string input )
    {
      TInput result;

      // Two attempts: only a FormatException leads to the second, invariant culture, attempt;
      // other conversion failures end at once.
      const int RETRIES = 2;
      for (int i = 0; i < RETRIES; i++)
      {
        try
        {
          if (typeof (TInput).Equals ( typeof (Double) ))
          {
            // doubles always in invariant culture (e.g. ViewModel.Value)
            result = (TInput) Convert.ChangeType ( input.Replace ( ',' , '.' ) , typeof (TInput) , System.Globalization.CultureInfo.InvariantCulture );
          }
          else
          {
            // first try with current culture, then with invariant culture for every other type
            result = (TInput) Convert.ChangeType ( input , typeof (TInput) , (i == 0) ? System.Globalization.CultureInfo.CurrentCulture : System.Globalization.CultureInfo.InvariantCulture );
          }

          return result;
        }
        catch (InvalidCastException e)
        {
          // Cast and overflow failures are wrapped so callers need to catch only
          // InvalidOperationException.
          throw new InvalidOperationException ( "Value not convertible - see inner exception." , e );
        }
        catch (OverflowException e)
        {
          throw new InvalidOperationException ( "Value not convertible - see inner exception." , e );
        }
        catch (FormatException)
        {
          // retry
        }
      }

      throw new InvalidOperationException ( "Value in invalid format" );
    }

    /// <summary>
    /// Setzen des Wertes des Editierinhaltes einer Edit CEll als String
    /// Der Wert des Strings wird kenvertiert.
    /// Nach der Zuweiseung des Valeu als String wird noch eine Validaton des Wertes
    /// durchgeführt. Das Ergebnis der Validaiton wird ifrm Rückgabewert des Funktionseeturns
    /// geliefert
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    private bool TrySetValueString ( string val )
    {
      // Empty text is a failure for every non-string type, so clearing a numeric field marks it
      // invalid instead of setting a value.
      if ((typeof (TInput) != typeof (string)) && string.IsNullOrEmpty ( val ))
      {
        return false;
      }

      try
      {
        TInput newValue = ConvertFromString ( val );
        bool equal = Equals ( newValue );
        // Stored without the Value setter so no second ValueString update or event happens; the
        // ValueString setter sends the single event.
        if (!selfChange && !equal)
        {
          PreviousValue = Value;
          SetPropertyValue ( () => Value , newValue );
        }

        return true;
      }
      catch (InvalidOperationException)
      {
        return false;
      }
    }


    /// <summary>
    /// Funktionsaufruf von der Property SetValue and SetValueString isnnerhalb einer Edit Cell
    /// diese Funktionsaufruf informiert die Edit Cell über die Änderung des Zellenwertes.
    /// </summary>
    private void SendValueChanged ()
    {
      // SetValueInternal suppresses this event for every change made while it runs.
      if (!internalValueChange && (ValueChanged != null))
      {
        ValueChanged ( this , EventArgs.Empty );
      }
    }

    #endregion

    #region Delegates

    public delegate bool ValidationDelegate ( TInput val , out string err );

    #endregion

  }
}
