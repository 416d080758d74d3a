using System.Windows;
using System.Windows.Controls;
using BrivoLin.Utils;
using BrivoLin.ViewModels.Interfaces;



namespace BrivoLin.ViewModels
{

  /// <summary>
  /// Klasse definiert die MessageBox auf Basis der standard ModalDlg.
  /// Die Werte für die Buttons und ihre Labels bzw. zugeordnette Aktionen
  /// werden per auszuwertenden Bedingungen Ihrer Sichtbarkeit/Benutzung in 
  /// Datenfeldern verwaltet. Per Default ist die Box als 
  /// einfache OK-MessageBox konfiguriert. Über verschiedene Konstruktoren sind
  /// verschiedene Vorkonfigurationen mäöglich
  /// </summary>
  public class CustomMessageBoxVM : ModalDlgVM
  {
    #region Properties

    /// <summary>
    /// Konfiguration des visuali3sierten Text des Ok Buttons in der MessageBox
    /// </summary>
    public string OkButtonText
    {
      get
      {
        return PropertyValue (() => OkButtonText);
      }

      set
      {
        SetPropertyValue (() => OkButtonText , value);
      }
    }

    /// <summary>
    /// Konfiguration des visualisierten Textes des Cancel Buttons in der Message Box
    /// </summary>
    public string CancelButtonText
    {
      get
      {
        return PropertyValue (() => CancelButtonText);
      }

      set
      {
        SetPropertyValue (() => CancelButtonText , value);
      }
    }

    /// <summary>
    /// Konfiguration des visualisierten Textes des Yes Buttons in der Message Box
    /// </summary>
    public string YesButtonText
    {
      get
      {
        return PropertyValue (() => YesButtonText);
      }

      set
      {
        SetPropertyValue (() => YesButtonText , value);
      }
    }

    /// <summary>
    /// Konfiguration des visualisierten Textes des No Buttons in der Message Box
    /// </summary>
    public string NoButtonText
    {
      get
      {
        return PropertyValue (() => NoButtonText);
      }
      set
      {
        SetPropertyValue (() => NoButtonText , value);
      }
    }

    public Visibility OkButtonVisibility
    {
      get
      {
        return PropertyValue (() => OkButtonVisibility);
      }

      set
      {
        SetPropertyValue (() => OkButtonVisibility , value);
      }
    }

    public Visibility CancelButtonVisibility
    {
      get
      {
        return PropertyValue (() => CancelButtonVisibility);
      }

      set
      {
        SetPropertyValue (() => CancelButtonVisibility , value);
      }
    }

    public Visibility YesButtonVisibility
    {
      get
      {
        return PropertyValue (() => YesButtonVisibility);
      }

      set
      {
        SetPropertyValue (() => YesButtonVisibility , value);
      }
    }

    public Visibility NoButtonVisibility
    {
      get
      {
        return PropertyValue (() => NoButtonVisibility);
      }

      set
      {
        SetPropertyValue (() => NoButtonVisibility , value);
      }
    }

    /// <summary>
    /// Konfiguration, ob ein Bild neban dem Message Text in der Message Box visualisiert 
    /// werden soll.
    /// </summary>
    public Visibility ImageVisibility
    {
      get
      {
        return PropertyValue (() => ImageVisibility);
      }

      set
      {
        SetPropertyValue (() => ImageVisibility , value);
      }
    }
    
    /// <summary>
    /// Reads and writes the same stored value as ImageVisibility, so the two properties cannot
    /// differ.
    /// </summary>
    public Visibility ImageSource
    {
      get
      {
        return PropertyValue (() => ImageVisibility);
      }

      set
      {
        SetPropertyValue (() => ImageVisibility , value);
      }
    }

    /// <summary>
    /// Abfragen der NO-Close Command für den No-Button der Meassage Box
    /// </summary>
    public RelayCommand CloseNoCommand { get; set; }

    /// <summary>
    /// Abfragen der Yes-Close Command für den Yes-Button der Message Box
    /// </summary>
    public RelayCommand CloseYesCommand { get; set; }

    #endregion



    #region Construction

