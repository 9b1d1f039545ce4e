using UnityEngine.UIElements;

namespace FrameWatch
{
    /// <summary>
    /// tabs are the elements of class "tab"; clicking the tab named "xTab" shows the element named "xContent" and hides the other contents
    /// </summary>
    public class TabbedMenuController
    {
        private readonly VisualElement root;

        public TabbedMenuController(VisualElement root)
        {
            this.root = root;
        }

        public void Initialize()
        {
            root.Query(className: "tab").ForEach(tab => tab.RegisterCallback<ClickEvent>(click => Select(tab)));
            Select(root.Q(className: "tab"));
        }

        private void Select(VisualElement selectedTab)
        {
            root.Query(className: "tab").ForEach(tab =>
            {
                var content = root.Q(tab.name.Replace("Tab", "Content"));
                content.style.display = tab == selectedTab ? DisplayStyle.Flex : DisplayStyle.None;
            });
        }
    }
}
