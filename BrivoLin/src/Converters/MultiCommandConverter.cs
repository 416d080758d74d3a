/*
 * Combines the commands from a multi-binding into one command: executing it runs each supplied
 * ICommand in binding order, and it can execute only if all of them can. Values that are not
 * commands, such as null or unset slots, are dropped, and the list is fixed when Convert runs, so
 * each binding update yields a new combined command.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Data;
using ConverterCulture = System.Globalization.CultureInfo;
using ValueConverter = System.Windows.Data.IMultiValueConverter;

namespace BrivoLin.Converters
{
    public class MultiCommandConverter : ValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, ConverterCulture culture)
        {
            var commands = values.OfType<ICommand>().ToList();

            return new Utils.RelayCommand(this.CompoundExecute(commands), this.CompoundCanExecute(commands));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, ConverterCulture culture)
        {
            throw new NotImplementedException();
        }

        private Action<object> CompoundExecute(IEnumerable<ICommand> commands)
        {
            return parameter => commands.ToList().ForEach(c =>
            {
                if (c != null)
                    c.Execute(parameter);
            });
        }

        private Predicate<object> CompoundCanExecute(IEnumerable<ICommand> commands)
        {
            return parameter =>
            {
                var can = true;
                // The &= still calls every command's CanExecute after one has returned false, and
                // an empty list yields true.
                commands.ToList().ForEach(c =>
                {
                    if (c != null)
                        can &= c.CanExecute(parameter);
                });
                return can;
            };
        }
    }
}
