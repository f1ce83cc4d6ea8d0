using UnityEngine;

namespace Obnerel.Gameplay
{
    /// <summary>
    /// Moves and turns the entity by the input it is given and tilts its head. A jump lifts it from
    /// the ground, and it falls under gravity until AbillityCollisioner reports ground.
    /// </summary>
    public class AbillityMovement : Abillity
    {
        /// <summary>
        /// Скорость при полном движении, в единицах в секунду
        /// </summary>
        public float speed = 4;
        public float jumpSpeed = 5;
        public float gravity = 9.81f;
        /// <summary>
        /// Degrees turned per unit of look at sensitivity 1.
        /// </summary>
        public float lookSpeed = 1;
        public float minPitch = -80;
        public float maxPitch = 80;

        protected AbillityCollisioner abillityCollisioner;
        protected AbillityCamera abillityCamera;

        protected Vector2 rawMove;
        protected Vector2 move;
        protected Vector2 look;
        protected bool jump;
        protected float verticalSpeed;
        protected float pitch;

        protected override void Init()
        {
            abillityCollisioner = Entity.FindAbillity<AbillityCollisioner>();
            abillityCamera = Entity.FindAbillity<AbillityCamera>();
        }

        protected virtual void Update()
        {
            // The sensitivity is the one the pause menu saves; 1 while it was never set.
            float sensitivity = PlayerPrefs.GetFloat("sensitivity", 1) * lookSpeed;
            transform.Rotate(new Vector3(0, look.x * sensitivity, 0));
            pitch = Mathf.Clamp(pitch - look.y * sensitivity, minPitch, maxPitch);
            abillityCamera.GetHead().localRotation = Quaternion.Euler(pitch, 0, 0);

            // A requested jump is taken only on the ground; on the ground a fall stops.
            bool ground = abillityCollisioner.IsGround();
            if (jump && ground)
                verticalSpeed = jumpSpeed;
            else if (ground && verticalSpeed <= 0)
                verticalSpeed = 0;
            else
                verticalSpeed -= gravity * Time.deltaTime;
            jump = false;

            transform.position += new Vector3(move.x * speed, verticalSpeed, move.y * speed) * Time.deltaTime;
        }

        /// <summary>
        /// Сырой ввод стика
        /// </summary>
        public void SetRawMove(Vector2 value)
        {
            rawMove = value;
        }

        /// <summary>
        /// World x/z move, of length at most 1.
        /// </summary>
        public void SetMove(Vector2 value)
        {
            move = value;
        }

        public void SetLook(Vector2 value)
        {
            look = value;
        }

        public void SetJump(bool value)
        {
            jump = value;
        }

        /// <summary>
        /// The animators' Speed blend: 0 standing, 0.5 walking, 1 running.
        /// </summary>
        public float GetSpeed()
        {
            return move.magnitude;
        }
    }
}
