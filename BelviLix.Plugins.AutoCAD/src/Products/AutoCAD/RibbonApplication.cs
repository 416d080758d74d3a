/*
 * Builds an AutoCAD ribbon panel with one large button per command, placed on a tab named after
 * the customer, and sends each button's command to the active drawing when it is clicked. The
 * constructor finds or creates the tab and fills a panel source from the command list. Each button
 * stores its command name as its CommandParameter and gets a RibbonCommandHandler, which reads
 * that name back and executes it. If ComponentManager.Ribbon is null, nothing is built and Tab
 * stays null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Input;
using Autodesk.Windows;
using BelviLix.Plugins.Models;

namespace BelviLix.Plugins.Products.AutoCAD
{
    /// <summary>
    /// A ribbon button: the command it runs (its name is the command), its texts and images.
    /// </summary>
    public class RibbonCommandData : CommandData
    {
        public RibbonCommandData(string command, string title, string description, string tooltip,
            Bitmap largeImage, Bitmap smallImage, Bitmap tooltipImage)
            : base(command, null, title, description, tooltip, largeImage, smallImage, tooltipImage)
        {
        }
    }

    /// <summary>
    /// The customer's ribbon tab, with one panel holding a large button for each command.
    /// </summary>
    public class RibbonApplication
    {
        public RibbonApplication(string customer, List<RibbonCommandData> commandDataList)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            // With no ribbon the constructor returns at once, so no tab or panel exists and Tab
            // stays null.
            if (ribbon == null)
            {
                return;
            }

            // Plug-ins of one customer share the tab; each adds its own panel.
            Tab = ribbon.FindTab(customer);
            // FindTab looks the tab up by id, and a new tab gets the customer as its Id, so a
            // later plug-in of the same customer finds and reuses it.
            if (Tab == null)
            {
                Tab = new RibbonTab { Id = customer, Title = customer };
                ribbon.Tabs.Add(Tab);
            }

            var source = new RibbonPanelSource { Title = customer };
            foreach (RibbonCommandData commandData in commandDataList)
            {
                // MethodName serves as the button Id, the parameter the handler reads and the
                // tooltip's command; each button gets its own handler instance.
                source.Items.Add(new RibbonButton
                {
                    Id = commandData.MethodName,
                    Text = commandData.Name,
                    ShowText = true,
                    ShowImage = true,
                    Size = RibbonItemSize.Large,
                    LargeImage = commandData.LargeImage,
                    Image = commandData.SmallImage,
                    IsEnabled = commandData.IsEnabled,
                    CommandParameter = commandData.MethodName,
                    CommandHandler = new RibbonCommandHandler(),
                    ToolTip = new RibbonToolTip
                    {
                        Title = commandData.Name,
                        Content = commandData.Description,
                        Command = commandData.MethodName,
                        ExpandedContent = commandData.Tooltip,
                        ExpandedImage = commandData.TooltipImage,
                    },
                });
            }
            // The panel is added once, after all buttons; an empty command list still adds an
            // empty panel.
            Tab.Panels.Add(new RibbonPanel { Source = source });
        }

        public RibbonTab Tab { get; private set; }

        /// <summary>
        /// Runs the button's command in the active drawing, as if typed.
        /// </summary>
        private class RibbonCommandHandler : ICommand
        {
            /// <summary>
            /// CanExecute is always true, so the event is never needed and subscriptions are
            /// dropped.
            /// </summary>
            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                // The ribbon passes the clicked button as the parameter; anything else, or a
                // button without a string parameter, does nothing.
                if (parameter is RibbonButton button && button.CommandParameter is string command)
                {
                    // The trailing space ends the command name as Enter would, and the last
                    // argument echoes it on the command line.
                    Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument
                        .SendStringToExecute(command + " ", true, false, true);
                }
            }
        }
    }
}
