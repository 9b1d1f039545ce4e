/*
 * Runs an HSV color picker in which a saturation/value square, a hue slider, a hex text field and
 * four preset buttons all edit one shared color. Each input sets currentColor and hsvColor, then
 * UpdateCurrentColor refreshes the swatch, updates the other inputs without raising their change
 * events, redraws the square and reports the color through ColorParams.ColorChanged. The square is
 * drawn either by a compute shader into a render texture or on the CPU into a Texture2D, chosen in
 * InitGradient. Open must run first, since it caches the elements and parameters every handler
 * reads.
 */
using UnityEngine;
using UnityEngine.UIElements;
using System;

namespace FrameWatch
{
    [RequireComponent(typeof(UIDocument))]
    public class ColorSettingsPanel : UIDialog
    {
        /// <summary>
        /// Read at indexes 0 to 3 in InitPresets, so it needs at least four entries.
        /// </summary>
        [SerializeField] private Color[] presetcolors;
        /// <summary>
        /// When set, forces the CPU texture path even where compute shaders are supported.
        /// </summary>
        [SerializeField] private bool overrideComputeShader = false;
        private readonly int textureWidth = 100;
        private readonly int textureHeight = 100;
        private Texture2D texture;
        private RenderTexture renderTexture;
        private Texture2D hueSliderTexture;
        private bool supportsComputeShaders;
        private ComputeShader compute;
        private int kernelID;

        public static readonly string Name = "ColorSettings";

        private VisualElement root;
        private Color currentColor;
        /// <summary>
        /// Hue, saturation and value in x, y and z, each in 0..1; the slider shows hue times 360.
        /// </summary>
        private Vector3 hsvColor;
        private ColorParams myParams;
        private Image colorGradientField;
        private VisualElement colorGradientHandle;
        private VisualElement currentColorVisual;
        private Slider hueSlider;
        private TextField hexColorField;
        /// <summary>
        /// True from a pointer press on the square until release, leave or cancel; pointer moves
        /// change the color only while it is set.
        /// </summary>
        private bool isDragging;

        public override void Open(PanelParams parameters)
        {
            base.Open(parameters);
            myParams = parameters as ColorParams;
            isDragging = false;
            root = GetComponent<UIDocument>().rootVisualElement;
            var exitButton = root.Q<Button>("exitButton");
            exitButton.clicked += () => { MonoSingleton<UIController>.Instance.ClosePanel(Name); };
            currentColorVisual = root.Q("currentColor");
            hueSlider = root.Q<Slider>("hueSlider");
            hueSlider.RegisterValueChangedCallback(change =>
            {
                // The slider works in degrees, so 180 becomes hue 0.5.
                hsvColor.x = change.newValue / 360f;
                UpdateCurrentColorFromHSV();
            });
            hexColorField = root.Q<TextField>("hexColorField");
            hexColorField.RegisterValueChangedCallback(change =>
            {
                var text = change.newValue;
                // Input with or without a leading hash parses alike; text that fails to parse
                // leaves the color unchanged.
                if (!text.StartsWith("#"))
                {
                    text = "#" + text;
                }
                if (ColorUtility.TryParseHtmlString(text, out var result))
                {
                    UpdateCurrentColor(result);
                }
            });
            InitGradient();
            InitPresets();
            // Runs after InitGradient and InitPresets because it positions the handle and redraws
            // the square, which need the elements those cache.
            UpdateCurrentColor(myParams.StartColor);
        }

        private void InitPresets()
        {
            var preset1 = root.Q<Button>("presetButton1");
            preset1.style.unityBackgroundImageTintColor = presetcolors[0];
            preset1.clicked += () => { UpdateCurrentColor(presetcolors[0]); };
            var preset2 = root.Q<Button>("presetButton2");
            preset2.style.unityBackgroundImageTintColor = presetcolors[1];
            preset2.clicked += () => { UpdateCurrentColor(presetcolors[1]); };
            var preset3 = root.Q<Button>("presetButton3");
            preset3.style.unityBackgroundImageTintColor = presetcolors[2];
            preset3.clicked += () => { UpdateCurrentColor(presetcolors[2]); };
            var preset4 = root.Q<Button>("presetButton4");
            preset4.style.unityBackgroundImageTintColor = presetcolors[3];
            preset4.clicked += () => { UpdateCurrentColor(presetcolors[3]); };
        }

