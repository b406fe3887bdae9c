// Stand-in for the Quasar engine: only the members Zombie Football calls.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Template;

namespace Quasar.GUI
{
    /// <summary>
    /// Shows a layout: the title element and one element per control, as the layout's template
    /// creates them. Controls added to the layout later get their element on the next Update.
    /// It does not read input: the section calls Layout.Update.
    /// </summary>
    public class LayoutScene : Scene
    {
        private readonly Layout layout;
        private readonly Element root = new Element();
        private readonly HashSet<Control> shown = new HashSet<Control>();

        public LayoutScene(Layout layout)
        {
            this.layout = layout;
            Add(root);

            GameTemplate template = layout.Template;
            if (template != null)
            {
                Element title = template.CreateTitleElement(layout);
                if (title != null)
                    root.addChild(title);
            }
            AddNewControls();
        }

        public Layout Layout { get { return layout; } }

        public override void Update()
        {
            AddNewControls();
            base.Update();
        }

        private void AddNewControls()
        {
            GameTemplate template = layout.Template;
            foreach (Control control in layout.AllControls())
            {
                if (control.Removed || !shown.Add(control))
                    continue;
                Element element = template != null ? template.CreateControlElement(control) : null;
                if (element == null)
                    continue;

                // Group members are stacked downwards in their order.
                if (control.Parent != null)
                {
                    int row = control.Parent.Children.IndexOf(control);
                    element.Transform.Translation = new Vector3(0, 120 - row * 90, 0);
                }
                control.OnRemoved += c =>
                {
                    if (element.Parent != null)
                        element.Parent.removeChild(element);
                };
                root.addChild(element);
            }
        }
    }
}
