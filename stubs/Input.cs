// Stand-in for the Unity engine's Input System package (UnityEngine.InputSystem and .Users) and
// the audio mixer (UnityEngine.Audio).
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled,
    }

    public class InputAction
    {
        object _value;

        public InputAction(string name = null) => this.name = name;

        public string name { get; }
        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public TValue ReadValue<TValue>() where TValue : struct => _value is TValue value ? value : default;

        /// <summary>Stand-in only: the control is actuated, as a key or stick press would.</summary>
        public void Press(object value = null)
        {
            _value = value;
            started?.Invoke(new CallbackContext(this, InputActionPhase.Started));
            performed?.Invoke(new CallbackContext(this, InputActionPhase.Performed));
        }

        /// <summary>Stand-in only: the control goes back to rest.</summary>
        public void Release()
        {
            canceled?.Invoke(new CallbackContext(this, InputActionPhase.Canceled));
            _value = null;
        }

        public struct CallbackContext
        {
            internal CallbackContext(InputAction action, InputActionPhase phase)
            {
                this.action = action;
                this.phase = phase;
            }

            public InputAction action { get; }
            public InputActionPhase phase { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;
            public TValue ReadValue<TValue>() where TValue : struct => action.ReadValue<TValue>();
        }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action;
    }

    public class InputDevice
    {
        public InputDevice(string name) => this.name = name;
        public string name { get; }
    }
}

namespace UnityEngine.InputSystem.Users
{
    public enum InputUserChange
    {
        Added,
        Removed,
        DevicePaired,
        DeviceUnpaired,
    }

    public struct InputUser
    {
        public static event Action<InputUser, InputUserChange, InputDevice> onChange;

        /// <summary>
        /// This stub returns the user it was given, default when none is passed, and raises only
        /// DevicePaired; the Input System creates a new user when none is given and reports Added
        /// before the pairing.
        /// </summary>
        public static InputUser PerformPairingWithDevice(InputDevice device, InputUser user = default)
        {
            onChange?.Invoke(user, InputUserChange.DevicePaired, device);
            return user;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }

        /// <summary>
        /// This gives false for any name not yet set through SetFloat, where a real mixer reports
        /// the current value of any exposed parameter.
        /// </summary>
        public bool GetFloat(string name, out float value) => _parameters.TryGetValue(name, out value);
    }
}
