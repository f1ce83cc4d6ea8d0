using System;
using UnityEngine.Events;

namespace Obnerel.Gameplay.Dialogs
{
    /// <summary>
    /// Выбор действия
    /// </summary>
    [Serializable]
    public class Choise
    {
        /// <summary>
        /// Сообщение
        /// </summary>
        public string message;
        /// <summary>
        /// Действие по завершении диалога
        /// </summary>
        public UnityEvent onChoise;
    }
}
