using Obnerel.Gameplay.Dialogs;
using Unity.Cinemachine;
using UnityEngine;

namespace Obnerel.Gameplay.EnvironmentManagement
{
    /// <summary>
    /// Обработчик настроек Cinemachine камеры
    /// </summary>
    public class EnvironmentHandlerCinemachineCamera : MonoBehaviour
    {
        /// <summary>
        /// Изменяемая камера
        /// </summary>
        public CinemachineCamera cam;
        /// <summary>
        /// Скорость изменения поля зрения
        /// </summary>
        public float fovSpeed = 3;
        /// <summary>
        /// Кэш поля зрения
        /// </summary>
        protected float cachedFov;

        protected virtual void Start()
        {
            // FOV read once at start; it is the base the lens returns to when no phrase overrides
            // it.
            cachedFov = cam.Lens.FieldOfView;
        }
        protected virtual void Update()
        {
            float fov = cachedFov;

            if (Dialog.currentDialog != null && Dialog.currentDialog.GetCurrentPhrase().OverrideFov)
                fov = Dialog.currentDialog.GetCurrentPhrase().fov;


            // Eases by a frame-rate dependent fraction. At 60 fps with speed 3, each frame covers
            // 5% of the remaining gap. Lerp clamps, so long frames snap.
            cam.Lens.FieldOfView = Mathf.Lerp(cam.Lens.FieldOfView, fov, Time.deltaTime * fovSpeed);
        }
    }
}
