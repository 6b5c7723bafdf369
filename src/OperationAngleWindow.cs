/*
 * Angle editor that keeps a numeric field and a round slider in step with Value. Changes from
 * either widget go through SetValue, which mutes both widgets' callbacks while syncing them so the
 * update does not echo back.
 */
using UnityEngine;
using R301;

public class OperationAngleWindow : OperationWindow
{
	public UIValueController valueController;
	public UISliderRound valueSlider;
	public UILabel maxLabel;
	public UILabel minLabel;

	public override void Open()
	{
		base.Open();

		if (!Application.isPlaying)
			return;
		
		valueController.CtrlValue.onChangeValue = (value) => { SetValue((long) value); };

		valueSlider.onValueChange = (normalValue) =>
		{
			// Maps the slider's 0..1 position onto the origin range: MinOrigin 0, Length 4095 and
			// position 0.5 give 2047.
			var setValue = normalValue * Length + MinOrigin;
			
			SetValue((long) setValue);
		};
	}

	public override void SetRange(long minOrigin, long maxOrigin, long min, long max, string direction)
	{
		base.SetRange(minOrigin, maxOrigin, min, max, direction);

		minLabel.text = minOrigin.ToString();
		maxLabel.text = maxOrigin.ToString();

		valueController.CtrlValue.min = int.MinValue;
		valueController.CtrlValue.max = int.MaxValue;

		valueSlider.MaxRange = AngleRange;
		
		var scale = AngleRange / (maxOrigin - minOrigin);
		// Origin 0..4095, AngleRange 360, min 1024 and max 3072 give a scale of about 0.088 and an
		// arc from about 90 to 270.
		valueSlider.SetRange((min - minOrigin) * scale, (max - minOrigin) * scale);
	}
	
	public override void SetValue(long value)
	{
		if (Value == value)
			return;
		
		valueController.CtrlValue.ignoreCallback = true;
		valueSlider.IgnoreCallback = true;
		
		valueController.CtrlValue.Value = value;
		// Reads the value back so that any limit or rounding the field applies carries into Value
		// and the slider.
		value = (long)valueController.CtrlValue.Value;
		
		base.SetValue(value);
		
		valueSlider.SliderValue = (double)(value - MinOrigin) / Length;
		
		valueSlider.IgnoreCallback = false;
		valueController.CtrlValue.ignoreCallback = false;
	}
}
