/*
 * Collects a whole number typed on an on-screen keypad and exposes it through Result, negated when
 * the panel is closed with the minus button. Open takes the starting number from
 * CalculatorPanelParams, wires the digit, erase, minus and plus buttons and a click on the element
 * named root, and colors text from the current settings. Digit and erase handlers edit the label
 * text, and Result parses that text when read, so the label is the only store of the entered
 * value.
 */
using UnityEngine;
using UnityEngine.UIElements;

namespace FrameWatch
{
    [RequireComponent(typeof(UIDocument))]
    public class Calculator : UIDialog
    {
        private Label resultLabel;
        /// <summary>
        /// Set only by FoulClicked and cleared on each Open; when true, Result returns the negated
        /// value.
        /// </summary>
        private bool isFoul;

        public int Result
        {
            get
            {
                // A failed parse, such as on empty text, leaves result at 0, so Result is then 0
                // whatever isFoul holds; text 12 with isFoul set gives -12.
                int.TryParse(resultLabel.text, out var result);
                if (!isFoul)
                {
                    return result;
                }
                return result * -1;
            }
        }

        public override void Open(PanelParams parameters)
        {
            base.Open(parameters);
            isFoul = false;
            var root = GetComponent<UIDocument>().rootVisualElement;
            resultLabel = root.Q<Label>();
            var calculatorParams = (CalculatorPanelParams)parameters;
            // Zero or a negative starting number opens with an empty label instead of its digits.
            if (calculatorParams.Number > 0)
            {
                resultLabel.text = calculatorParams.Number.ToString();
            }
            else
            {
                resultLabel.text = string.Empty;
            }
            root.Q<Button>("1").clickable.clickedWithEventInfo += NumberClicked;
            root.Q<Button>("2").clickable.clickedWithEventInfo += NumberClicked;
            root.Q<Button>("3").clickable.clickedWithEventInfo += NumberClicked;
            root.Q<Button>("4").clickable.clickedWithEventInfo += NumberClicked;
            root.Q<Button>("5").clickable.clickedWithEventInfo += NumberClicked;
            root.Q<Button>("6").clickable.clickedWithEventInfo += NumberClicked;
            root.Q<Button>("7").clickable.clickedWithEventInfo += NumberClicked;
            root.Q<Button>("8").clickable.clickedWithEventInfo += NumberClicked;
            root.Q<Button>("9").clickable.clickedWithEventInfo += NumberClicked;
            root.Q<Button>("0").clickable.clickedWithEventInfo += NumberClicked;
            root.Q<Button>("arrow").clicked += EraseClicked;
            root.Q<Button>("minus").clicked += FoulClicked;
            root.Q<Button>("plus").clicked += DoneClicked;
            // Clicks bubble up to root, so only a click whose target is the element named root
            // itself, not a child such as a button, closes the panel.
            root.RegisterCallback<ClickEvent>(click =>
            {
                var visualElement = click.target as VisualElement;
                if (visualElement != null && visualElement.name == "root")
                {
                    MonoSingleton<UIController>.Instance.ClosePanel(this);
                }
            });
            UpdateColor();
        }

        private void UpdateColor()
        {
            var frontColor = MonoSingleton<GameController>.Instance.CurrentSettings.FrontColor;
            var rootElement = GetComponent<UIDocument>().rootVisualElement;
            rootElement.Query(className: "frontcolor").ForEach(element =>
            {
                element.style.color = frontColor;
                element.style.unityBackgroundImageTintColor = frontColor;
            });
            var scoreColor = MonoSingleton<GameController>.Instance.CurrentSettings.PointsColor;
            rootElement.Query(className: "scorecolor").ForEach(element =>
            {
                element.style.color = scoreColor;
                element.style.unityBackgroundImageTintColor = scoreColor;
            });
        }

        void DoneClicked()
        {
            MonoSingleton<UIController>.Instance.ClosePanel(this);
        }

        void FoulClicked()
        {
            isFoul = true;
            MonoSingleton<UIController>.Instance.ClosePanel(this);
        }

        void EraseClicked()
        {
            // The guard keeps Substring from running on empty text; 123 becomes 12.
            if (resultLabel.text.Length > 0)
            {
                resultLabel.text = resultLabel.text.Substring(0, resultLabel.text.Length - 1);
            }
        }

        void NumberClicked(EventBase obj)
        {
            var button = obj.target as Button;
            if (button != null)
            {
                // The digit comes from the clicked button's own text, which lets one handler serve
                // all ten digit buttons.
                resultLabel.text += button.text;
            }
        }
    }
}
