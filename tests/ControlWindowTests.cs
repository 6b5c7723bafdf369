/*
 * Exercises the angle window through its public members. The constructor attaches a value box, a
 * round slider and two bound labels to a new window, sets a 300 angle range and opens it. Each
 * test then drives SetRange, SetValue or one control and checks that the other control follows.
 * The last test covers ControlWindow's static label helpers.
 */
using UnityEngine;
using Xunit;

public class ControlWindowTests : EngineTest
{
    readonly OperationAngleWindow window;

    public ControlWindowTests()
    {
        window = new GameObject("Angle").AddComponent<OperationAngleWindow>();
        window.valueController = new GameObject().AddComponent<UIValueController>();
        window.valueSlider = new GameObject().AddComponent<UISliderRound>();
        window.minLabel = new GameObject().AddComponent<UILabel>();
        window.maxLabel = new GameObject().AddComponent<UILabel>();
        // The angle range becomes the slider's MaxRange, so the slider spans 300 angle units while
        // the value spans Min to Max.
        window.AngleRange = 300;
        window.Open();
    }

    [Fact]
    public void SetRangeLabelsTheBoundsRangesTheSliderAndClearsTheValue()
    {
        window.SetRange(0, 1023, 0, 512, null);
        window.SetValue(100);
        window.valueController.CtrlValue.Value = 5;
        // SetRange runs a second time after a value and a box edit, and afterwards Value reads
        // long.MinValue, so each SetRange clears the held value.
        window.SetRange(0, 1023, 0, 512, null);

        Assert.Equal("0 1023", window.minLabel.text + " " + window.maxLabel.text);
        Assert.Equal(300, window.valueSlider.MaxRange);
        // RangeMax is the range's upper value scaled into angle units: 512 * 300 / 1023 is about
        // 150.15.
        Assert.Equal(512 * 300.0 / 1023, window.valueSlider.RangeMax, 6);
        Assert.Equal(long.MinValue, window.Value);
        window.SetValue(100);
        Assert.Equal(100, window.valueController.CtrlValue.Value);
    }

    [Fact]
    public void TheValueBoxAndTheSliderMoveTogether()
    {
        window.SetRange(0, 4095, 0, 4095, "x");

        window.SetValue(1000);
        Assert.Equal(1000, window.valueController.CtrlValue.Value);
        Assert.Equal(1000.0 / 4095, window.valueSlider.SliderValue, 6);

        // Half of 0..4095 is 2047.5, and the expected 2047 shows that the fraction is dropped
        // rather than rounded.
        window.valueSlider.SliderValue = 0.5;
        Assert.Equal(2047, window.Value);
        Assert.Equal(2047, window.valueController.CtrlValue.Value);

        window.valueController.CtrlValue.Value = 300;
        Assert.Equal(300, window.Value);
        Assert.Equal(300.0 / 4095, window.valueSlider.SliderValue, 6);
        // Neither control's callback-suppression flag is left set after the updates pass between
        // them, so the next edit still reaches the other control.
        Assert.False(window.valueSlider.IgnoreCallback || window.valueController.CtrlValue.ignoreCallback);
    }

    [Fact]
    public void LabelsComeFromColonsOrAFormat()
    {
        Assert.Equal(new[] { "Off", "On" }, ControlWindow.SplitLabel("Off:On", 0, 1));
        Assert.Equal(new[] { "1 step", "2 step", "3 step" }, ControlWindow.SplitLabel("{0} step", 1, 3));
        Assert.False(ControlWindow.CheckValidLabel("-"));
        Assert.True(ControlWindow.CheckValidLabel("On"));
    }
}