    /// <summary>
    /// The parameterless form sets no message, button visibilities or image visibility; they keep
    /// their defaults until set.
    /// </summary>
    public CustomMessageBoxVM ()
    {
      // Both commands forward to private wrappers that call the virtual methods, so subclasses
      // change behaviour by overriding those.
      CloseNoCommand = new RelayCommand (
        (param) =>
        {
          NoCloseCommandExecute ();
        }, 
        (param) =>
        {
          return CanNoCloseCommandExecute ();
        }
        );

      CloseYesCommand = new RelayCommand (
       (param) =>
       {
         YesCloseCommandExecute ();
       },
       (param) =>
       {
         return CanYesCloseCommandExecute ();
       }
      );

    }


    public CustomMessageBoxVM (string message)
    {
      Message = message;
      ImageVisibility = Visibility.Collapsed;
      // The one-argument form shows only the OK button and no image.
      DisplayButtons (MessageBoxButton.OK);

      CloseNoCommand = new RelayCommand (
        (param) =>
        {
          NoCloseCommandExecute ();
        },
        (param) =>
        {
          return CanNoCloseCommandExecute ();
        }
        );

      CloseYesCommand = new RelayCommand (
       (param) =>
       {
         YesCloseCommandExecute ();
       },
       (param) =>
       {
         return CanYesCloseCommandExecute ();
       }
      );
    }

    public CustomMessageBoxVM (string message , string tittle)
    {
      Message = message;
      Tittle = tittle;
      ImageVisibility = Visibility.Collapsed;
      DisplayButtons (MessageBoxButton.OK);

      CloseNoCommand = new RelayCommand (
       (param) =>
       {
         NoCloseCommandExecute ();
       },
       (param) =>
       {
         return CanNoCloseCommandExecute ();
       }
      );

      CloseYesCommand = new RelayCommand (
       (param) =>
       {
         YesCloseCommandExecute ();
       },
       (param) =>
       {
         return CanYesCloseCommandExecute ();
       }
      );
    }

    public CustomMessageBoxVM (string message , string tittle , MessageBoxButton button)
    {
      Message = message;
      Tittle = tittle;
      ImageVisibility = Visibility.Collapsed;
      DisplayButtons (button);

      CloseNoCommand = new RelayCommand (
       (param) =>
       {
         NoCloseCommandExecute ();
       },
       (param) =>
       {
         return CanNoCloseCommandExecute ();
       }
      );

      CloseYesCommand = new RelayCommand (
       (param) =>
       {
         YesCloseCommandExecute ();
       },
       (param) =>
       {
         return CanYesCloseCommandExecute ();
       }
      );
    }

    public CustomMessageBoxVM (string message , string tittle , MessageBoxImage image)
    {
      Message = message;
      Tittle = tittle;
      // DisplayImage makes the image visible, so ImageVisibility is not collapsed beforehand here.
      DisplayImage (image);
      DisplayButtons (MessageBoxButton.OK);

      CloseNoCommand = new RelayCommand (
       (param) =>
       {
         NoCloseCommandExecute ();
       },
       (param) =>
       {
         return CanNoCloseCommandExecute ();
       }
      );

      CloseYesCommand = new RelayCommand (
       (param) =>
       {
         YesCloseCommandExecute ();
       },
       (param) =>
       {
         return CanYesCloseCommandExecute ();
       }
      );
    }

    public CustomMessageBoxVM (string message , string tittle , MessageBoxButton button , MessageBoxImage image)
    {
      Message = message;
      Tittle = tittle;

      // Collapsed first, then DisplayImage below sets it visible; the net result is a visible
      // image.
      ImageVisibility = Visibility.Collapsed;
      DisplayButtons (button);
      DisplayImage (image);

      CloseNoCommand = new RelayCommand (
       (param) =>
       {
         NoCloseCommandExecute ();
       },
       (param) =>
       {
         return CanNoCloseCommandExecute ();
       }
      );

      CloseYesCommand = new RelayCommand (
       (param) =>
       {
         YesCloseCommandExecute ();
       },
       (param) =>
       {
         return CanYesCloseCommandExecute ();
       }
      );
    }



    #endregion



    #region Methods

