using System;
using Unity.Cinemachine;
using UnityEngine;

namespace Obnerel.Gameplay.Dialogs
{
    /// <summary>
    /// Фраза диалога
    /// </summary>
    [Serializable]
    public class Phrase
    {
        /// <summary>
        /// Имя говорящего
        /// </summary>
        public string who;
        /// <summary>
        /// Сообщение
        /// </summary>
        public string message;
        /// <summary>
        /// Следует ли автоматически пропускать диалог
        /// </summary>
        public bool autoSkip;
        /// <summary>
        /// Через какое время нужно пропустить диалог
        /// </summary>
        public float autoSkipTime;
        /// <summary>
        /// Переопределяемый лицевой обработчик
        /// </summary>
        public FaceHandler faceOverride;
        /// <summary>
        /// Координаты лица
        /// </summary>
        public Vector2 face;
        /// <summary>
        /// Следим за трансформом
        /// </summary>
        public Transform lookAt;
        /// <summary>
        /// Точка для облака
        /// </summary>
        public Transform cloudPoint;
        /// <summary>
        /// Способен ли на выбор действия
        /// </summary>
        public bool hasChoise;
        /// <summary>
        /// Действия выбора
        /// </summary>
        public Choise[] choises;
        /// <summary>
        /// Способ переопределения параметров фразы
        /// </summary>
        public PhraseOverrides overrides;
        /// <summary>
        /// Камера, переопределяемая фразой
        /// </summary>
        public CinemachineCamera cameraOverrided;
        #region Overrides
        /// <summary>
        /// Переопределение FOV
        /// </summary>
        public bool OverrideFov => overrides.HasFlag(PhraseOverrides.FOV);
        /// <summary> 
        /// Переопределение питча
        /// </summary>
        public bool OverridePitch => overrides.HasFlag(PhraseOverrides.Pitch);
        /// <summary> 
        /// Переопределение громкости
        /// </summary>
        public bool OverrideVolume => overrides.HasFlag(PhraseOverrides.Volume);
        /// <summary> 
        /// Переопределение скорости речи
        /// </summary>
        public bool OverrideSpeed => overrides.HasFlag(PhraseOverrides.Speed);
        /// <summary> 
        /// Переопределение камеры
        /// </summary>
        public bool OverrideCamera => overrides.HasFlag(PhraseOverrides.Camera);
        /// <summary>
        /// Искусственное FOV
        /// </summary>
        public float fov = 30;
        /// <summary>
        /// Искусственный питч
        /// </summary>
        public float pitchModifier = 1;
        /// <summary>
        /// Искусственная громкость
        /// </summary>
        public float volumeModifier = 1;
        /// <summary>
        /// Искусственная скорость речи
        /// </summary>
        public float speedModifier = 1;
        #endregion
    }
}
