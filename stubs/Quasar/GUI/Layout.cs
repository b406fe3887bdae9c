// Stand-in for the Quasar engine: only the members Zombie Football calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.GameUtils.Template;
using Quasar.Global;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using Quasar.Language;

namespace Quasar.GUI
{
    public enum DialogOptions
    {
        Ok,
        OkCancel,
        OkNo,
        YesNo,
    }

    public enum DialogResult
    {
        Ok,
        Cancel,
        Yes,
        No,
    }

    public enum TextInputDialogResult
    {
        Ok,
        Cancel,
    }

    /// <summary>
    /// A screen of controls: groups of buttons and selectors, labels and custom controls, with its
    /// dialogs. Update, called once a frame by the section that shows the layout, does all of its
    /// menu input.
    /// </summary>
    public class Layout
    {
        private readonly string name;
        private readonly string templateKey;
        private readonly List<Control> controls = new List<Control>();
        private readonly Queue<Dialog> pendingDialogs = new Queue<Dialog>();
        private Dialog dialog;
        private long lastUpdateFrame = long.MinValue;

        public Layout(string name, string title, string templateKey)
        {
            this.name = name;
            this.templateKey = templateKey;
            Title = title;
        }

        /// <summary>
        /// Reads Content/Layouts/&lt;name&gt;.xml (format in the Layouts folder); titles and texts are
        /// text keys. The template is the file's "template" attribute, else the first registered.
        /// </summary>
        public static Layout Load(string name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Content", "Layouts", name + ".xml");
            XElement root = XDocument.Load(path).Root;

            string template = (string)root.Attribute("template") ?? TemplateManager.Templates.DefaultKey;
            Layout layout = new Layout(name, LanguageManager.Texts[(string)root.Attribute("title") ?? ""], template);

            foreach (XElement element in root.Elements())
            {
                Control control = CreateControl(layout, element);
                if (control != null)
                    layout.AddControl(control);
            }
            return layout;
        }

        private static Control CreateControl(Layout layout, XElement element)
        {
            string text = LanguageManager.Texts[(string)element.Attribute("text") ?? ""];
            Control control;
            switch (element.Name.LocalName)
            {
                case "Group":
                    Group group = new Group(layout);
                    foreach (XElement child in element.Elements())
                    {
                        Control c = CreateControl(layout, child);
                        if (c != null)
                            group.AddControl(c);
                    }
                    control = group;
                    break;
                case "Button":
                    control = new Button(layout) { Text = text };
                    break;
                case "Selector":
                    control = new Selector(layout) { Text = text };
                    break;
                case "Label":
                    control = new Label(layout) { Text = text };
                    break;
                default:
                    return null;
            }
            control.Name = (string)element.Attribute("name") ?? "";
            return control;
        }

        public string Name { get { return name; } }

        public string Title { get; set; }

        public string TemplateKey { get { return templateKey; } }

        /// <summary>
        /// The template that gives the controls their look (null when none is registered).
        /// </summary>
        public GameTemplate Template { get { return templateKey == null ? null : TemplateManager.Templates[templateKey]; } }

        /// <summary>
        /// Top-level controls, in order.
        /// </summary>
        public IList<Control> Controls { get { return controls.AsReadOnly(); } }

        /// <summary>
        /// Raised by cancel when the focused group did not handle it; true means handled.
        /// </summary>
        public event Func<Layout, PlayerIndex, bool> OnCancel;

        /// <summary>
        /// True once the layout has been updated (shown).
        /// </summary>
        internal bool Shown { get { return lastUpdateFrame != long.MinValue; } }

        #region Controls

        public void AddControl(Control control)
        {
            control.Parent = null;
            controls.Add(control);
        }

        /// <summary>
        /// The control at "Group/Control" (or "Control" at the top level); null when there is none.
        /// </summary>
        public Control GetControl(string path)
        {
            string[] parts = path.Split('/');
            IList<Control> level = controls;
            Control found = null;
            foreach (string part in parts)
            {
                if (level == null)
                    return null;
                found = null;
                foreach (Control c in level)
                {
                    if (c.Name == part)
                    {
                        found = c;
                        break;
                    }
                }
                if (found == null)
                    return null;
                Group group = found as Group;
                level = group != null ? group.Children : null;
            }
            return found;
        }

        public void Remove(string path)
        {
            Control control = GetControl(path);
            if (control == null)
                return;
            if (control.Parent != null)
                control.Parent.RemoveControl(control);
            else
                controls.Remove(control);
            control.MarkRemoved();
        }

        /// <summary>
        /// Every control: top-level ones, and each group followed by its children.
        /// </summary>
        internal List<Control> AllControls()
        {
            List<Control> all = new List<Control>();
            foreach (Control c in controls)
            {
                all.Add(c);
                Group group = c as Group;
                if (group != null)
                    all.AddRange(group.Children);
            }
            return all;
        }

