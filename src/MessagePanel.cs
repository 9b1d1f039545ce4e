/*
 * Shows one message with either an OK button or Yes and No buttons, chosen by the message type.
 * Each visible button records its answer and closes the panel through the UI controller, and
 * OnClose then hands the recorded answer to the caller's handler. Any close that bypasses the
 * buttons, such as escape, reports Cancel.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

namespace FrameWatch
{
    public class MessagePanelParams : PanelParams
    {
        public Action<DialogResult> AnswerHandler { get; set; }
        public string Message { get; set; }
        public MessageType Type { get; set; }
    }

    /// <summary>
    /// shows a message (ok) or asks a question (yes / no); closing answers the handler, escape answers cancel
    /// </summary>
    [RequireComponent(typeof(UIDocument))]
    public class MessagePanel : UIDialog
    {
        public static readonly string Name = "MessagePanel";

        private DialogResult answer;

        public override bool CanBeClosedWithEsc => true;

        public override void Open(PanelParams parameters)
        {
            base.Open(parameters);
            // The answer is reset on every Open, so a close without a button reports Cancel rather
            // than an answer left from an earlier opening.
            answer = DialogResult.Cancel;
            var messageParams = (MessagePanelParams)parameters;
            var root = GetComponent<UIDocument>().rootVisualElement;
            root.Q<Label>("message").text = messageParams.Message;
            var isQuestion = messageParams.Type == MessageType.YesNoQuestion;
            InitButton(root.Q<Button>("ok"), !isQuestion, DialogResult.OK);
            InitButton(root.Q<Button>("yes"), isQuestion, DialogResult.Yes);
            InitButton(root.Q<Button>("no"), isQuestion, DialogResult.No);
            MonoSingleton<GameController>.Instance.CurrentSettings.ApplyColor(root);
        }

        private void InitButton(Button button, bool isShown, DialogResult result)
        {
            button.style.display = isShown ? DisplayStyle.Flex : DisplayStyle.None;
            button.clicked += () =>
            {
                answer = result;
                MonoSingleton<UIController>.Instance.ClosePanel(this);
            };
        }

        /// <summary>
        /// A panel opened without a handler still closes, because the null handler is skipped.
        /// </summary>
        public override void OnClose()
        {
            base.OnClose();
            ((MessagePanelParams)Params).AnswerHandler?.Invoke(answer);
        }
    }
}
