using UnityEngine;

namespace Obnerel.Gameplay.EnvironmentManagement
{
    /// <summary>
    /// Обработчик настроек в конкретной камере
    /// </summary>
    [ExecuteInEditMode]
    public class EnvironmentHandlerCamera : MonoBehaviour
    {
        /// <summary>
        /// Изменяемая камера
        /// </summary>
        public Camera cam;
    }
}
