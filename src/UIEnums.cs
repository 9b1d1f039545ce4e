/*
 * Shared UI enums; Orientations uses separate bits so one value can hold both orientations.
 */
using System;

namespace FrameWatch
{
	public enum DialogResult
	{
		None,
		OK,
		Cancel,
		Yes,
		No
	}

	[Flags]
    public enum Orientations
    {
		Landscape = 1,
		Portrait = 2
	}

	public enum MessageType
	{
		Message,
		YesNoQuestion
	}
}
