using System.Windows.Input;

namespace DirectShapeControl.Ribbon
{
    /// <summary>
    /// Reads modifier keys while a pick is running, so a command can switch its mode when the user
    /// holds Ctrl.
    /// </summary>
    internal static class KeyboardUtils
    {
        internal static bool IsCtrlPressed => Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
    }
}
