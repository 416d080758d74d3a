/*
 * Reads and writes string values at a full registry key path, returning true on success; any
 * exception is shown in an error box over the main window and becomes false.
 */
using Microsoft.Win32;
using System;
using System.Windows;

namespace BelviLix.Plugins.UI.Models
{
	public static class Registry
	{
		public static bool ReadString(String keyName, String valueName, ref String value)
		{
			try
			{
				String test = null;
				test = (string)Microsoft.Win32.Registry.GetValue(keyName, valueName, null);
				// The ref argument is only assigned when a value was found, so on false the caller
				// keeps its earlier value.
				if (test != null)
					value = string.Copy(test);
				else return false;
			}
			catch (Exception ex)
			{
				MessageBox.Show(Application.Current.MainWindow, ex.Message, "Windows registry handling error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
			return true;
		}

		public static bool WriteString(String keyName, String valueName, String value)
		{
			try
			{
				Microsoft.Win32.Registry.SetValue(keyName, valueName, value);
			}
			catch (Exception ex)
			{
				MessageBox.Show(Application.Current.MainWindow, ex.Message, "Windows registry handling error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
			}
			return true;
		}
	}
}