        void UpdateCurrentColor(Color color)
        {
            currentColor = color;
            // HSV is derived from the new color so the handle and slider follow it; HSV-driven
            // edits skip this step and keep their chosen hue even at zero value.
            Color.RGBToHSV(currentColor, out hsvColor.x, out hsvColor.y, out hsvColor.z);
            PositionHandle();
            UpdateCurrentColor();
        }

        void PositionHandle()
        {
            // Before the first layout pass the bounds are NaN, so the handle stays put; the
            // GeometryChangedEvent callback from InitGradient calls this again once sizes are
            // known.
            if (!float.IsNaN(colorGradientField.worldBound.height))
            {
                // Value 1 maps to the top edge and saturation 1 to the right, and subtracting half
                // the handle's size centres it; for a 200-high square and value 0.75, top is 50
                // minus half the handle height.
                colorGradientHandle.style.top = (1f - hsvColor.z) * colorGradientField.worldBound.height - colorGradientHandle.worldBound.height * 0.5f;
                colorGradientHandle.style.left = hsvColor.y * colorGradientField.worldBound.width - colorGradientHandle.worldBound.width * 0.5f;
            }
        }

        void UpdateCurrentColorFromHSV()
        {
            currentColor = Color.HSVToRGB(hsvColor.x, hsvColor.y, hsvColor.z);
            UpdateCurrentColor();
        }

        private void UpdateCurrentColor()
        {
            currentColorVisual.style.backgroundColor = currentColor;
            // WithoutNotify keeps these writes from firing the slider and hex callbacks, which
            // would feed the color back in again.
            hueSlider.SetValueWithoutNotify(hsvColor.x * 360f);
            hexColorField.SetValueWithoutNotify(ColorToHex(currentColor));
            RegenerateSVTexture();
            myParams.ColorChanged(currentColor);
        }

        private static string ColorToHex(Color32 color, bool alpha = false)
        {
            // The Color argument converts to Color32 bytes, so red 1, green 0.5, blue 0 gives
            // #FF8000.
            if (!alpha)
                return $"#{color.r:X2}{color.g:X2}{color.b:X2}";
            else
                return $"#{color.r:X2}{color.g:X2}{color.b:X2}{color.a:X2}";
        }

        void InitGradient()
        {
            colorGradientField = root.Q<Image>("colorPickerField");
            colorGradientField.RegisterCallback<PointerDownEvent>(evt => { isDragging = true; });
            colorGradientField.RegisterCallback<PointerMoveEvent>(OnPointerMove);
            colorGradientField.RegisterCallback<PointerUpEvent>(evt => { isDragging = false; });
            colorGradientField.RegisterCallback<PointerLeaveEvent>(evt => { isDragging = false; });
            colorGradientField.RegisterCallback<PointerCancelEvent>(evt => { isDragging = false; });
            colorGradientHandle = root.Q("handle");
            colorGradientField.RegisterCallback<GeometryChangedEvent>(change =>
            {
                PositionHandle();
            });
            // Outside play mode supportsComputeShaders stays false, so the square is drawn on the
            // CPU.
            if (Application.isPlaying)
            {
                supportsComputeShaders = SystemInfo.supportsComputeShaders;
                if (overrideComputeShader)
                {
                    supportsComputeShaders = false;
                }
                if (supportsComputeShaders)
                {
                    InitializeCompute();
                }
            }
        }

