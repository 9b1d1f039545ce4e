using UnityEngine;
using UnityEngine.UIElements;

namespace FrameWatch
{
    /// <summary>
    /// where the setup is done - select  players names, frames, etc
    /// </summary>
    [RequireComponent( typeof (UIDocument))]
    public class SetupScreen : UIDialog
    {
        public override void Open(PanelParams parameters)
        {
            base.Open(parameters);
            var root = GetComponent<UIDocument>().rootVisualElement;
            // allows click to close the panel
            root.RegisterCallback<ClickEvent>(click =>
            {
                MonoSingleton<UIController>.Instance.ClosePanel(this);
            });
            // Applied on each open, so colour changes made in settings show here.
            MonoSingleton<GameController>.Instance.CurrentSettings.ApplyColor(root);
        }
    }
}
