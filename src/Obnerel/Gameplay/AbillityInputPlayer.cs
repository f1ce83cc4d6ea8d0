/*
 * Turns the player's game input into calls on the entity's movement, ammunition and collision
 * abilities. Init looks those abilities up and hooks button handlers to input action events, and
 * OnDestroy unhooks the same handlers. Move, look and crouch are polled every frame in Update. The
 * abilities must exist on the entity before Init, since every handler calls them directly.
 */
using Obnerel.Extensions;
using Obnerel.Input;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Obnerel.Gameplay
{
    /// <summary>
    /// Класс, читающий инпут игрока
    /// </summary>
    public class AbillityInputPlayer : Abillity
    {
        /// <summary>
        /// Абилка движения
        /// </summary>
        protected AbillityMovement abillityMovement;
        /// <summary>
        /// Абилка амуниции
        /// </summary>
        protected AbillityAmmunition abillityAmmunition;
        /// <summary>
        /// Абилка коллизионирования
        /// </summary>
        protected AbillityCollisioner abillityCollisioner;
        protected override void Init()
        {
            abillityMovement = Entity.FindAbillity<AbillityMovement>();
            abillityAmmunition = Entity.FindAbillity<AbillityAmmunition>();
            abillityCollisioner = Entity.FindAbillity<AbillityCollisioner>();

            // Smoke and Block listen to started and canceled so they follow the button being held,
            // while the others fire once per performed press.
            InputManager.ControlsGame.Attack.performed += Attack;
            InputManager.ControlsGame.Jump.performed += Jump;
            InputManager.ControlsGame.Holster.performed += ToggleHolster;
            InputManager.ControlsGame.Smoke.started += StartSmoke;
            InputManager.ControlsGame.Smoke.canceled += StopSmoke;
            InputManager.ControlsGame.Block.started += StartBlock;
            InputManager.ControlsGame.Block.canceled += StopBlock;
        }
        /// <summary>
        /// Removes exactly the handlers added in Init, so the actions stop calling into this
        /// component once it is destroyed.
        /// </summary>
        protected virtual void OnDestroy()
        {
            InputManager.ControlsGame.Attack.performed -= Attack;
            InputManager.ControlsGame.Jump.performed -= Jump;
            InputManager.ControlsGame.Holster.performed -= ToggleHolster;
            InputManager.ControlsGame.Smoke.started -= StartSmoke;
            InputManager.ControlsGame.Smoke.canceled -= StopSmoke;
            InputManager.ControlsGame.Block.started -= StartBlock;
            InputManager.ControlsGame.Block.canceled -= StopBlock;
        }
        public virtual void Update()
        {
            // Continuous inputs are read every frame rather than through events.
            SetMove(InputManager.ControlsGame.Move.ReadValue<Vector2>());
            SetLook(InputManager.ControlsGame.Look.ReadValue<Vector2>());
            SetCrouch(InputManager.ControlsGame.Crouch.IsPressed());
        }
        /// <summary>
        /// Установка движения
        /// </summary>
        protected virtual void SetMove(Vector2 input)
        {
            bool walk = InputManager.ControlsGame.Walk.IsPressed();
            // Rotates the input from local to world space, so the move vector follows the entity's
            // facing.
            Vector3 coords = transform.TransformDirection(input.Flatten());
            // Keeps only x and z and caps the length at 0.5 while Walk is held, else 1; e.g. a
            // length-1 vector becomes length 0.5 when walking, while (0.3, 0.2) passes unchanged
            // since ClampMagnitude only shortens.
            Vector2 move = Vector2.ClampMagnitude(new Vector2(coords.x, coords.z), walk ? .5f : 1);

            // The raw call gets the untouched local input, and SetMove gets the world-space,
            // clamped vector.
            abillityMovement.SetRawMove(input);
            abillityMovement.SetMove(move);
        }
        /// <summary>
        /// Установка камеры 
        /// </summary>
        protected virtual void SetLook(Vector2 input)
        {
            abillityMovement.SetLook(input);
        }
        /// <summary>
        /// Установка прыжка
        /// </summary>
        protected virtual void SetJump(bool jump)
        {
            abillityMovement.SetJump(jump);
        }
        /// <summary>
        /// Установка дыма
        /// </summary>
        protected virtual void SetSmoke(bool value)
        {
            abillityAmmunition.Smoke(value);
        }
        /// <summary>
        /// Установка блока
        /// </summary>
        protected virtual void SetBlock(bool value)
        {
            abillityAmmunition.Block(value);
        }
        /// <summary>
        /// Установка притяжения
        /// </summary>
        protected virtual void SetCrouch(bool crouch)
        {
            // Crouch is refused while airborne, so holding the key in mid-air requests standing.
            if (abillityCollisioner.IsAir())
                crouch = false;

            // Sent every frame, so releasing the key asks for Stand again on the next Update.
            BodyPosition position = crouch ? BodyPosition.Crouch : BodyPosition.Stand;
            abillityCollisioner.TrySetBodyPosition(position);
        }
        /// <summary>
        /// Переключение холстера
        /// </summary>
        protected virtual void ToggleHolster(InputAction.CallbackContext ctx)
        {
            // Presses during an equip or unequip transition are ignored.
            if (abillityAmmunition.AmmunitionState == AmmunitionState.Dequipping || abillityAmmunition.AmmunitionState == AmmunitionState.Equipping)
                return;

            // Passes true only when the state is Dequipped and false from any other settled state.
            abillityAmmunition.Holster(abillityAmmunition.AmmunitionState == AmmunitionState.Dequipped);
        }
        /// <summary>
        /// Аттака
        /// </summary>
        protected virtual void Attack(InputAction.CallbackContext ctx)
        {
            abillityAmmunition.Attack();
        }
        /// <summary>
        /// Прыжок
        /// </summary>
        protected virtual void Jump(InputAction.CallbackContext ctx)
        {
            // Jump is only requested while grounded; this handler sets it to true and never back
            // to false.
            if (abillityCollisioner.IsGround())
                SetJump(true);
        }
        /// <summary>
        /// Начало дыма
        /// </summary>
        protected virtual void StartSmoke(InputAction.CallbackContext ctx)
        {
            SetSmoke(true);
        }
        /// <summary>
        /// Конец дыма
        /// </summary>
        protected virtual void StopSmoke(InputAction.CallbackContext ctx)
        {
        }
        /// <summary>
        /// Начало блока
        /// </summary>
        protected virtual void StartBlock(InputAction.CallbackContext ctx)
        {
            // Block stays on while the button is held; StopBlock turns it off on release.
            SetBlock(true);
        }
        /// <summary>
        /// Конец блока
        /// </summary>
        protected virtual void StopBlock(InputAction.CallbackContext ctx)
        {
            SetBlock(false);
        }
    }
}