        /// <summary>
        /// The group that has the focus: the first one with a button or selector.
        /// </summary>
        internal Group FocusedGroup
        {
            get
            {
                foreach (Control c in controls)
                {
                    Group group = c as Group;
                    if (group != null && group.FocusedControl != null)
                        return group;
                }
                return null;
            }
        }

        public void Dispose()
        {
            foreach (Control c in controls.ToArray())
                c.Dispose();
        }

        #endregion

        #region Update

        public void Update()
        {
            if (lastUpdateFrame < InputManager.Frame - 1)
                Console.WriteLine("[layout] " + Title + ": " + DescribeControls());
            lastUpdateFrame = InputManager.Frame;

            if (dialog != null)
            {
                UpdateDialog();
                return;
            }

            PlayerIndex who;
            Group group = FocusedGroup;
            if (group != null)
            {
                if (InputManager.MenuUpRepeat())
                    group.MoveFocus(-1);
                if (InputManager.MenuDownRepeat())
                    group.MoveFocus(1);

                Selector selector = group.FocusedControl as Selector;
                if (selector != null)
                {
                    if (InputManager.MenuLeftRepeat())
                        selector.SelectPrevious();
                    if (InputManager.MenuRightRepeat())
                        selector.SelectNext();
                }

                Button button = group.FocusedControl as Button;
                if (button != null && InputManager.Pressed(InputManager.MenuInputCodes.Interact, out who))
                    button.Interact(who);
            }

            if (dialog == null && InputManager.MenuCancel(out who))
                Cancel(group, who);

            if (dialog != null)
                return;

            foreach (Control c in controls.ToArray())
            {
                if (!c.Removed)
                    c.Update();
            }
        }

        private void Cancel(Group group, PlayerIndex who)
        {
            if (group != null && group.RaiseCancel(who))
                return;
            if (OnCancel != null)
            {
                foreach (Func<Layout, PlayerIndex, bool> handler in OnCancel.GetInvocationList())
                    handler(this, who);
            }
        }

        private string DescribeControls()
        {
            List<string> items = new List<string>();
            foreach (Control c in AllControls())
            {
                string text = c.DisplayText;
                if (string.IsNullOrEmpty(text))
                    continue;
                Button button = c as Button;
                items.Add((button != null && button.Focused ? ">" : "") + text);
            }
            return string.Join(" | ", items);
        }

        #endregion

        #region Dialogs

        public bool IsDialogShown { get { return dialog != null; } }

        public void ShowMessage(string title, string text)
        {
            Show(new Dialog(title, text, DialogOptions.Ok, 0, null) { IsMessage = true });
        }

        public void ShowDialog(string title, string text, DialogOptions options, Action<DialogResult, PlayerIndex> callback)
        {
            ShowDialog(title, text, options, 0, callback);
        }

        /// <summary>
        /// A dialog that accepts input only after delayMs milliseconds (Timer.DefaultTimer).
        /// </summary>
        public void ShowDialog(string title, string text, DialogOptions options, int delayMs, Action<DialogResult, PlayerIndex> callback)
        {
            Show(new Dialog(title, text, options, delayMs, callback));
        }

        /// <summary>
        /// A text field typed from the keyboard (InputManager.TextInput); Enter answers Ok with the
        /// text, Escape answers Cancel, Backspace deletes.
        /// </summary>
        public void ShowTextInput(string title, string description, string defaultText, Action<TextInputDialogResult, PlayerIndex, string> callback)
        {
            Dialog d = new Dialog(title, description, DialogOptions.OkCancel, 0, null);
            d.IsTextInput = true;
            d.DefaultText = defaultText ?? "";
            d.Typed.Append(d.DefaultText);
            d.TextCallback = callback;
            Show(d);
        }

        private void Show(Dialog d)
        {
            if (dialog == null)
                Open(d);
            else
                pendingDialogs.Enqueue(d);
        }

        private void Open(Dialog d)
        {
            dialog = d;
            d.AcceptAfter = Timer.DefaultTimer.TotalTime + d.DelayMs;
            if (d.IsTextInput)
                Console.WriteLine("[input] " + d.Title + ": " + d.Text + " [" + d.DefaultText + "]");
            else if (d.IsMessage)
                Console.WriteLine("[message] " + d.Title + ": " + d.Text);
            else
                Console.WriteLine("[dialog] " + d.Title + ": " + d.Text + " (" + d.DescribeChoices() + ")");
        }

