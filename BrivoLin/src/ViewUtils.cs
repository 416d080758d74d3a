/*
 * Declares view-side contracts for enter and leave callbacks and for filter controls that announce
 * condition changes, plus window configuration flags.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BrivoLin
{
    namespace Views.Interfaces
    {
        public interface IEnterLeaveHandler
        {
            void OnLeave(object param);
            void OnEnter(object param);
        }

        public interface IFilterControl<T>
        {
            T FilterCondition { get; }
            event System.EventHandler FilterConditionChanged;
        }
    }

    namespace Views.Utils
    {
        /// <summary>
        /// As a Flags enum its values combine bitwise, and NoConf, being 0, means no option is set.
        /// </summary>
        [Flags]
        public enum WindowConfigurationFLags
        {
            NoConf = 0,
            PositionRestoreEnabled = 1
        }
    }
}