        void OnPointerMove(PointerMoveEvent evt)
        {
            if (isDragging)
            {
                var localPosition = evt.localPosition;
                // Clamping keeps saturation and value within 0..1 when the pointer drags past the
                // square's edges.
                localPosition.x = Mathf.Clamp(localPosition.x, 0, colorGradientField.worldBound.width);
                localPosition.y = Mathf.Clamp(localPosition.y, 0, colorGradientField.worldBound.height);
                colorGradientHandle.style.top = localPosition.y - colorGradientHandle.worldBound.height * 0.5f;
                colorGradientHandle.style.left = localPosition.x - colorGradientHandle.worldBound.width * 0.5f;
                // Inverse of PositionHandle: x over width gives saturation, and y counted from the
                // top gives value, so y 0 is value 1.
                hsvColor.y = localPosition.x / colorGradientField.worldBound.width;
                hsvColor.z = 1f - localPosition.y / colorGradientField.worldBound.height;
                UpdateCurrentColorFromHSV();
            }
        }

        private void InitializeCompute()
        {
            // The shader and render texture are created once and reused on later Open calls.
            if (compute == null)
            {
                compute = Resources.Load<ComputeShader>("Shaders/Compute/GenerateSVTexture");
                kernelID = compute.FindKernel("CSMain");
            }
            if (renderTexture == null)
            {
                renderTexture = new RenderTexture(textureWidth, textureHeight, 0, RenderTextureFormat.RGB111110Float)
                {
                    enableRandomWrite = true
                };
                renderTexture.Create();
            }
            colorGradientField.image = renderTexture;
        }

        private void RegenerateSVTexture()
        {
            if (supportsComputeShaders)
            {
                compute.SetTexture(kernelID, "Texture", renderTexture);
                // Groups are counted as if each covers 32 by 32 pixels, so 100 by 100 needs 4 by
                // 4.
                int[] threadGroups = { Mathf.CeilToInt(textureWidth / 32f), Mathf.CeilToInt(textureHeight / 32f), 1 };
                compute.SetFloats("TextureSize", new float[] { textureWidth, textureHeight });
                compute.SetFloat("Hue", hsvColor.x);
                compute.SetBool("linearColorSpace", QualitySettings.activeColorSpace == ColorSpace.Linear);
                compute.Dispatch(kernelID, threadGroups[0], threadGroups[1], threadGroups[2]);
            }
            else
            {
                if (texture == null)
                {
                    texture = new Texture2D(textureWidth, textureHeight)
                    {
                        hideFlags = HideFlags.DontSave,
                        wrapMode = TextureWrapMode.Clamp
                    };
                }
                // Columns hold saturation and rows hold value; Texture2D rows count from the
                // bottom, so value rises upward, matching PositionHandle.
                for (int S = 0; S < textureWidth; S++)
                {
                    var colors = new Color32[textureHeight];
                    for (int V = 0; V < textureHeight; V++)
                    {
                        colors[V] = Color.HSVToRGB(hsvColor.x, (float)S / textureWidth, (float)V / textureHeight);
                    }
                    texture.SetPixels32(S, 0, 1, textureHeight, colors);
                }
                texture.Apply();
                colorGradientField.image = texture;
            }
            // The hue strip does not depend on the current color, so it is built once; row i holds
            // hue (360 - i) / 360, giving 1 at row 0 and 1/360 at row 359.
            if (hueSliderTexture == null)
            {
                hueSliderTexture = new Texture2D(1, 360, TextureFormat.RGBA32, false, true)
                {
                    hideFlags = HideFlags.DontSave,
                    wrapMode = TextureWrapMode.Clamp
                };
                var colors = new Color32[360];
                for (int i = 0; i < 360; i++)
                {
                    colors[i] = Color.HSVToRGB((360 - i) / 360f, 1f, 1f);
                }
                hueSliderTexture.SetPixels32(colors);
                hueSliderTexture.Apply();
            }
            hueSlider.style.backgroundImage = hueSliderTexture;
        }
    }
}
