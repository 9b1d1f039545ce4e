/*
 * Base panel that keeps the PanelParams given to Open and, on close, passes itself to the exit
 * callback those parameters carry; subclasses override the virtual flags.
 */
using System;
using UnityEngine;

namespace FrameWatch
{
	public class UIDialog : MonoBehaviour
	{
		public PanelParams Params { get; private set; }

		public Action<UIDialog> CallbackOnExit => Params?.CallbackOnExit;

		// panel type specific properties
		public virtual bool HidesHUD => true;
		public virtual bool CanBeClosedWithEsc => false;
		public virtual Orientations SupportedOrientations => Orientations.Landscape | Orientations.Portrait;

		public virtual void Open(PanelParams parameters)
		{
			Params = parameters;
		}

		public virtual void OnClose()
		{
			// Nothing is invoked when Open received null or no callback was set.
			CallbackOnExit?.Invoke(this);
		}
	}

	public class PanelParams
	{
		public Action<UIDialog> CallbackOnExit { get; set; }
		public string PreviousPanelName { get; set; }
	}
}
