/*
 * Drives the scoreboard panel. Open finds the document root, wires every button, and then colours
 * and refreshes the view, and the listeners set in Awake reuse Refresh and UpdateColor. Every
 * score, undo, frame or player change goes to the current match and then through OnMatchChanged,
 * which redraws from the match and saves it, so the view holds no scores of its own.
 */
using UnityEngine;
using Loca;
using UnityEngine.UIElements;

namespace FrameWatch
{
    /// <summary>
    /// the scoreboard: names, scores, frames won and the current frame; the panel that opens all the others
    /// </summary>
    [RequireComponent(typeof(UIDocument))]
    public class Board : UIDialog
    {
        private VisualElement root;

        /// <summary>
        /// This is a getter, not a stored field, so the handlers always act on whatever match the
        /// controller holds at that moment.
        /// </summary>
        private Match CurrentMatch => MonoSingleton<GameController>.Instance.CurrentMatch;

        /// <summary>
        /// Refresh and UpdateColor read root, which only Open sets, so these messages must not
        /// arrive before the first Open.
        /// </summary>
        private void Awake()
        {
            Messenger.AddListener(Messages.ColorChanged, UpdateColor);
            Messenger.AddListener(Messages.NewMatchStarted, Refresh);
            Messenger.AddListener(Messages.InputModeChanged, Refresh);
        }

        public override void Open(PanelParams parameters)
        {
            base.Open(parameters);
            root = GetComponent<UIDocument>().rootVisualElement;
            for (var playerIndex = 0; playerIndex < 2; playerIndex++)
                InitPlayer(playerIndex, Side(playerIndex));
            root.Q<Button>("undo").clicked += OnUndoClicked;
            root.Q<Button>("nextFrame").clicked += () =>
            {
                CurrentMatch.StartNewFrame();
                OnMatchChanged();
            };
            root.Q<Button>("settings").clicked += () => MonoSingleton<UIController>.Instance.OpenPanel(SettingsPanel.Name);
            root.Q<Button>("newMatch").clicked += () => MonoSingleton<UIController>.Instance.AskQuestion(TextLocalization.Get("NewMatchQuestion"), answer =>
            {
                if (answer == DialogResult.Yes)
                    MonoSingleton<GameController>.Instance.StartNewMatch();
            });
            UpdateColor();
            Refresh();
        }

        // the letter that the player's elements are named with
        private static string Side(int playerIndex) => playerIndex == 0 ? "A" : "B";

        private void InitPlayer(int playerIndex, string side)
        {
            root.Q<Button>("name" + side).clicked += () => MonoSingleton<UIController>.Instance.OpenPanel<PlayerDetails>(new PlayerDetailParams
            {
                PlayerIndex = playerIndex,
                CallbackOnExit = panel => OnMatchChanged()
            });
            // The calculator's result is added when the panel closes, so a result of 0 is dropped
            // by AddScore.
            root.Q<Button>("score" + side).clicked += () => MonoSingleton<UIController>.Instance.OpenPanel<Calculator>(new CalculatorPanelParams
            {
                CallbackOnExit = panel => AddScore(playerIndex, ((Calculator)panel).Result)
            });
            for (var ball = 1; ball <= 7; ball++)
            {
                // The for variable is one variable shared by all the closures, so without this
                // copy every ball button would add 8, its value after the loop; with it, ballB5
                // adds 5 to player index 1.
                var points = ball;
                root.Q<Button>("ball" + side + ball).clicked += () => AddScore(playerIndex, points);
            }
        }

        private void AddScore(int playerIndex, int score)
        {
            // nothing typed adds nothing
            if (score == 0)
                return;
            CurrentMatch.AddNewScore(playerIndex, score);
            OnMatchChanged();
        }

        private void OnUndoClicked()
        {
            // Undo reaches only the current frame: an empty frame does nothing, and earlier frames
            // are left alone.
            var scores = CurrentMatch.CurrentFrame.Scores;
            if (scores.Count == 0)
                return;
            CurrentMatch.CurrentFrame.RemoveScore(scores.Count - 1);
            OnMatchChanged();
        }

        private void OnMatchChanged()
        {
            Refresh();
            MonoSingleton<GameController>.Instance.SaveCurrentMatch();
        }

        private void Refresh()
        {
            var match = CurrentMatch;
            // Ball rows show only in ball input mode, and the InputModeChanged listener reruns
            // this on that message.
            var ballsDisplay = MonoSingleton<GameController>.Instance.CurrentSettings.UseBallInputMode ? DisplayStyle.Flex : DisplayStyle.None;
            for (var playerIndex = 0; playerIndex < 2; playerIndex++)
            {
                var side = Side(playerIndex);
                root.Q<Button>("name" + side).text = match.Players[playerIndex].Name;
                root.Q<Button>("score" + side).text = match.CurrentFrame.GetScore(playerIndex).ToString();
                root.Q<Label>("frames" + side).text = match.GetFramesWon(playerIndex).ToString();
                root.Q("balls" + side).style.display = ballsDisplay;
            }
            // The index is zero-based, so CurrentFrameIndex 2 of NbFrames 5 shows "3 / 5".
            root.Q<Label>("frame").text = string.Format("{0} / {1}", match.CurrentFrameIndex + 1, match.NbFrames);
        }

        private void UpdateColor()
        {
            MonoSingleton<GameController>.Instance.CurrentSettings.ApplyColor(root);
        }
    }
}
