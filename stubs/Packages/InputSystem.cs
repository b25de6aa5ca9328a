// Stand-in for Unity's Input System package, written for this project's build: actions fire started,
// performed and canceled only while enabled; the start program presses and releases them.
using System;
using UnityEngine;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext
        {
            public InputAction action;
        }

        public readonly string name;
        public bool enabled { get; private set; }
        private bool pressed;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name) { this.name = name; }

        public void Enable() => enabled = true;

        /// <summary>Disabling an action that is held cancels it.</summary>
        public void Disable()
        {
            if (enabled && pressed) canceled?.Invoke(new CallbackContext { action = this });
            enabled = false;
        }

        public void Press()
        {
            if (pressed) return;
            pressed = true;
            if (!enabled) return;
            started?.Invoke(new CallbackContext { action = this });
            performed?.Invoke(new CallbackContext { action = this });
        }

        public void Release()
        {
            if (!pressed) return;
            pressed = false;
            if (enabled) canceled?.Invoke(new CallbackContext { action = this });
        }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action)
        {
            var reference = CreateInstance<InputActionReference>();
            reference.action = action;
            reference.name = action.name;
            return reference;
        }
    }
}
