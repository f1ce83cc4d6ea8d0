using System;
using System.Collections.Generic;
using Obnerel.Input;
using UnityEngine;
using UnityEngine.Events;

namespace Obnerel.Gameplay.Dialogs
{
    /// <summary>
    /// Диалог между перснажами
    /// </summary>
    public class Dialog : MonoBehaviour
    {
        /// <summary>
        /// Активен ли диалог
        /// </summary>
        public static Dialog currentDialog;
        /// <summary>
        /// Активировать при запуске игры
        /// </summary>
        public bool playOnAwake;
        /// <summary>
        /// Не является ли подставой
        /// </summary>
        [NonSerialized] public bool canContinue;
        /// <summary>
        /// Номер текущей фразы
        /// </summary>
        [NonSerialized] public int currentPhrase;
        /// <summary>
        /// Список фраз
        /// </summary>
        public Phrase[] phrases;
        /// <summary>
        /// Срабатывает при начале диалога
        /// </summary>
        public UnityEvent onStartDialog;
        /// <summary>
        /// Срабатывает при окончании диалога
        /// </summary>
        public UnityEvent onStopDialog;
        /// <summary>
        /// Список фраз
        /// </summary>
        public virtual IReadOnlyList<Phrase> Phrases => phrases;

        protected virtual void Start()
        {
            if (playOnAwake)
                StartDialog();
        }
        /// <summary>
        /// Начать диалог
        /// </summary>
        public virtual void StartDialog()
        {
            // Only one dialog is active at a time, so any current one is stopped first.
            if (currentDialog != null)
                currentDialog.StopDialog();

            InputManager.SwitchUI();

            currentDialog = this;
            // Starts at -1 so ContinueDialog advances to phrase 0. With no phrases it stops at
            // once, and onStopDialog fires before onStartDialog.
            currentPhrase = -1;
            ContinueDialog();
            onStartDialog?.Invoke();
        }
        /// <summary>
        /// Продолжить диалог
        /// </summary>
        public virtual void ContinueDialog()
        {
            // Cleanup of the phrase being left: its camera is turned off and its face applied
            // before the index moves. The null check covers the -1 start.
            if (GetCurrentPhrase() != null && GetCurrentPhrase().OverrideCamera)
                GetCurrentPhrase().cameraOverrided.gameObject.SetActive(false);
            if (GetCurrentPhrase() != null && GetCurrentPhrase().faceOverride != null)
                GetCurrentPhrase().faceOverride.SetFace(GetCurrentPhrase().face);

            currentPhrase++;
            // Running past the last phrase ends the dialog. The index then stays at Count, where
            // GetCurrentPhrase returns null.
            if (currentPhrase >= Phrases.Count)
            {
                StopDialog();
                return;
            }

            if (GetCurrentPhrase().OverrideCamera)
                GetCurrentPhrase().cameraOverrided.gameObject.SetActive(true);

            canContinue = false;
        }
        /// <summary>
        /// Закончить диалог
        /// </summary>
        public virtual void StopDialog()
        {
            // Ignored unless this is the current dialog, so a stale call does not switch input
            // back to game.
            if (currentDialog != this)
                return;

            // A dialog stopped early turns off the camera of the phrase it is on.
            if (GetCurrentPhrase() != null && GetCurrentPhrase().OverrideCamera)
                GetCurrentPhrase().cameraOverrided.gameObject.SetActive(false);

            InputManager.SwitchGame();

            currentDialog = null;
            onStopDialog?.Invoke();
        }
        protected virtual void OnDestroy()
        {
            if (currentDialog == this)
            {
                currentDialog = null;
                InputManager.SwitchGame();
            }
        }
        /// <summary>
        /// Возвращает текущую фразу
        /// </summary>
        /// <returns></returns>
        public Phrase GetCurrentPhrase()
        {
            // Returns null before the start and after the end; callers check for null before
            // reading.
            if (currentPhrase < 0 || currentPhrase >= Phrases.Count)
                return null;

            return Phrases[currentPhrase];
        }
    }
}
