using UnityEngine;

namespace Obnerel.Gameplay.EnvironmentManagement
{
    /// <summary>
    /// Управляет окружением в редакторе
    /// </summary>
    [ExecuteInEditMode]
    public class EnvironmentManager : MonoBehaviour
    {
        #region SettingsRenderDistance
        /// <summary>
        /// Расчетная дальность рендера
        /// </summary>
        public static float RenderDistance = 1000;
        /// <summary>
        /// Ограниченвшная дальность рендера
        /// </summary>
        public float SettingsRenderDistance = 1000;
        #endregion

        #region MapSize
        /// <summary>
        /// Размер карты по координатам
        /// </summary>
        public Vector2 MapSize = new Vector2(256, 256);
        /// <summary>
        /// Высота карты
        /// </summary>
        public Vector2 MapHeight = new Vector2(0, 64);
        #endregion

        #region SirColor
        /// <summary>
        /// Координаты солнца
        /// </summary>
        public Vector2 Coordinates = new Vector2();
        /// <summary>
        /// Смещение севера относительно солнца
        /// </summary>
        public float NorthOffset = 0;
        #endregion

        /// <summary>
        /// Also runs in the editor, so the static RenderDistance updates there too.
        /// </summary>
        protected virtual void Update()
        {
            float fogRenderDistance = SettingsRenderDistance;
            // Linear fog uses its end distance and exponential modes derive one from density. With
            // fog off, the settings value stands alone.
            if (RenderSettings.fog)
            {
                if (RenderSettings.fogMode == FogMode.Linear)
                    fogRenderDistance = RenderSettings.fogEndDistance;
                else
                    fogRenderDistance = GetRenderDistance(RenderSettings.fogDensity, RenderSettings.fogMode);
            }

            // The smaller limit wins: settings 1000 with linear fog ending at 300 gives 300.
            RenderDistance = Mathf.Min(SettingsRenderDistance, fogRenderDistance);
        }
        #region Func

        /// <summary>
        /// Возвращает плотность тумана, зная дистанцию тумана и рассеяния
        /// </summary>
        public static float GetDensity(float renderDistance, FogMode mode)
        {
            // Must stay the inverse of GetRenderDistance. Linear and other modes return 0.
            switch (mode)
            {
                case FogMode.Exponential:
                    // ln(526.3158) ≈ 6.27, so a distance of 627 gives a density of about 0.01.
                    return Mathf.Log(526.3158f) / renderDistance;
                case FogMode.ExponentialSquared:
                    return Mathf.Sqrt(Mathf.Log(526.3158f)) / renderDistance;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Возвращает дистанцию тумана, зная плотность тумана и рассеяния
        /// </summary>
        public static float GetRenderDistance(float density, FogMode mode)
        {
            // A density of 0 divides to +Infinity, so the Min in Update falls back to
            // SettingsRenderDistance. Non-exponential modes return 0.
            switch (mode)
            {
                case FogMode.Exponential:
                    return Mathf.Log(526.3158f) / density;
                case FogMode.ExponentialSquared:
                    return Mathf.Sqrt(Mathf.Log(526.3158f)) / density;
                default:
                    return 0;
            }
        }
        #endregion
    }
}
