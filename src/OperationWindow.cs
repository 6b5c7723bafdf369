/*
 * Abstract type for value-operating control windows; it adds nothing to ControlWindow.
 */
using UnityEngine;
using R301;

public abstract class OperationWindow : ControlWindow
{
}
