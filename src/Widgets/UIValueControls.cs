using System;
using UnityEngine;

/// <summary>
/// A number box; a change of its value raises onChangeValue unless told to ignore callbacks.
/// </summary>
public class UIValueController : MonoBehaviour
{
    public class Control
    {
        private double _value;
        public double min = double.MinValue;
        public double max = double.MaxValue;
        public bool ignoreCallback;
        public Action<double> onChangeValue;

        /// <summary>
        /// Kept within min and max.
        /// </summary>
        public double Value
        {
            get { return _value; }
            set
            {
                _value = Math.Max(min, Math.Min(max, value));
                if (!ignoreCallback && onChangeValue != null)
                    onChangeValue(_value);
            }
        }
    }

    public readonly Control CtrlValue = new Control();
}

/// <summary>
/// A round slider over MaxRange degrees whose value runs from 0 to 1; a change raises
/// onValueChange with it unless IgnoreCallback is set.
/// </summary>
public class UISliderRound : MonoBehaviour
{
    private double _sliderValue;
    public double MaxRange;
    public double RangeMin { get; private set; }
    public double RangeMax { get; private set; }
    public bool IgnoreCallback;
    public Action<double> onValueChange;

    public double SliderValue
    {
        get { return _sliderValue; }
        set
        {
            _sliderValue = Math.Max(0, Math.Min(1, value));
            if (!IgnoreCallback && onValueChange != null)
                onValueChange(_sliderValue);
        }
    }

    /// <summary>
    /// The part of the circle, in degrees, that the slider may take.
    /// </summary>
    public void SetRange(double min, double max)
    {
        RangeMin = min;
        RangeMax = max;
    }
}
