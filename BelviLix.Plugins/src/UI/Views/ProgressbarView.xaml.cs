using System;
using System.Windows;
using System.Windows.Threading;

namespace BelviLix.Plugins.UI.Views
{
    /// <summary>
    /// Interaction logic for ProgressbarView.xaml
    /// </summary>
    public partial class ProgressbarView : Window
    {
        private System.Func<ProgressbarView, bool> runProcess;

        private int CurrentStep { get; set; }
        private int NumberOfSteps { get; set; }
        /// <summary>
        /// The work delegate gets this window so it can report progress through UpdateStatus.
        /// </summary>
        public ProgressbarView(string title, string operationDescription, int numberOfSteps, Func<ProgressbarView,bool> runProcess)
        {
            this.InitializeComponent();
            this.Title = title;
            OperationDesc.Content = operationDescription;
            this.runProcess = runProcess;

            ProgBar.Minimum = 0;
            CurrentStep = 0;
            // Maximum equals the step count, so a step number from 0 to numberOfSteps maps
            // straight onto the bar, e.g. step 3 of 6 is half full.
            ProgBar.Maximum = numberOfSteps;
            NumberOfSteps = numberOfSteps;
            StatusText.Content = $"{CurrentStep}/{NumberOfSteps}";
        }

        public void UpdateStatus(int stepNumber)
        {
            //UpdateStatus is called in external process so we need to invoke the dispatcher to update the UI
            CurrentStep = stepNumber;
            // Invoke blocks the calling thread until the bar and label are redrawn at Background
            // priority.
            base.Dispatcher.Invoke(new ProgressBarDelegate(DoEvents), DispatcherPriority.Background);
        }


        //Helper method for updating UI from a thread other than the one where the view was created in.
        public void DoEvents()
        {
            ProgBar.Value = CurrentStep;
            StatusText.Content = $"{CurrentStep}/{NumberOfSteps}";
        }

        private delegate void ProgressBarDelegate();

        /// <summary>
        /// The work starts only after the window is first drawn, so the user sees the bar before
        /// the process runs.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The returned bool is ignored; the window stays open unless the delegate closes it.
            runProcess(this);
        }
    }
}
