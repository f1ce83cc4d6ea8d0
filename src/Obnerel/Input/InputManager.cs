/*
 * Owns one shared Controls instance and toggles between its Game and UI action maps, each paired
 * with a cursor state. The static constructor runs on first use, enables every map, then falls
 * into UI mode.
 */
namespace Obnerel.Input
{
    public static class InputManager
    {
        public static readonly Controls Controls;

        public static Controls.GameActions ControlsGame => Controls.Game;
        public static Controls.UIActions ControlsUI => Controls.UI;

        static InputManager()
        {
            Controls = new();
            Controls.Enable();

            SwitchUI();
        }

        /// <summary>
        /// Hides and locks the cursor, then enables only the Game map and disables UI.
        /// </summary>
        public static void SwitchGame()
        {
            UnityEngine.Cursor.visible = false;
            UnityEngine.Cursor.lockState = UnityEngine.CursorLockMode.Locked;

            ControlsGame.Enable();
            ControlsUI.Disable();
        }

        public static void SwitchUI()
        {
            UnityEngine.Cursor.visible = true;
            UnityEngine.Cursor.lockState = UnityEngine.CursorLockMode.None;

            ControlsGame.Disable();
            ControlsUI.Enable();
        }
    }
}
