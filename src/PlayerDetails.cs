/*
 * A dialog for renaming one player of the current match. Open reads which player from a
 * PlayerDetailParams, fills the name field with that player's current name, labels the dialog with
 * 'A' or 'B', and applies the current color settings. Confirm copies the field back to the player
 * and closes the dialog; cancel closes it without writing anything.
 */
using UnityEngine;
using Loca;
using UnityEngine.UIElements;

namespace FrameWatch
{
    /// <summary>
    /// panel parameters for player details
    /// </summary>
    public class PlayerDetailParams : PanelParams
    {
        /// <summary>
        /// Index into the current match's Players array; 0 is shown as 'A' and any other value as
        /// 'B'.
        /// </summary>
        public int PlayerIndex { get; set; }
    }
    /// <summary>
    /// the panel of player details - name is the only thing needed now
    /// </summary>
    [RequireComponent( typeof (UIDocument))]
    public class PlayerDetails : UIDialog
    {
        private PlayerDetailParams playerDetailParams;
        private TextField playerNameField;
        /// <summary>
        /// Looked up again on every read, through the params stored in Open, so it must not be read
        /// before Open has run.
        /// </summary>
        private Player MyPlayer => MonoSingleton<GameController>.Instance.CurrentMatch.Players[playerDetailParams.PlayerIndex];
        public override void Open(PanelParams parameters)
        {
            base.Open(parameters);
            
            // If the parameters are some other PanelParams type, `as` gives null and every later
            // PlayerIndex read throws.
            playerDetailParams = parameters as PlayerDetailParams;
            
            var root = GetComponent<UIDocument>().rootVisualElement;
            root.Q<Button>("confirm").clicked += OnConfirmClicked;
            root.Q<Button>("cancel").clicked += OnCancelClicked;
            root.Q<Label>().text = string.Format(TextLocalization.Get("NamePlayer"), playerDetailParams.PlayerIndex == 0 ? 'A' : 'B');
            playerNameField = root.Q<TextField>("name");
            playerNameField.value = MyPlayer.Name;
            
            MonoSingleton<GameController>.Instance.CurrentSettings.ApplyColor(root);
        }
        
        private void OnConfirmClicked()
        {
            // The player's name changes only here, so edits are dropped on cancel.
            MyPlayer.Name = playerNameField.value;
            MonoSingleton<UIController>.Instance.ClosePanel(this);
        }

        private void OnCancelClicked()
        {
            MonoSingleton<UIController>.Instance.ClosePanel(this);
        }
    }
}
