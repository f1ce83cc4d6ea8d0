/*
 * Holds the game's input actions as fields, eleven in the Game map and one in the UI map, gathered
 * by the constructor into one array per map. Game and UI return a new small struct on each access
 * that refers back to this instance, so every copy reaches the same actions. Enabling or disabling
 * a map loops over its array, and Enable turns on both maps.
 */
using UnityEngine.InputSystem;

namespace Obnerel.Input
{
    /// <summary>
    /// The project's input actions, written in the shape of the class the Input System generates:
    /// the Game map and the UI map.
    /// </summary>
    public class Controls
    {
        // Game
        private readonly InputAction[] m_Game;
        /// <summary>
        /// Move and Look are Value actions, which the example sets with Vector2 values; the others
        /// are buttons.
        /// </summary>
        private readonly InputAction m_Game_Move = new("Move", InputActionType.Value);
        private readonly InputAction m_Game_Look = new("Look", InputActionType.Value);
        private readonly InputAction m_Game_Jump = new("Jump", InputActionType.Button);
        private readonly InputAction m_Game_Crouch = new("Crouch", InputActionType.Button);
        private readonly InputAction m_Game_Walk = new("Walk", InputActionType.Button);
        private readonly InputAction m_Game_Attack = new("Attack", InputActionType.Button);
        private readonly InputAction m_Game_Block = new("Block", InputActionType.Button);
        private readonly InputAction m_Game_Smoke = new("Smoke", InputActionType.Button);
        private readonly InputAction m_Game_Holster = new("Holster", InputActionType.Button);
        private readonly InputAction m_Game_Menu = new("Menu", InputActionType.Button);
        private readonly InputAction m_Game_InternalMenu = new("InternalMenu", InputActionType.Button);
        // UI
        private readonly InputAction[] m_UI;
        private readonly InputAction m_UI_Quit = new("Quit", InputActionType.Button);

        public Controls()
        {
            // Field initialisers run before this body, so the arrays hold the created actions. An
            // action left out of its array is never touched by its map's Enable or Disable.
            m_Game = new[] { m_Game_Move, m_Game_Look, m_Game_Jump, m_Game_Crouch, m_Game_Walk, m_Game_Attack, m_Game_Block, m_Game_Smoke, m_Game_Holster, m_Game_Menu, m_Game_InternalMenu };
            m_UI = new[] { m_UI_Quit };
        }

        public void Enable()
        {
            Game.Enable();
            UI.Enable();
        }

        /// <summary>
        /// Creates a wrapper on every access; this is cheap because it holds only the reference.
        /// </summary>
        public GameActions Game => new GameActions(this);
        public UIActions UI => new UIActions(this);

        public struct GameActions
        {
            private readonly Controls m_Wrapper;
            public GameActions(Controls wrapper) { m_Wrapper = wrapper; }
            public InputAction Move => m_Wrapper.m_Game_Move;
            public InputAction Look => m_Wrapper.m_Game_Look;
            public InputAction Jump => m_Wrapper.m_Game_Jump;
            public InputAction Crouch => m_Wrapper.m_Game_Crouch;
            public InputAction Walk => m_Wrapper.m_Game_Walk;
            public InputAction Attack => m_Wrapper.m_Game_Attack;
            public InputAction Block => m_Wrapper.m_Game_Block;
            public InputAction Smoke => m_Wrapper.m_Game_Smoke;
            public InputAction Holster => m_Wrapper.m_Game_Holster;
            public InputAction Menu => m_Wrapper.m_Game_Menu;
            public InputAction InternalMenu => m_Wrapper.m_Game_InternalMenu;
            /// <summary>
            /// Disabling Game leaves the UI map's Quit as it is, so the two maps are switched
            /// separately.
            /// </summary>
            public void Enable() { foreach (var action in m_Wrapper.m_Game) action.Enable(); }
            public void Disable() { foreach (var action in m_Wrapper.m_Game) action.Disable(); }
        }

        public struct UIActions
        {
            private readonly Controls m_Wrapper;
            public UIActions(Controls wrapper) { m_Wrapper = wrapper; }
            public InputAction Quit => m_Wrapper.m_UI_Quit;
            public void Enable() { foreach (var action in m_Wrapper.m_UI) action.Enable(); }
            public void Disable() { foreach (var action in m_Wrapper.m_UI) action.Disable(); }
        }
    }
}
