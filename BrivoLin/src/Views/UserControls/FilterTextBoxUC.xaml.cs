using System;
using System.Windows;
using System.Windows.Controls;
using BrivoLin.Views.Interfaces;



namespace BrivoLin.Views.UserControls
{

  /// <summary>
  /// Interaktionslogik für FilterTextBox.xaml
  /// </summary>
  public partial class FilterTextBoxUC : UserControl, IFilterControl<string>
  {
    #region Public Fields

    /// <summary>
    /// The placeholder text. Null default matters: only the first assignment after a null value
    /// copies the text into the box.
    /// </summary>
    public static readonly DependencyProperty DefaultFilterTextProperty =
      DependencyProperty.Register (
        "DefaultFilterText", typeof (string), typeof (FilterTextBoxUC), new PropertyMetadata (null, OnDefaultFilterTextChanged));

    /// <summary>
    /// Set to true to raise FilterConditionChanged once; the change handler resets it to false so
    /// the next true fires again.
    /// </summary>
    public static readonly DependencyProperty InvokeConditionChangedProperty =
      DependencyProperty.Register (
        "InvokeConditionChanged", typeof (bool), typeof (FilterTextBoxUC), new PropertyMetadata (false, OnInvokeConditionChangedChanged));

    #endregion



    #region Construction

    public FilterTextBoxUC ()
    {
      InitializeComponent ();
    }

    #endregion



    #region Public Events

    public event EventHandler FilterConditionChanged;

    #endregion



    #region Properties

    public string DefaultFilterText
    {
      get
      {
        return (string) GetValue (DefaultFilterTextProperty);
      }

      set
      {
        SetValue (DefaultFilterTextProperty, value);
      }
    }

    /// <summary>
    /// Rueckgabe des Textes in der Textbox, sofern er nicht mehr dem
    /// initialen Filtertext entspricht.
    /// </summary>
    public string FilterCondition
    {
      get
      {
        // While the placeholder is shown the filter is empty, so a user who types exactly the
        // placeholder text also gets an empty filter.
        return (filterTextBox.Text == DefaultFilterText)
           ? string.Empty : filterTextBox.Text;
      }
    }

    /// <summary>
    /// Konfiguration des invokeConditionChanged Flags
    /// Dieses dient dazu per Binding für invokeConditionChanged auf true zu setzen um das Event Handling
    /// für die A&auml;nderungsbenachrichtigung auszul&ouml;sen. Kann auch programmatisch per Aufruf auf
    /// true gesetzt werden
    /// </summary>
    public bool InvokeConditionChanged
    {
      get
      {
        return (bool) GetValue (InvokeConditionChangedProperty);
      }

      set
      {
        SetValue (InvokeConditionChangedProperty, value);
      }
    }


    /// <summary>
    /// Setzen des Textes der im TextControl angezeigt wird.
    /// </summary>
    /// <param name="text"></param>
    public void SetText (string text)
    {
      // Null is rejected here; an empty string is accepted and is turned back into the placeholder
      // on the next focus loss.
      if (text == null)
      {
        throw new ArgumentNullException ("text");
      }
      filterTextBox.Text = text;
    }

    #endregion



    #region EventHandling

    /// <summary>
    /// Eventhandling falls der angezeigte Text in der Textbox geaendert wird.
    /// Die Aenderungsbenachrichtigung ist freigeschaltet, sofern das Eigenschaftsfeld FilterConditionChanged nicht Null ist.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void TextBox_TextChanged (object sender, TextChangedEventArgs e)
    {
      var textBox = sender as TextBox;

      // The event fires only for text other than the placeholder, so restoring the placeholder on
      // focus loss does not notify listeners.
      if (textBox.Text != DefaultFilterText)
      {
        textBox.Style = Resources["activeSearchBox"] as Style;
        if (FilterConditionChanged != null)
        {
          FilterConditionChanged (this, new EventArgs ());
        }
      }
      else
      {
        textBox.Style = Resources["inactiveSearchBox"] as Style;
      }
    }

    /// <summary>
    /// Eventhandling falls der angezeigte Text in der Textbox verloren geht,
    /// also kein Text mehr vahanden ist. Dann wird uncd wieder der Initialtext
    /// der Textbox angezeigt.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void TextBox_LostFocus (object sender, RoutedEventArgs e)
    {
      var textBox = sender as TextBox;
      // An empty box shows the placeholder again; this assignment re-enters TextBox_TextChanged,
      // which switches to the inactive style.
      if (textBox.Text.Length == 0)
      {
        textBox.Text = DefaultFilterText;
      }
    }

    /// <summary>
    /// Eventhandling falls die Textbox wieder den Focus hat uncd der Intialtext angezeigt
    /// wird. Den Initialtext Überschreibt 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void TextBox_GotFocus (object sender, RoutedEventArgs e)
    {
      var textBox = sender as TextBox;
      // Clearing the placeholder on focus raises TextChanged with an empty text, which differs
      // from the placeholder and so does fire FilterConditionChanged.
      if (textBox.Text == DefaultFilterText)
      {
        textBox.Text = string.Empty;
      }
    }

    /// <summary>
    /// Dependeny Property zur Konfiguration des Initialtextes der
    /// in der Textbox angezeigt wird.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void OnDefaultFilterTextChanged (DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Only the first non-null value is written into the box; later changes leave the displayed
      // text alone. A null new value would throw on ToString.
      if (e.OldValue == null)
      {
        (d as FilterTextBoxUC).filterTextBox.Text = e.NewValue.ToString ();
      }
    }

    /// <summary>
    /// Dependency Property zur Freigabe/Sperrung des Events welches
    /// von der Textbox aus versendet wird.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void OnInvokeConditionChangedChanged (DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Resetting to false below re-enters this handler, which returns here without firing again.
      if (!(bool) e.NewValue)
      {
        return;
      }

      FilterTextBoxUC filterTextBox = d as FilterTextBoxUC;

      // A hidden control does not notify, but the flag is still reset.
      if ((filterTextBox != null) && (filterTextBox.FilterConditionChanged != null) && filterTextBox.IsVisible)
      {
        filterTextBox.FilterConditionChanged (filterTextBox, new EventArgs ());
      }
      // Resetting makes the flag a one-shot trigger, so a binding can set true repeatedly.
      filterTextBox.InvokeConditionChanged = false;
    }

    #endregion
  }

}
