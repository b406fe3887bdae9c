// Stand-in for the Quasar engine: only the members Zombie Football calls.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Quasar.Input
{
    public enum Stick
    {
        Left,
        Right,
    }

    /// <summary>
    /// A button read from its sources: Pressed and Released on the frame of the change, Down while
    /// held (any source).
    /// </summary>
    public class ButtonInputState
    {
        internal bool downNow;
        internal bool downBefore;

        public bool Down { get { return downNow; } }

        public bool Pressed { get { return downNow && !downBefore; } }

        public bool Released { get { return !downNow && downBefore; } }
    }

    /// <summary>
    /// A two-axis value: the sum of its sources (X right, Y up).
    /// </summary>
    public class Axis2InputState
    {
        public Vector2 Value;
    }

    /// <summary>
    /// A physical input adding itself to a state of type TState.
    /// </summary>
    public abstract class InputSource<TState>
    {
        internal abstract void Read(PlayerIndex owner, TState state);
    }

    public class GamepadButtonInput : InputSource<ButtonInputState>
    {
        private readonly Buttons button;

        public GamepadButtonInput(Buttons button)
        {
            this.button = button;
        }

        internal override void Read(PlayerIndex owner, ButtonInputState state)
        {
            state.downNow |= InputManager.Pad(owner).IsButtonDown(button);
            state.downBefore |= InputManager.PreviousPad(owner).IsButtonDown(button);
        }
    }

    public class KeyboardButtonInput : InputSource<ButtonInputState>
    {
        private readonly Keys key;

        public KeyboardButtonInput(Keys key)
        {
            this.key = key;
        }

        internal override void Read(PlayerIndex owner, ButtonInputState state)
        {
            state.downNow |= InputManager.Keyboard.IsKeyDown(key);
            state.downBefore |= InputManager.PreviousKeyboard.IsKeyDown(key);
        }
    }

    public class GamepadAxis2Input : InputSource<Axis2InputState>
    {
        private readonly Stick stick;

        public GamepadAxis2Input(Stick stick)
        {
            this.stick = stick;
        }

        internal override void Read(PlayerIndex owner, Axis2InputState state)
        {
            GamePadThumbSticks sticks = InputManager.Pad(owner).ThumbSticks;
            state.Value += Gamepad.ApplyDeadZone(stick == Stick.Left ? sticks.Left : sticks.Right);
        }
    }

    public class KeyboardAxis2Input : InputSource<Axis2InputState>
    {
        private readonly Keys left;
        private readonly Keys right;
        private readonly Keys down;
        private readonly Keys up;

        public KeyboardAxis2Input(Keys left, Keys right, Keys down, Keys up)
        {
            this.left = left;
            this.right = right;
            this.down = down;
            this.up = up;
        }

        internal override void Read(PlayerIndex owner, Axis2InputState state)
        {
            KeyboardState k = InputManager.Keyboard;
            Vector2 value = Vector2.Zero;
            if (k.IsKeyDown(left))
                value.X -= 1;
            if (k.IsKeyDown(right))
                value.X += 1;
            if (k.IsKeyDown(down))
                value.Y -= 1;
            if (k.IsKeyDown(up))
                value.Y += 1;
            state.Value += value;
        }
    }

    /// <summary>
    /// The sources bound to one input code of a group, read for one player.
    /// </summary>
    public abstract class InputList
    {
        public string Glyph { get; private set; }

        public void SetGlyph(string glyph)
        {
            Glyph = glyph;
        }
    }

    public class InputList<TState> : InputList where TState : new()
    {
        private readonly PlayerIndex owner;
        private readonly List<InputSource<TState>> sources = new List<InputSource<TState>>();

        public InputList(PlayerIndex owner)
        {
            this.owner = owner;
        }

        public void Add(InputSource<TState> source)
        {
            sources.Add(source);
        }

        public TState Read()
        {
            TState state = new TState();
            foreach (InputSource<TState> source in sources)
                source.Read(owner, state);
            return state;
        }
    }

    /// <summary>
    /// A player's bindings: input codes (ints) to lists of sources.
    /// </summary>
    public class InputGroup
    {
        private readonly Dictionary<int, InputList> lists = new Dictionary<int, InputList>();

        public int BaseGlyph { get; set; }

        public void CreateInputList<TState>(int code, PlayerIndex owner, InputSource<TState> source) where TState : new()
        {
            InputList<TState> list = new InputList<TState>(owner);
            list.Add(source);
            lists[code] = list;
        }

        public void AddInput<TState>(int code, InputSource<TState> source) where TState : new()
        {
            ((InputList<TState>)lists[code]).Add(source);
        }

        public InputList GetInputList(int code)
        {
            return lists[code];
        }

        public TState GetInputState<TState>(int code) where TState : new()
        {
            return ((InputList<TState>)lists[code]).Read();
        }

        public Vector2 GetAxis2Value(int code)
        {
            return GetInputState<Axis2InputState>(code).Value;
        }

        /// <summary>
        /// True on the frame the input goes down.
        /// </summary>
        public bool IsPressed(int code)
        {
            return GetInputState<ButtonInputState>(code).Pressed;
        }
    }
}
