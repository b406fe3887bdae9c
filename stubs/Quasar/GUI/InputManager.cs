// Stand-in for the Quasar engine: only the members Zombie Football calls.
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Quasar.Input
{
    /// <summary>
    /// Menu input from the keyboard and the gamepads. The host gives the states of each frame to
    /// Update; the menu queries are true on the press edge between two Updates (the Repeat ones
    /// also repeat while held).
    /// Keyboard: arrows, Enter = Interact/Select, Escape = Cancel/Back, Tab = Secondary,
    /// Space = Terciary, C = Custom. Gamepad: dpad/left stick, A = Interact, B = Cancel,
    /// X = Secondary, Y = Terciary, Back = Back, Start = Select.
    /// </summary>
    public class InputManager
    {
        public enum MenuInputCodes
        {
            Up,
            Down,
            Left,
            Right,
            Interact,
            Cancel,
            Secondary,
            Terciary,
            Custom,
            Select,
            Back,
            ShowPlayerCard,
        }

        /// <summary>
        /// Frames a direction is held before it repeats, then frames between repeats.
        /// </summary>
        const int RepeatDelay = 24;
        const int RepeatInterval = 6;
        const float StickThreshold = 0.5f;

        private static InputManager instance;

        private static KeyboardState keyboard;
        private static KeyboardState previousKeyboard;
        private static GamePadState[] pads = new GamePadState[4];
        private static GamePadState[] previousPads = new GamePadState[4];
        private static readonly int[] heldFrames = new int[4];

        private static readonly List<PlayerIndex> playerIndices = new List<PlayerIndex>();
        private static PlayerIndex? forcedIndex;

        private static readonly StringBuilder pendingText = new StringBuilder();
        private static string typedText = "";

        private static long frame;

        public static InputManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new InputManager();
                return instance;
            }
        }

        public InputGroup CreateInputGroup()
        {
            return new InputGroup();
        }

        /// <summary>
        /// Takes the input states of a new frame. Pads missing from the array count as
        /// disconnected.
        /// </summary>
        public static void Update(KeyboardState keyboardState, GamePadState[] padStates)
        {
            previousKeyboard = keyboard;
            keyboard = keyboardState;

            GamePadState[] swap = previousPads;
            previousPads = pads;
            pads = swap;
            for (int i = 0; i < 4; i++)
                pads[i] = padStates != null && i < padStates.Length ? padStates[i] : new GamePadState();

            for (int code = 0; code < 4; code++)
            {
                if (IsHeld((MenuInputCodes)code))
                    heldFrames[code]++;
                else
                    heldFrames[code] = 0;
            }

            typedText = pendingText.ToString();
            pendingText.Length = 0;

            frame++;
        }

        /// <summary>
        /// A typed character (the host forwards Window.TextInput). Control characters are left to
        /// the keys (Enter, Escape, Back).
        /// </summary>
        public static void TextInput(char c)
        {
            if (!char.IsControl(c))
                pendingText.Append(c);
        }

        /// <summary>
        /// Characters typed before the last Update.
        /// </summary>
        internal static string TypedText { get { return typedText; } }

        /// <summary>
        /// Number of Updates so far.
        /// </summary>
        internal static long Frame { get { return frame; } }

        internal static KeyboardState Keyboard { get { return keyboard; } }
        internal static KeyboardState PreviousKeyboard { get { return previousKeyboard; } }

        internal static GamePadState Pad(PlayerIndex index)
        {
            return pads[(int)index];
        }

        internal static GamePadState PreviousPad(PlayerIndex index)
        {
            return previousPads[(int)index];
        }

        internal static bool KeyPressed(Keys key)
        {
            return keyboard.IsKeyDown(key) && !previousKeyboard.IsKeyDown(key);
        }

        #region Player indices

        public static IList<PlayerIndex> PlayerIndices { get { return playerIndices; } }

        /// <summary>
        /// When false (the default) and some indices are set, only those pads drive the menus.
        /// </summary>
        public static bool IgnoreIndices { get; set; }

        public static void ClearIndices()
        {
            playerIndices.Clear();
        }

        public static void SetIndex(PlayerIndex index)
        {
            if (!playerIndices.Contains(index))
                playerIndices.Add(index);
        }

        /// <summary>
        /// Only this pad (and the keyboard) drives the menus until cleared.
        /// </summary>
        public static void SetForcedPlayerIndex(PlayerIndex index)
        {
            forcedIndex = index;
        }

        public static void ClearForcedPlayerIndex()
        {
            forcedIndex = null;
        }

        private static bool Accepts(PlayerIndex index)
        {
            if (forcedIndex.HasValue)
                return forcedIndex.Value == index;
            if (!IgnoreIndices && playerIndices.Count > 0)
                return playerIndices.Contains(index);
            return true;
        }

        /// <summary>
        /// The player the keyboard speaks for.
        /// </summary>
        private static PlayerIndex KeyboardIndex
        {
            get
            {
                if (forcedIndex.HasValue)
                    return forcedIndex.Value;
                if (!IgnoreIndices && playerIndices.Count > 0)
                    return playerIndices[0];
                return PlayerIndex.One;
            }
        }

        #endregion

        #region Menu queries

        public static bool MenuInteract()
        {
            PlayerIndex who;
            return Pressed(MenuInputCodes.Interact, out who);
        }

        public static bool MenuInteract(ref PlayerIndex who)
        {
            PlayerIndex pressed;
            if (Pressed(MenuInputCodes.Interact, out pressed))
            {
                who = pressed;
                return true;
            }
            return false;
        }

        public static bool MenuCancel()
        {
            PlayerIndex who;
            return Pressed(MenuInputCodes.Cancel, out who);
        }

        public static bool MenuCancel(out PlayerIndex who)
        {
            return Pressed(MenuInputCodes.Cancel, out who);
        }

        public static bool MenuSecondary()
        {
            PlayerIndex who;
            return Pressed(MenuInputCodes.Secondary, out who);
        }

        public static bool MenuTerciary(out PlayerIndex who)
        {
            return Pressed(MenuInputCodes.Terciary, out who);
        }

        public static bool MenuUpRepeat()
        {
            return Repeat(MenuInputCodes.Up);
        }

        public static bool MenuDownRepeat()
        {
            return Repeat(MenuInputCodes.Down);
        }

        public static bool MenuLeftRepeat()
        {
            return Repeat(MenuInputCodes.Left);
        }

        public static bool MenuRightRepeat()
        {
            return Repeat(MenuInputCodes.Right);
        }

        /// <summary>
        /// True when the code went down on the keyboard or on an accepted pad since the previous
        /// Update; who is the player that pressed it.
        /// </summary>
        internal static bool Pressed(MenuInputCodes code, out PlayerIndex who)
        {
            if (KeyDown(keyboard, code) && !KeyDown(previousKeyboard, code))
            {
                who = KeyboardIndex;
                return true;
            }
            for (int i = 0; i < 4; i++)
            {
                PlayerIndex index = (PlayerIndex)i;
                if (Accepts(index) && PadDown(pads[i], code) && !PadDown(previousPads[i], code))
                {
                    who = index;
                    return true;
                }
            }
            who = KeyboardIndex;
            return false;
        }

        private static bool Repeat(MenuInputCodes direction)
        {
            int held = heldFrames[(int)direction];
            if (held == 1)
                return true;
            return held > RepeatDelay && (held - RepeatDelay) % RepeatInterval == 0;
        }

        private static bool IsHeld(MenuInputCodes code)
        {
            if (KeyDown(keyboard, code))
                return true;
            for (int i = 0; i < 4; i++)
            {
                if (Accepts((PlayerIndex)i) && PadDown(pads[i], code))
                    return true;
            }
            return false;
        }

        private static bool KeyDown(KeyboardState k, MenuInputCodes code)
        {
            switch (code)
            {
                case MenuInputCodes.Up: return k.IsKeyDown(Keys.Up);
                case MenuInputCodes.Down: return k.IsKeyDown(Keys.Down);
                case MenuInputCodes.Left: return k.IsKeyDown(Keys.Left);
                case MenuInputCodes.Right: return k.IsKeyDown(Keys.Right);
                case MenuInputCodes.Interact:
                case MenuInputCodes.Select: return k.IsKeyDown(Keys.Enter);
                case MenuInputCodes.Cancel:
                case MenuInputCodes.Back: return k.IsKeyDown(Keys.Escape);
                case MenuInputCodes.Secondary:
                case MenuInputCodes.ShowPlayerCard: return k.IsKeyDown(Keys.Tab);
                case MenuInputCodes.Terciary: return k.IsKeyDown(Keys.Space);
                case MenuInputCodes.Custom: return k.IsKeyDown(Keys.C);
            }
            return false;
        }

        private static bool PadDown(GamePadState p, MenuInputCodes code)
        {
            if (!p.IsConnected)
                return false;
            Vector2 stick = p.ThumbSticks.Left;
            switch (code)
            {
                case MenuInputCodes.Up: return p.IsButtonDown(Buttons.DPadUp) || stick.Y > StickThreshold;
                case MenuInputCodes.Down: return p.IsButtonDown(Buttons.DPadDown) || stick.Y < -StickThreshold;
                case MenuInputCodes.Left: return p.IsButtonDown(Buttons.DPadLeft) || stick.X < -StickThreshold;
                case MenuInputCodes.Right: return p.IsButtonDown(Buttons.DPadRight) || stick.X > StickThreshold;
                case MenuInputCodes.Interact: return p.IsButtonDown(Buttons.A);
                case MenuInputCodes.Cancel: return p.IsButtonDown(Buttons.B);
                case MenuInputCodes.Secondary:
                case MenuInputCodes.ShowPlayerCard: return p.IsButtonDown(Buttons.X);
                case MenuInputCodes.Terciary: return p.IsButtonDown(Buttons.Y);
                case MenuInputCodes.Custom: return p.IsButtonDown(Buttons.RightShoulder);
                case MenuInputCodes.Select: return p.IsButtonDown(Buttons.Start);
                case MenuInputCodes.Back: return p.IsButtonDown(Buttons.Back);
            }
            return false;
        }

        #endregion

        /// <summary>
        /// A plain text glyph naming the keyboard key of a menu code, e.g. "[Enter]".
        /// </summary>
        public static string GetInputGlyph(MenuInputCodes code)
        {
            switch (code)
            {
                case MenuInputCodes.Up: return "[Up]";
                case MenuInputCodes.Down: return "[Down]";
                case MenuInputCodes.Left: return "[Left]";
                case MenuInputCodes.Right: return "[Right]";
                case MenuInputCodes.Interact:
                case MenuInputCodes.Select: return "[Enter]";
                case MenuInputCodes.Cancel:
                case MenuInputCodes.Back: return "[Esc]";
                case MenuInputCodes.Secondary:
                case MenuInputCodes.ShowPlayerCard: return "[Tab]";
                case MenuInputCodes.Terciary: return "[Space]";
                case MenuInputCodes.Custom: return "[C]";
            }
            return "";
        }
    }

    /// <summary>
    /// One gamepad: held buttons and vibration.
    /// </summary>
    public class Gamepad
    {
        public class DeadZoneSetting
        {
            public DeadZoneSetting(float value)
            {
                Value = value;
            }

            public float Value { get; private set; }
        }

        private static readonly Gamepad[] instances = new Gamepad[4];
        private static float deadZone;
        private static bool vibrationEnabled = true;

        private readonly PlayerIndex index;
        private long vibrateUntil;

        private Gamepad(PlayerIndex index)
        {
            this.index = index;
        }

        public static Gamepad Instance(PlayerIndex index)
        {
            if (instances[(int)index] == null)
                instances[(int)index] = new Gamepad(index);
            return instances[(int)index];
        }

        public static bool VibrationEnabled
        {
            get { return vibrationEnabled; }
            set { vibrationEnabled = value; }
        }

        public static void SetDeadZone(DeadZoneSetting setting)
        {
            deadZone = setting.Value;
        }

        /// <summary>
        /// A stick value with the dead zone applied (zero inside it).
        /// </summary>
        internal static Vector2 ApplyDeadZone(Vector2 stick)
        {
            return stick.Length() < deadZone ? Vector2.Zero : stick;
        }

        /// <summary>
        /// True while the button is held.
        /// </summary>
        public bool ButtonStatus(Buttons button)
        {
            return InputManager.Pad(index).IsButtonDown(button);
        }

        /// <summary>
        /// Asks for a rumble of ms milliseconds. Nothing shakes: the request is only kept. It is
        /// kept whatever VibrationEnabled says, because the settings' test rumble asks for it
        /// while the new choice is not applied yet.
        /// </summary>
        public void vibrateFor(float left, float right, int ms)
        {
            vibrateUntil = Quasar.Global.Timer.Now() + ms;
        }

        /// <summary>
        /// Time (Timer ms) at which the last asked rumble ends; 0 when none was asked.
        /// </summary>
        internal long VibrateUntil { get { return vibrateUntil; } }
    }

    /// <summary>
    /// Glyphs of the Xbox gamepad buttons, as plain text.
    /// </summary>
    public static class DefaultXboxGamepadGroup
    {
        public enum InputCodes
        {
            A,
            B,
            X,
            Y,
            Back,
            Start,
            LeftThumbstick,
        }

        public static string GetInputGlyph(InputCodes code)
        {
            switch (code)
            {
                case InputCodes.LeftThumbstick: return "(Left stick)";
                default: return "(" + code + ")";
            }
        }
    }
}
