// Replacement for the InControl input library: one device, driven by the stand-in engine's Input.
// The left stick reads the Horizontal and Vertical axes, the right stick RightStickX and
// RightStickY, the triggers LeftTrigger and RightTrigger, and Action1 is Fire1, the left mouse
// button.
using System;
using UnityEngine;

namespace InControl
{
	public static class InputManager
	{
		static readonly InputDevice device = new InputDevice();

		public static InputDevice ActiveDevice { get { return device; } }
	}

	public class InputDevice
	{
		public readonly TwoAxisInputControl LeftStick = new TwoAxisInputControl("Horizontal", "Vertical");
		public readonly TwoAxisInputControl RightStick = new TwoAxisInputControl("RightStickX", "RightStickY");
		public readonly InputControl LeftStickX = new InputControl(() => Input.GetAxis("Horizontal"));
		public readonly InputControl LeftStickY = new InputControl(() => Input.GetAxis("Vertical"));
		public readonly InputControl LeftTrigger = new InputControl(() => Input.GetAxis("LeftTrigger"));
		public readonly InputControl RightTrigger = new InputControl(() => Input.GetAxis("RightTrigger"));
		public readonly InputControl Action1 = new InputControl(() => Input.GetMouseButton(0) ? 1f : 0f);
	}

	/// <summary>A control is pressed while its value is not zero.</summary>
	public class InputControl
	{
		readonly Func<float> source;

		public InputControl(Func<float> source) { this.source = source; }

		public float Value { get { return source(); } }
		public bool IsPressed { get { return Value != 0f; } }

		public static implicit operator bool(InputControl control) { return control.IsPressed; }
		public static implicit operator float(InputControl control) { return control.Value; }
	}

	public class TwoAxisInputControl
	{
		readonly string xAxis, yAxis;

		public TwoAxisInputControl(string xAxis, string yAxis)
		{
			this.xAxis = xAxis;
			this.yAxis = yAxis;
		}

		public Vector2 Value { get { return new Vector2(Input.GetAxis(xAxis), Input.GetAxis(yAxis)); } }
	}

	/// <summary>Declared for the binding interfaces that the scripts carry.</summary>
	public abstract class BindingSource { }

	public class BindingListenOptions { }
}
