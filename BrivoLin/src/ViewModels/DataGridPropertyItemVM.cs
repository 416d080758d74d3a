using System.Windows.Data;
using BrivoLin.ViewModels.Interfaces;



namespace BrivoLin.ViewModels
{
  /// <summary>
  /// Baisisklasse für alle Spalten der im DataGrid anzuzeigenden Items.
  /// </summary>
  public abstract class DataGridPropertyItemVM : SimpleItemVM, IDataGridCellItemVM
  {
    #region Construction

    /// <summary>
    /// Konstruktion des ViewModel und Konfiguration des Spaltennamens und seiner
    /// Eigenschaften.
    /// </summary>
    /// <param name="propName"></param>
    public DataGridPropertyItemVM (string propName)
    {
      // A new cell starts unchanged and editable; validity and optional flags keep their defaults
      // until a subclass sets them.
      PropertyName = propName;
      HasValueChanged = false;
      IsReadOnly = false;
    }

    #endregion



    #region Properties

    /// <summary>
    /// Konfiguration der visuellen Darstellung einer Zelle im DataGrid der einer Spalte
    /// des angezeigten Item (Tag) entspricht. Die die Darstellung wird aufgrund des Datentyp
    /// seiner anzuzeigenden Daten konfiguriert.
    /// </summary>
    public DataGridCellEditType EditType { get; protected set; }
    
    /// <summary>
    /// Konfiguration des Spaltenkopfes im DataGrid für die Spalte des ViewModel
    /// </summary>
    public string PropertyName
    {
      get
      {
        return this.PropertyValue ( () => PropertyName );
      }

      set
      {
        this.SetPropertyValue ( () => PropertyName , value );
      }
    }

    /// <summary>
    /// Konfiguration der Positionsanzeige im Modinput für die Eigenschaft, die diese
    /// Spalte im DataGrid repräsentiert
    /// </summary>
    public string UnitLabel
    {
      get
      {
        return this.PropertyValue ( () => UnitLabel );
      }

      set
      {
        this.SetPropertyValue ( () => UnitLabel , value );
      }
    }

    /// <summary>
    /// Konfiguration des Gruppeninformation im Modinput, zu der die Eigenschaft gehört, die
    /// diese Spalte im DataGrid Repräsentiert
    /// </summary>
    public string GroupName
    {
      get
      {
        return this.PropertyValue ( () => GroupName );
      }

      set
      {
        this.SetPropertyValue ( () => GroupName , value );
      }
    }

    /// <summary>
    /// Feststellung, ob die Eigenschaft im Modinput optional ist, die 
    /// diese Spalte im DataGrid Repräsentiert
    /// </summary>
    public bool IsValueOptional
    {
      get
      {
        return this.PropertyValue ( () => IsValueOptional );
      }

      set
      {
        this.SetPropertyValue ( () => IsValueOptional , value );
      }
    }

    /// <summary>
    /// Feststellung, ob ein Ziel in der Spalte im DataGrid einen gültigen
    /// Wert besitzt. Der Datentyp der Editzelle definiert die jeweilige Validierung
    /// sofern der Werte verändert wird.
    /// </summary>
    public bool IsValueValid
    {
      get
      {
        return this.PropertyValue ( () => IsValueValid );
      }

      set
      {
        this.SetPropertyValue ( () => IsValueValid , value );
      }
    }

    /// <summary>
    /// Feststellung, ob der Wert eines Zielfeldes in der Spalte im DataGrid
    /// verändert werden kann.
    /// </summary>
    public bool IsReadOnly
    {
      get
      {
        return this.PropertyValue ( () => IsReadOnly );
      }

      set
      {
        this.SetPropertyValue ( () => IsReadOnly , value );
      }
    }

    /// <summary>
    /// Feststellung, ob der Wert eines Zielfeldes in der Spalte im DataGrid
    /// schon verändert wurde bzw. noch initial vorhanden ist.
    /// </summary>
    public bool HasValueChanged
    {
      get
      {
        return this.PropertyValue ( () => HasValueChanged );
      }

      set
      {
        this.SetPropertyValue ( () => HasValueChanged , value );
      }
    }

    /// <summary>
    /// At most one of these editors is expected per cell; the setter is protected so only the
    /// subclass for the cell type creates one.
    /// </summary>
    public ListCollectionView ListItemsView { get; protected set; }
    public InputFieldVM<double> DoubleEdit { get; protected set; }
    public InputFieldVM<int> IntEdit { get; protected set; }
    public InputFieldVM<string> StringEdit { get; protected set; }

    /// <summary>
    /// Stores into the ValueBool slot, not a slot named BoolEdit; writes of the current value are
    /// ignored so BoolValueChanged runs only on a real change.
    /// </summary>
    public bool BoolEdit
    {
      get
      {
        return PropertyValue ( () => ValueBool );
      }

      set
      {
        if (value != ValueBool)
        {
          SetPropertyValue ( () => ValueBool , value );
          // Called after storing, so overrides see the new value.
          BoolValueChanged ();
        }
      }
    }

    /// <summary>
    /// Abbildung des Zielwertes in der Spalte im DataGrid in einen Textwert. Der visualisierte
    /// Textwert kann per Editor-Elements wieder in einen Wert des zur Spalte gehürenden Datentypes
    /// umgewandelt werden. Abhängig vom Typ der Spalte wird der Wert per Feldtyp (EditType) auch 
    /// visualisiert.
    /// </summary>
    public virtual string Value
    {
      get
      {
        return this.PropertyValue ( () => Value );
      }

      set
      {
        this.SetPropertyValue ( () => Value , value );
      }
    }

    #endregion



    #region Methods

    /// <summary>
    /// Implemented by each cell type to write its edited value back; the bool result reports
    /// whether that succeeded.
    /// </summary>
    public abstract bool SynchToModel ();

    public abstract void InitEdit ();

    /// <summary>
    /// Hook for boolean cells; empty by default.
    /// </summary>
    protected virtual void BoolValueChanged ()
    {

    }

    /// <summary>
    /// Checks only the first editor that is set, in the order double, int, string. A cell with no
    /// editor always counts as valid with an empty error.
    /// </summary>
    protected bool ValidateInput ( out string error )
    {
      if (DoubleEdit != null)
      {
        return DoubleEdit.ValidateValue ( out error );
      }

      if (IntEdit != null)
      {
        return IntEdit.ValidateValue ( out error );
      }

      if (StringEdit != null)
      {
        return StringEdit.ValidateValue ( out error );
      }

      error = string.Empty;
      return true;
    }

    #endregion

  }

}
