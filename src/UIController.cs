using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace FrameWatch
{
	public delegate void Callback();
	public delegate void Callback<T>(T arg1);
	public delegate void Callback<T, U>(T arg1, U arg2);
	public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

	// the UIController keeps track of all panels and handles panel switching, adding, removal etc.
	// it also has the power to close all panels (if another panel must be shown without any other panel order)
	public class UIController : MonoSingleton<UIController>
	{
		// all available panels
		readonly List<UIDialog> availablePanels = new List<UIDialog>();
		// all active panels, last active panel is obviously the top most panel
		readonly List<UIDialog> activePanels = new List<UIDialog>();
		private UIDialog TopMostPanel => activePanels.Count > 0 ? activePanels[0] : null;

		// prevent continuous screen orientation checks
		Orientations currentOrientation = Orientations.Landscape;
		/// <summary>
		/// Cached and reused by the orientation loop so no new WaitForSeconds is allocated every
		/// 0.25 s.
		/// </summary>
		readonly YieldInstruction rotationCheckInterval = new WaitForSeconds(0.25f);

		private AudioSource audioSource;
		private AspectRatioFitter backgroundAR;
		private Sprite customSprite;

		[SerializeField]
		private GameObject panelsParent;
		[SerializeField]
		private Image background;
		[SerializeField]
		private CanvasScaler backgroundScaler;

		public Orientations CurrentOrientation => currentOrientation;

		public Sprite BackgroundSprite => background.sprite;

		// helps determining whether a panel (e.g. panel confirming some action) that is directly manipulating another panel is still the top-most panel
		public bool IsCurrentlyActive(string panelName)
		{
			// Expects at least one open panel and compares against the last entry in the list.
			return activePanels[activePanels.Count - 1].name == panelName;
		}

		// prepare every panel for its initial use (happens at startup)
		protected override void Init()
		{
			backgroundAR = background.GetComponent<AspectRatioFitter>();

			Messenger.AddListener(Messages.ColorChanged, UpdateBackgroundColor);

			// Runs before panels are collected, so the starting orientation is known and broadcast
			// before any panel opens.
			UpdateOrientation();
			CollectPanels(panelsParent);

			transform.localPosition = Vector3.forward * 200f;

			if (!gameObject.TryGetComponent(out audioSource))
				audioSource = gameObject.AddComponent<AudioSource>();

			audioSource.playOnAwake = false;
			audioSource.spatialBlend = 0f;

			StartCoroutine(CheckOrientation());
		}

		private void UpdateOrientation()
		{
			currentOrientation = Screen.width > Screen.height ? Orientations.Landscape : Orientations.Portrait;
			Messenger.Broadcast(Messages.OrientationChanged);
		}

		private void CollectPanels(GameObject parent)
		{
			// Passing true also finds panels that are inactive; all of them start hidden.
			foreach (var panel in parent.GetComponentsInChildren<UIDialog>(true))
			{
				if (panel != null)
				{
					availablePanels.Add(panel);
					panel.gameObject.SetActive(false);
				}
			}
		}

		private void Start()
		{
			SetupBackground();
		}

		private void UpdateBackgroundColor()
		{
			background.color = GameController.Instance.CurrentSettings.BackgroundColor;
		}

		public void SetupBackground()
		{
			if (background == null)
			{
				Debug.LogError("Failed to find background Image");
				return;
			}

			UpdateBackgroundColor();
			LoadBackground();
		}

		private bool LoadFileAsBackground(string filename)
		{
			try
			{
				var imageData = File.ReadAllBytes(filename);
				var tex = new Texture2D(2, 2);
				if (!tex.LoadImage(imageData))
					return false;

				// LoadImage has already resized the 2x2 placeholder to the image size, so this
				// compresses the full image.
				tex.Compress(false);
				customSprite = Sprite.Create(tex,
					new Rect(0, 0, tex.width, tex.height),
					new Vector2(tex.width / 2f, tex.height / 2f));
				background.sprite = customSprite;

				// Width divided by height, e.g. 1920x1080 gives about 1.78.
				backgroundAR.aspectRatio = (float)background.sprite.texture.width / background.sprite.texture.height;
				return true;
			}
			catch (UnauthorizedAccessException)
			{
				Debug.LogError("Access wasn't granted for file " + filename);
				return false;
			}
		}

		private void ResetCustomBackground()
		{
			if (customSprite != null)
			{
				// cleanup custom background sprite
				Destroy(customSprite.texture);
				customSprite = null;
			}
		}

		private void LoadBackground()
		{
			// Destroys the previous custom texture before a new one may replace it.
			ResetCustomBackground();

			var customPath = GameController.Instance.CurrentSettings.CustomBackgroundPath;
			bool success = false;
			// A custom file is used only while the image index is -1.
			if (!string.IsNullOrEmpty(customPath) && File.Exists(customPath)
				&& GameController.Instance.CurrentSettings.BackgroundImageIndex == -1)
				success = LoadFileAsBackground(customPath);

			if (!success)
			{
				// check if a local file named "background" exists in the data path
				var filename = Path.Combine(Application.dataPath, "background.png");
				if (File.Exists(filename))
					success = LoadFileAsBackground(filename);
			}

			if (!success)
			{
				// if all loading paths have failed, simply revert to the standard background
				if (GameController.Instance.CurrentSettings.BackgroundImageIndex == -1
					&& !File.Exists(customPath))
				{
					GameController.Instance.CurrentSettings.BackgroundImageIndex = 0;
					GameController.Instance.CurrentSettings.CustomBackgroundPath = string.Empty;
				}

				// update the image using the new image index
				background.sprite = Resources.Load<Sprite>(string.Format("Backgrounds/background{0}", Math.Max(0, GameController.Instance.CurrentSettings.BackgroundImageIndex)));
			}

			backgroundAR.aspectRatio = (float)background.sprite.texture.width / background.sprite.texture.height;

			// Frees a previously loaded built-in sprite that is no longer referenced.
			Resources.UnloadUnusedAssets();
		}

		// constantly track the screen orientation (since UWP doesn't do this by default...)
		IEnumerator CheckOrientation()
		{
			while (true)
			{
				// we only need to change the panel automatically if there is only one panel
				// for all other scenarios, we will assume that the current layout is unusable anyway
				if (activePanels.Count == 1)
				{
					// Triggers only on a real flip; a square screen never changes the stored
					// orientation.
					if ((currentOrientation == Orientations.Landscape && Screen.height > Screen.width)
						|| (currentOrientation == Orientations.Portrait && Screen.width > Screen.height))
					{
						UpdateOrientation();

						// if the panel is not able to deal with the current orientation
						if (!TopMostPanel.SupportedOrientations.HasFlag(currentOrientation))
						{
							// store the active panel and reopen it
							var topMostPanelName = TopMostPanel.name;
							// Parameters are captured first so the reopened panel gets the same
							// ones. Opening by name picks a panel with that name that supports the
							// new orientation.
							var parameters = TopMostPanel.Params;
							ClosePanel(topMostPanelName);

							OpenPanel(topMostPanelName, parameters);
						}
					}
				}

				yield return rotationCheckInterval;
			}
		}

		private void Update()
		{
			// handle "ESC" panel closing
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				// Esc treats the last opened panel as the top one.
				var topMostPanel = activePanels.Count > 0 ? activePanels[activePanels.Count - 1] : null;
				if (topMostPanel != null && topMostPanel.CanBeClosedWithEsc)
					ClosePanel(topMostPanel.name);
			}
		}

		public void PlayEffect(AudioClip clip, bool interrupt = false)
		{
			if (interrupt)
				audioSource.Stop();

			audioSource.PlayOneShot(clip);
		}

		// check whether a given panel is open
		public bool IsOpen(string panelName)
		{
			return activePanels.Find(panel => panel.name == panelName) != null;
		}

		public bool IsOpen<T>()
		{
			return activePanels.Find(panel => panel is T) != null;
		}

		// instantiate panel and add it to stack; return it as well
		public UIDialog OpenPanel<T>(PanelParams parameters = null)
		{
			// we must consider the current screen orientation as well
			var panel = availablePanels.Find(p => p is T && p.SupportedOrientations.HasFlag(currentOrientation));
			if (panel == null)
			{
				Debug.LogError(string.Format("Could not find panel of type {0}", typeof(T)));
				return panel;
			}

			// Opening an already open panel returns it without calling Open again.
			if (activePanels.Contains(panel))
			{
				Debug.LogError(string.Format("Panel of {0} already active!", typeof(T)));
				return panel;
			}

			// Activated and added to the list before Open, so Open runs on an active object that
			// IsOpen already reports.
			panel.gameObject.SetActive(true);
			activePanels.Add(panel);
			panel.Open(parameters);

			StartCoroutine(ForceUpdateLayout(panel));
			return panel;
		}

		public UIDialog OpenPanel(string panelName, PanelParams parameters = null)
		{
			var panel = availablePanels.Find(p => p.name == panelName && p.SupportedOrientations.HasFlag(currentOrientation));
			if (panel == null)
			{
				Debug.LogError("Could not find panel with name " + panelName);
				return panel;
			}

			if (activePanels.Contains(panel))
			{
				Debug.LogError("Panel " + panelName + " already active!");
				return panel;
			}

			panel.gameObject.SetActive(true);
			activePanels.Add(panel);
			panel.Open(parameters);

			StartCoroutine(ForceUpdateLayout(panel));
			return panel;
		}

		private IEnumerator ForceUpdateLayout(Component panel)
		{
			// checking for a small hickup when opening a panel for the first time; unity's layouting system
			// doesn't seem to be updated on first look
			var layoutgroup = panel.GetComponentInChildren<LayoutGroup>();
			if (layoutgroup != null)
			{
				// Waits one frame before toggling the group so the layout is rebuilt.
				yield return null;
				// deactivates and reactivates the layout group to force an update
				layoutgroup.enabled = false;
				layoutgroup.enabled = true;
			}
		}

		public void DisplayMessage(string text, Action<DialogResult> answerHandler = null)
		{
			OpenPanel(MessagePanel.Name, new MessagePanelParams() { AnswerHandler = answerHandler, Message = text });
		}

		public void AskQuestion(string text, Action<DialogResult> answerHandler = null)
		{
			OpenPanel(MessagePanel.Name, new MessagePanelParams() { AnswerHandler = answerHandler, Message = text, Type = MessageType.YesNoQuestion });
		}

		public void ClosePanel<T>()
		{
			var panel = activePanels.Find(p => p is T);
			if (panel != null)
				ClosePanel(panel);
		}

		public void ClosePanel(UIDialog panel)
		{
			if (activePanels.Contains(panel))
			{
				// Removed and hidden before OnClose, so exit callbacks see the panel as closed.
				activePanels.Remove(panel);
				panel.gameObject.SetActive(false);
				panel.OnClose();
			}
		}

		public void ClosePanel(string panelName)
		{
			var panel = activePanels.Find(p => p.name == panelName);
			if (panel == null)
			{
				Debug.LogError("Cannot close panel with name " + panelName + ", it is not open.");
				return;
			}

			activePanels.Remove(panel);
			panel.gameObject.SetActive(false);
			panel.OnClose();
		}
	}
}
