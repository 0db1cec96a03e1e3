// Stand-in for Unity's Input System package (UnityEngine.InputSystem): the keys and mouse that the code reads,
// set by the host.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        bool _now, _before;
        public bool isPressed => _now;
        public bool wasPressedThisFrame => _now && !_before;
        public bool wasReleasedThisFrame => !_now && _before;
        public void SetPressed(bool pressed) => _now = pressed;
        internal void EndFrame() => _before = _now;
    }

    public class KeyControl : ButtonControl { }

    public class Vector2Control
    {
        Vector2 _value;
        public Vector2 ReadValue() => _value;
        public void Set(Vector2 value) => _value = value;
    }
}

namespace UnityEngine.InputSystem
{
    using UnityEngine.InputSystem.Controls;

    public class Keyboard
    {
        /// <summary>
        /// Never null here, unlike Unity's Input System, where it is null while no keyboard is
        /// present.
        /// </summary>
        public static Keyboard current { get; internal set; } = new Keyboard();

        readonly Dictionary<string, KeyControl> _keys = new Dictionary<string, KeyControl>();

        /// <summary>The key by the host's name for it: a-z, 0-9, enter, space, escape, f1, alt, shift, left, right, up, down.</summary>
        public KeyControl Key(string name) => _keys.TryGetValue(name, out var k) ? k : _keys[name] = new KeyControl();

        internal void EndFrame()
        {
            foreach (var k in _keys.Values)
                k.EndFrame();
        }

        public KeyControl aKey => Key("a");
        public KeyControl dKey => Key("d");
        public KeyControl fKey => Key("f");
        public KeyControl sKey => Key("s");
        public KeyControl wKey => Key("w");
        public KeyControl digit1Key => Key("1");
        public KeyControl digit2Key => Key("2");
        public KeyControl digit3Key => Key("3");
        public KeyControl digit4Key => Key("4");
        public KeyControl digit5Key => Key("5");
        public KeyControl digit6Key => Key("6");
        public KeyControl digit7Key => Key("7");
        public KeyControl digit8Key => Key("8");
        public KeyControl enterKey => Key("enter");
        public KeyControl spaceKey => Key("space");
        public KeyControl escapeKey => Key("escape");
        public KeyControl f1Key => Key("f1");
        public KeyControl altKey => Key("alt");
        public KeyControl leftShiftKey => Key("shift");
        public KeyControl leftArrowKey => Key("left");
        public KeyControl rightArrowKey => Key("right");
        public KeyControl upArrowKey => Key("up");
        public KeyControl downArrowKey => Key("down");
    }

    public class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();

        public ButtonControl leftButton { get; } = new ButtonControl();
        public ButtonControl rightButton { get; } = new ButtonControl();
        public Vector2Control position { get; } = new Vector2Control();
        public Vector2Control delta { get; } = new Vector2Control();

        internal void EndFrame()
        {
            leftButton.EndFrame();
            rightButton.EndFrame();
            delta.Set(Vector2.zero);
        }
    }

    /// <summary>
    /// An empty component here; Unity's PlayerInput reads input actions and sends their messages or
    /// events.
    /// </summary>
    public class PlayerInput : MonoBehaviour { }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary>
    /// Empty here; Unity's InputSystemUIInputModule feeds pointer and keyboard input to the
    /// EventSystem.
    /// </summary>
    public class InputSystemUIInputModule : MonoBehaviour { }
}
