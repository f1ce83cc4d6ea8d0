// Stand-in for Unity's Input System package (UnityEngine.InputSystem): actions that the host's
// device (Stubs.Engine.Press, Release, SetValue) drives. A press fires started then performed, a
// release canceled; a disabled action fires nothing and reads its default.
using System;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button
    }

    public sealed class InputAction
    {
        internal Vector2 value;
        bool pressed;

        public InputAction(string name = null, InputActionType type = default)
        {
            this.name = name;
            this.type = type;
        }

        public string name { get; }
        public InputActionType type { get; }
        public bool enabled { get; private set; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        public TValue ReadValue<TValue>() where TValue : struct
            => enabled && value is TValue read ? read : default;

        public bool IsPressed() => enabled && pressed;

        internal void Press(bool down)
        {
            if (pressed == down)
                return;
            pressed = down;
            if (!enabled)
                return;
            if (down)
            {
                started?.Invoke(new CallbackContext());
                performed?.Invoke(new CallbackContext());
            }
            else
                canceled?.Invoke(new CallbackContext());
        }

        public struct CallbackContext { }
    }
}
