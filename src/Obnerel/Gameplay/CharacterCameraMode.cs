namespace Obnerel.Gameplay
{
    /// <summary>
    /// Character camera mode.
    /// </summary>
    public enum CharacterCameraMode
    {
        /// <summary>
        /// First camera mode.
        /// </summary>
        First,

        /// <summary>
        /// Third camera mode.
        /// </summary>
        Third
    }
}