        private void UpdateDialog()
        {
            Dialog d = dialog;
            if (Timer.DefaultTimer.TotalTime < d.AcceptAfter)
                return;

            PlayerIndex who;
            if (d.IsTextInput)
            {
                d.Typed.Append(InputManager.TypedText);
                if (InputManager.KeyPressed(Keys.Back) && d.Typed.Length > 0)
                    d.Typed.Length--;

                if (InputManager.Pressed(InputManager.MenuInputCodes.Interact, out who))
                    CloseTextInput(TextInputDialogResult.Ok, who);
                else if (InputManager.Pressed(InputManager.MenuInputCodes.Cancel, out who))
                    CloseTextInput(TextInputDialogResult.Cancel, who);
                return;
            }

            if (d.Choices.Length > 1)
            {
                int move = 0;
                if (InputManager.MenuLeftRepeat() || InputManager.MenuUpRepeat())
                    move--;
                if (InputManager.MenuRightRepeat() || InputManager.MenuDownRepeat())
                    move++;
                if (move != 0)
                {
                    d.Focus = (d.Focus + move + d.Choices.Length) % d.Choices.Length;
                    Console.WriteLine("[focus] " + d.Choices[d.Focus]);
                }
            }

            if (InputManager.Pressed(InputManager.MenuInputCodes.Interact, out who))
                Answer(d.Choices[d.Focus], who);
            else if (InputManager.Pressed(InputManager.MenuInputCodes.Cancel, out who))
                Answer(d.CancelResult, who);
        }

        private void Answer(DialogResult result, PlayerIndex who)
        {
            Dialog d = dialog;
            Console.WriteLine((d.IsMessage ? "[message] -> " : "[dialog] -> ") + result);
            CloseCurrent();
            if (d.Callback != null)
                d.Callback(result, who);
        }

        private void CloseTextInput(TextInputDialogResult result, PlayerIndex who)
        {
            Dialog d = dialog;
            string text = d.Typed.ToString();
            Console.WriteLine("[input] -> " + result + " \"" + text + "\"");
            CloseCurrent();
            if (d.TextCallback != null)
                d.TextCallback(result, who, text);
        }

        private void CloseCurrent()
        {
            dialog = null;
            if (pendingDialogs.Count > 0)
                Open(pendingDialogs.Dequeue());
        }

        /// <summary>
        /// A modal dialog, message or text input of a layout.
        /// </summary>
        private class Dialog
        {
            public Dialog(string title, string text, DialogOptions options, int delayMs, Action<DialogResult, PlayerIndex> callback)
            {
                Title = title;
                Text = text;
                DelayMs = delayMs;
                Callback = callback;
                switch (options)
                {
                    case DialogOptions.OkCancel:
                        Choices = new DialogResult[] { DialogResult.Ok, DialogResult.Cancel };
                        CancelResult = DialogResult.Cancel;
                        break;
                    case DialogOptions.OkNo:
                        Choices = new DialogResult[] { DialogResult.Ok, DialogResult.No };
                        CancelResult = DialogResult.No;
                        break;
                    case DialogOptions.YesNo:
                        Choices = new DialogResult[] { DialogResult.Yes, DialogResult.No };
                        CancelResult = DialogResult.No;
                        break;
                    default:
                        Choices = new DialogResult[] { DialogResult.Ok };
                        CancelResult = DialogResult.Ok;
                        break;
                }
            }

            public string Title;
            public string Text;
            public int DelayMs;
            public long AcceptAfter;
            public DialogResult[] Choices;
            public DialogResult CancelResult;
            public int Focus;
            public bool IsMessage;
            public bool IsTextInput;
            public string DefaultText;
            public StringBuilder Typed = new StringBuilder();
            public Action<DialogResult, PlayerIndex> Callback;
            public Action<TextInputDialogResult, PlayerIndex, string> TextCallback;

            public string DescribeChoices()
            {
                List<string> names = new List<string>();
                for (int i = 0; i < Choices.Length; i++)
                    names.Add((i == Focus ? ">" : "") + Choices[i]);
                return string.Join("/", names);
            }
        }

        #endregion
    }

    /// <summary>
    /// The base of the GUI controls.
    /// </summary>
    public class Control
    {
        private readonly Layout layout;

        public Control(Layout layout)
        {
            this.layout = layout;
            Name = "";
        }

        public Layout Layout { get { return layout; } }

        public string Name { get; set; }

        /// <summary>
        /// The group holding this control; null at the top level of the layout.
        /// </summary>
        public Group Parent { get; internal set; }

        public bool Removed { get; private set; }

        public event Action<Control> OnRemoved;

        public virtual string ControlType { get { return GetType().Name; } }

        public virtual bool CheckClick(ClickType type, Vector2 position)
        {
            return false;
        }

        public virtual void Update()
        {
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// How the control is listed on the console; null leaves it out.
        /// </summary>
        public virtual string DisplayText { get { return null; } }

        /// <summary>
        /// True for controls that take the focus (buttons and selectors).
        /// </summary>
        internal virtual bool Focusable { get { return false; } }

        internal void MarkRemoved()
        {
            Removed = true;
            if (OnRemoved != null)
                OnRemoved(this);
        }
    }
}
