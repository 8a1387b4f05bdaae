/*
 * Input device kinds (keyboard, mouse or gamepad) in the NorvaDex namespace.
 */
namespace NorvaDex
{
    public enum InputDevice
    {
        Keyboard,
        Mouse,
        Gamepad,
    }
}
