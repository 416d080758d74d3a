/*
 * Checks that a double lies within an inclusive range, allowing a tolerance of 0.00001 at both
 * ends. Max defaults to double.MaxValue, which MaxDefined treats as no upper limit. MinMaxEquals
 * treats a range narrower than the tolerance as a single allowed value. On failure, Validate
 * returns false with the range text from ErrorMessage as the error.
 */
namespace BrivoLin.Utils
{
    using System;
    using BrivoLin.Utils.Interfaces;

    public class MinMaxValidationRule : IValidationRule<double>
    {
        public MinMaxValidationRule(double min, double max = double.MaxValue)
        {
            // Equal bounds are allowed and give a single-value rule.
            if (min > max)
            {
                throw new ArgumentException("Min value must be smaller or equal than max");
            }

            this.Min = min;
            this.Max = max;
        }

        public double Min { get; private set; }
        public double Max { get; private set; }
        public bool MaxDefined
        {
            get
            {
                //Max defiend, if the difference from max double is significant
                return (Math.Abs(Double.MaxValue - this.Max) > 0.00001);
            }
        }
        public bool MinMaxEquals
        {
            get
            {
                return Math.Abs(this.Max - this.Min) < 0.00001;
            }
        }

        public virtual bool Validate(double val, out string error)
        {
            error = string.Empty;

            if (!CheckValue(val))
            {
                error = ErrorMessage();
                return false;
            }

            return true;
        }

        /// <summary>
        /// For Min 0 and Max 10 the text is "0 ... 10", with no Max it is "0 ...", and with Min and
        /// Max both 5 it is "5".
        /// </summary>
        protected virtual string ErrorMessage()
        {
            if (MinMaxEquals)
            {
                return string.Format("{0}", this.Min);
            }

            if (MaxDefined)
            {
                return string.Format("{0} ... {1}", this.Min, this.Max);
            }
            return string.Format("{0} ...", this.Min);
        }

        private bool CheckValue(double val)
        {
            // With Min 0, a value of -0.000005 still passes while -0.0001 fails.
            if (this.Min - val > 0.00001)
            {
                return false;
            }

            if (MaxDefined && val - this.Max > 0.00001)
            {
                return false;
            }

            if (MinMaxEquals && Math.Abs(val - this.Min) > 0.00001)
            {
                return false;
            }

            return true;
        }
    }
}
