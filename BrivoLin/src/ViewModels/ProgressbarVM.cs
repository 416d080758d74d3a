/*
 * Holds a progress bar's current value and bounds, and reports through MinMaxRangeUnknown whether
 * the range is effectively empty, as it is when no bounds were given.
 */
using System;

namespace BrivoLin.ViewModels
{
    public class ProgressbarVM : VMBase
    {

        #region Constructors and destructor

        public ProgressbarVM(double min, double max)
        {
            Minimum = min;
            Maximum = max;
        }
        public ProgressbarVM() : this(0, 0) { }
        #endregion Constructors and destructor


        #region Properties

        public double CurrentValue
        {
            get { return PropertyValue(() => CurrentValue); }
            set { SetPropertyValue(() => CurrentValue, value); }
        }
        public double Maximum
        {
            get { return PropertyValue(() => Maximum); }
            set
            {
                SetPropertyValue(() => Maximum, value);
                // MinMaxRangeUnknown is computed from both bounds, so its change is announced
                // whenever either bound is set.
                NotifyPropertyChanged(() => MinMaxRangeUnknown);
            }
        }
        public double Minimum
        {
            get { return PropertyValue(() => Minimum); }
            set { SetPropertyValue(() => Minimum, value);
                NotifyPropertyChanged(() => MinMaxRangeUnknown);
            }
        }
        /// <summary>
        /// True when the bounds differ by at most 0.00001. The parameterless constructor gives 0
        /// and 0, so this starts true, while min 0 and max 100 gives false.
        /// </summary>
        public bool MinMaxRangeUnknown { get { return Math.Abs(Maximum - Minimum) <= 0.00001; } }
        #endregion Properties
    }
}