    /// <summary>
    /// Einzelbehandlung der Close-Command für den No-Button in der
    /// MessaageBox
    /// </summary>
    protected virtual void ExecuteNoCloseCommand ()
    {
      // Setting IsOpen to false after DialogResult lets whoever watches IsOpen read the chosen
      // result when the dialog closes.
      DialogResult = (int)MessageBoxResult.No;
      IsOpen = false;
    }

    /// <summary>
    /// Freigabe der Close-Command für den No-Button in der MessageBox.
    /// </summary>
    /// <returns></returns>
    protected virtual bool CanExecuteNoCloseCOmmand ()
    {
      // Always true, so the No button is never disabled unless a subclass overrides this.
      return true;
    }

    /// <summary>
    /// Freigabe der Close-Command für den Yes-Button in der MessageBox.
    /// </summary>
    /// <returns></returns>
    protected virtual bool CanExecuteYesCloseCommand ()
    {
      return true;
    }

    /// <summary>
    /// Einzelbehandlung der Close-Command für den Yes-Button in der
    /// MessageBox
    /// </summary>
    protected virtual void ExecuteYesCloseCommand ()
    {
      // Same order as the No handler: result first, then close.
      DialogResult = (int)MessageBoxResult.Yes;
      IsOpen = false;
    }

    /// <summary>
    /// Delegierung der Close-Command im No-Button an die virtuelle Methode
    /// </summary>
    private void NoCloseCommandExecute ()
    {
      ExecuteNoCloseCommand ();
    }

    /// <summary>
    /// Delegierung der Close-Command im Yes-Button an die virtuelle Methode
    /// </summary>
    private void YesCloseCommandExecute ()
    {
      ExecuteYesCloseCommand ();
    }

    /// <summary>
    /// Delegierung der Close-Command im No-Button an die virtuelle Methode
    /// </summary>
    /// <returns></returns>
    private bool CanNoCloseCommandExecute ()
    {
      return CanExecuteNoCloseCOmmand ();
    }

    /// <summary>
    /// Delegierung der Close-Command im Yes-Button an die virtuelle Methode
    /// </summary>
    /// <returns></returns>
    private bool CanYesCloseCommandExecute ()
    {
      return CanExecuteYesCloseCommand ();
    }

    /// <summary>
    /// Hilfsfunktion zur Konfiguration und Anzeige des Message Box Symbol
    /// in der Message Box
    /// </summary>
    private void DisplayImage (MessageBoxImage image)
    {
      Image = image;
      // Any image value, including MessageBoxImage.None, makes the image area visible.
      ImageVisibility = Visibility.Visible;
    }

    /// <summary>
    /// Hilfsfunktion zur Konfiguration und Anzeige der Buttons abhängig von der
    /// gewünschten Buttonkonfiguration und der angeforderten Anzeige der Buttons
    /// in der Message Box.
    /// </summary>
    private void DisplayButtons (MessageBoxButton button)
    {
      // All four visibilities are set in every branch so switching configurations leaves no stale
      // button showing.
      switch (button)
      {
        case MessageBoxButton.OK:
        // Any value not listed falls back to the plain OK configuration.
        default:
          OkButtonVisibility = Visibility.Visible;
          YesButtonVisibility = Visibility.Collapsed;
          NoButtonVisibility = Visibility.Collapsed;
          CancelButtonVisibility = Visibility.Collapsed;
          break;

        case MessageBoxButton.OKCancel:
          OkButtonVisibility = Visibility.Visible;
          CancelButtonVisibility = Visibility.Visible;
          YesButtonVisibility = Visibility.Collapsed;
          NoButtonVisibility = Visibility.Collapsed;
          break;

        case MessageBoxButton.YesNo:
          YesButtonVisibility = Visibility.Visible;
          NoButtonVisibility = Visibility.Visible;
          OkButtonVisibility = Visibility.Collapsed;
          CancelButtonVisibility = Visibility.Collapsed;
          break;

        case MessageBoxButton.YesNoCancel:
          YesButtonVisibility = Visibility.Visible;
          NoButtonVisibility = Visibility.Visible;
          CancelButtonVisibility = Visibility.Visible;
          OkButtonVisibility = Visibility.Collapsed;
          // With YesNoCancel the Cancel button is shown but this class defines no command for it.
          break;
      }
    }

    #endregion
  }

}
