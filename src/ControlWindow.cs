/*
 * Abstract base for windows that edit one numeric value: it stores the original range, the allowed
 * range, a direction offset parsed from text and the current value, and offers label helpers.
 * Subclasses override SetRange and SetValue to drive their own widgets.
 */
using UnityEngine;
using R301;

public abstract class ControlWindow : SubWindowBase
{
	public override void OnRegisterEvent()
	{}
		
	public override void OnLoadData()
	{}
	
	public long directionValue;
	
	public long MaxOrigin { get; protected set; }
	public long MinOrigin { get; protected set; }

	/// <summary>
	/// Span used to normalise positions; for example, origin 0..4095 with direction 0 gives 4095.
	/// </summary>
	public long Length { get { return MaxOrigin - MinOrigin - directionValue; } }

	public long Max { get; protected set; }
	public long Min { get; protected set; }

	public long Value { get; protected set; }

	public System.Action<long> onChangeValue;

	public bool ForceWritten { get; protected set; }
	public double AngleRange { get; set; }

	public virtual void SetRange(long minOrigin, long maxOrigin, long min, long max, string direction)
	{
		MinOrigin = minOrigin;
		MaxOrigin = maxOrigin;

		Max = max;
		Min = min;
		// A null or unparsable direction leaves directionValue at 0, because TryParse writes 0 on
		// failure.
		long.TryParse(direction, out directionValue);
		
		// The sentinel makes the next SetValue differ from Value, so an equality guard in a
		// subclass never skips the first write.
		Value = long.MinValue;
	}

	public virtual void SetValue(long value)
	{
		Value = value;
	}

	public static string[] SplitLabel(string labelStr, long min, long max)
	{
		string[] splited = null;

		if (labelStr.Contains(":"))
		{
			splited = Tool.SplitColon(labelStr);
		}

		if (splited == null)
		{
			// Without colon-separated text, one label is built per value in the inclusive range:
			// min 0, max 2 and "{0}°" give "0°", "1°" and "2°".
			splited = new string[max - min + 1];

			for (int i = 0; i < splited.Length; ++i)
			{
				splited[i] = string.Format(labelStr, min + i);
			}
		}

		return splited;
	}

	public static bool CheckValidLabel(string label)
	{
		return label != "-";
	}
}
