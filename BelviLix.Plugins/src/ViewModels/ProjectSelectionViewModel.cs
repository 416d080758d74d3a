/*
 * Bindable holder for a project-selection status plus title and information text. The status
 * starts as Cancel until something sets it.
 */
using BrivoLin.ViewModels;

namespace BelviLix.Plugins.ViewModels
{
    public class ProjectSelectionViewModel : VMBase
    {
        public ProjectSelectionViewModel()
        {
            this.ProjectStatus = ProjectSelection.Cancel;
        }

        public ProjectSelection ProjectStatus { get; set; }

        public string Title { get; set; }

        public string Information { get; set; }
    }
}
