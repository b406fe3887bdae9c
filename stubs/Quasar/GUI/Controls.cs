// Stand-in for the Quasar engine: only the members Zombie Football calls.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Input;

namespace Quasar.GUI.Controls
{
    public enum ClickType
    {
        Press,
        Release,
    }

    /// <summary>
    /// A control that reads the input itself in Update.
    /// </summary>
    public class InteractiveControl : Control
    {
        public InteractiveControl(Layout layout)
            : base(layout)
        {
        }
    }

    /// <summary>
    /// A list of controls; the menu directions move the focus among its buttons and selectors.
    /// </summary>
    public class Group : Control
    {
        private readonly List<Control> children = new List<Control>();
        private Control focused;

        public Group(Layout layout)
            : base(layout)
        {
        }

        public IList<Control> Children { get { return children.AsReadOnly(); } }

        /// <summary>
        /// Raised by cancel while this group has the focus; true means handled.
        /// </summary>
        public event Func<Group, PlayerIndex, bool> OnCancel;

        public void AddControl(Control control)
        {
            control.Parent = this;
            children.Add(control);
        }

        /// <summary>
        /// The focused button or selector (the first one until the focus moves); null when there is none.
        /// </summary>
        public Control FocusedControl
        {
            get
            {
                if (focused == null || focused.Removed || focused.Parent != this)
                    focused = FirstFocusable(0);
                return focused;
            }
        }

        internal void RemoveControl(Control control)
        {
            int index = children.IndexOf(control);
            if (index < 0)
                return;
            bool wasFocused = control == focused;
            children.RemoveAt(index);
            control.Parent = null;
            if (wasFocused)
                focused = FirstFocusable(index) ?? FirstFocusable(0);
        }

        private Control FirstFocusable(int start)
        {
            for (int i = start; i < children.Count; i++)
            {
                if (children[i].Focusable && !children[i].Removed)
                    return children[i];
            }
            return null;
        }

        /// <summary>
        /// Moves the focus by delta focusable controls, wrapping around.
        /// </summary>
        internal void MoveFocus(int delta)
        {
            List<Control> focusable = new List<Control>();
            foreach (Control c in children)
            {
                if (c.Focusable && !c.Removed)
                    focusable.Add(c);
            }
            if (focusable.Count == 0)
                return;
            int index = focusable.IndexOf(FocusedControl);
            Control next = focusable[(index + delta + focusable.Count * 2) % focusable.Count];
            if (next == focused)
                return;
            focused = next;
            Console.WriteLine("[focus] " + next.DisplayText);
        }

        internal bool RaiseCancel(PlayerIndex who)
        {
            bool handled = false;
            if (OnCancel != null)
            {
                foreach (Func<Group, PlayerIndex, bool> handler in OnCancel.GetInvocationList())
                    handled |= handler(this, who);
            }
            return handled;
        }

        public override void Update()
        {
            foreach (Control c in children.ToArray())
            {
                if (!c.Removed)
                    c.Update();
            }
        }

        public override void Dispose()
        {
            foreach (Control c in children.ToArray())
                c.Dispose();
        }
    }

    /// <summary>
    /// A line of text.
    /// </summary>
    public class Label : Control
    {
        private string text = "";

        public Label(Layout layout)
            : base(layout)
        {
        }

        public Vector2 Position { get; set; }

        public Vector2 Size { get; set; }

        public string Text
        {
            get { return text; }
            set
            {
                string newText = value ?? "";
                if (newText == text)
                    return;
                text = newText;
                if (Layout != null && Layout.Shown)
                    Console.WriteLine("[text] " + text);
            }
        }

        public override string DisplayText { get { return text; } }
    }

    /// <summary>
    /// A line of "glyph text" hints, e.g. "[Esc] Back".
    /// </summary>
    public class ButtonInstructions : Control
    {
        private readonly List<string> instructions = new List<string>();

        public ButtonInstructions(Layout layout)
            : base(layout)
        {
        }

        public void AddInstructions(InputManager.MenuInputCodes code, string text)
        {
            instructions.Add(InputManager.GetInputGlyph(code) + " " + text);
        }

        public override string DisplayText { get { return string.Join("  ", instructions); } }
    }
}

namespace Quasar.GUI.Controls.GroupControls
{
    /// <summary>
    /// A menu button; Interact on it while focused raises OnInteraction.
    /// </summary>
    public class Button : Control
    {
        public Button(Layout layout)
            : base(layout)
        {
            Text = "";
        }

        public string Text { get; set; }

        public bool Focused
        {
            get
            {
                return Parent != null && !Removed && Parent.FocusedControl == this && Layout.FocusedGroup == Parent;
            }
        }

        public event Action<Button, PlayerIndex> OnInteraction;

        internal void Interact(PlayerIndex who)
        {
            if (OnInteraction != null)
                OnInteraction(this, who);
        }

        internal override bool Focusable { get { return true; } }

        public override string DisplayText { get { return Text; } }
    }

    /// <summary>
    /// A button with a list of options; left and right move the option (no wrap) and raise
    /// OnChange, so does setting CurrentOption to another option.
    /// </summary>
    public class Selector : Button
    {
        private readonly List<int> ids = new List<int>();
        private readonly List<string> texts = new List<string>();
        private int index = -1;

        public Selector(Layout layout)
            : base(layout)
        {
        }

        public event Action<Selector, int, string> OnChange;

        public void addOption(int id, string text)
        {
            ids.Add(id);
            texts.Add(text);
            if (index < 0)
                index = 0;
        }

        /// <summary>
        /// The id of the current option (-1 when there is none). Setting an id that is not an
        /// option changes nothing.
        /// </summary>
        public int CurrentOption
        {
            get { return index < 0 ? -1 : ids[index]; }
            set
            {
                int newIndex = ids.IndexOf(value);
                if (newIndex >= 0)
                    Select(newIndex);
            }
        }

        public string CurrentOptionValue { get { return index < 0 ? "" : texts[index]; } }

        public bool CanSelectPrevious { get { return index > 0; } }

        public bool CanSelectNext { get { return index >= 0 && index < ids.Count - 1; } }

        internal void SelectPrevious()
        {
            if (CanSelectPrevious)
                Select(index - 1);
        }

        internal void SelectNext()
        {
            if (CanSelectNext)
                Select(index + 1);
        }

        private void Select(int newIndex)
        {
            if (newIndex == index)
                return;
            index = newIndex;
            if (Layout != null && Layout.Shown)
                Console.WriteLine("[select] " + Text + ": " + CurrentOptionValue);
            if (OnChange != null)
                OnChange(this, ids[index], texts[index]);
        }

        public override string DisplayText { get { return Text + ": " + CurrentOptionValue; } }
    }
}

namespace Quasar.GUI.Elements
{
    /// <summary>
    /// The base of the visual of a group control (the template's button and selector items).
    /// </summary>
    public class GroupControlElement : Element
    {
        private readonly Control control;

        public GroupControlElement(Control control)
        {
            this.control = control;
        }

        protected Control Control { get { return control; } }
    }
}
