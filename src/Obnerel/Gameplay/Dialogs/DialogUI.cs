/*
 * Each frame this mirrors the static current dialog. With no dialog it hides the panel; otherwise
 * it types the current phrase into every message text, playing a sound whenever a new letter
 * appears. Once the message is fully shown, it sets the dialog's canContinue, spawns choice
 * buttons for a phrase with choices, and schedules ContinueDialog after autoSkipTime for an
 * auto-skip phrase. A phrase with a cloudPoint uses the cloud layout placed over that point on
 * screen, and other phrases use the default panel. Choise runs the picked choice's callback and
 * advances the dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Obnerel.Gameplay.Dialogs
{
    public class DialogUI : MonoBehaviour
    {
        public Camera cam;
        public GameObject dialogUI;
        public GameObject dialogUIDefault;
        public GameObject dialogUICloud;
        public TMP_Text[] whoTexts;
        public TMP_Text[] messageTexts;
        public float charsAppearanceSpeed = 1.0f;
        public AudioSource typeSound;
        public DialogChoiseUI choisePrefab;
        public Transform choiseRoot;

        protected int cachedPhrase = -1;
        protected Dialog cachedDialog;
        /// <summary>
        /// Fractional count of typed letters; only its integer part is displayed.
        /// </summary>
        protected float currentChar;
        /// <summary>
        /// Buttons for the current phrase, owned here and destroyed only through ClearChoises.
        /// </summary>
        protected List<DialogChoiseUI> choises = new List<DialogChoiseUI>();

        protected void Update()
        {
            var d = Dialog.currentDialog;
            var active = d != null;
            dialogUI.SetActive(active);

            if (!active)
            {
                // Forgotten between dialogs, so the next dialog types from its first letter.
                cachedPhrase = -1;
                return;
            }

            var phrase = d.GetCurrentPhrase();
            if (phrase == null)
                return;

            // A new phrase index or dialog restarts the typing from zero and drops the buttons
            // left over; same index keeps the progress across frames.
            if (cachedPhrase != d.currentPhrase || cachedDialog != d)
            {
                cachedPhrase = d.currentPhrase;
                cachedDialog = d;
                currentChar = 0;
                ClearChoises();
            }

            dialogUIDefault.SetActive(phrase.cloudPoint == null);
            dialogUICloud.SetActive(phrase.cloudPoint != null);

            // UpdateCloudPosition hides the cloud again when the point is off screen.
            if (phrase.cloudPoint != null)
            {
                UpdateCloudPosition(phrase.cloudPoint);
            }

            var oldChar = currentChar;
            var maxChar = phrase.message.Length;
            // Example: a speed of 1 with an override modifier of 20 gives 20 letters per second,
            // and 200 in the editor.
            var speed = charsAppearanceSpeed * (phrase.OverrideSpeed ? phrase.speedModifier : 1.0f);
            if (Application.isEditor)
                speed *= 10;
            // Clamping to the message length keeps the Substring below in range. At 20 letters per
            // second and a 0.05 s frame, one letter is added.
            currentChar += speed * Time.deltaTime;
            currentChar = Mathf.Clamp(currentChar, 0, maxChar);
            
            foreach (var t in whoTexts)
                t.text = phrase.who;
            
            foreach (var t in messageTexts)
                t.text = phrase.message.Substring(0, (int)currentChar);

            // The choice root is hidden every frame and shown again below only once a choice
            // phrase is fully typed.
            choiseRoot.gameObject.SetActive(false);

            // The sound plays once per frame in which the whole-letter count grows, so several
            // letters gained in one frame give one sound.
            if ((int)currentChar > (int)oldChar)
            {
                typeSound.pitch = phrase.OverridePitch ? phrase.pitchModifier : 1.0f;
                typeSound.volume = phrase.OverrideVolume ? phrase.volumeModifier : 1.0f;
                typeSound.PlayOneShot(typeSound.clip);
            }

            // Because of the clamp this holds only when fully typed; an empty message holds on its
            // first frame.
            if ((int)currentChar == maxChar)
            {
                if (phrase.hasChoise)
                {
                    dialogUIDefault.SetActive(false);
                    choiseRoot.gameObject.SetActive(true);
                    // The count check spawns the buttons once per phrase, since a phrase change
                    // clears them.
                    if (choises.Count == 0)
                    {
                        SpawnChoises(phrase.choises);
                    }
                }


                // The canContinue flag makes the auto-skip timer get scheduled only once per
                // phrase rather than every frame.
                if (!d.canContinue)
                {
                    d.canContinue = true;

                    if (phrase.autoSkip)
                    {
                        // Invoke finds the method by name and waits autoSkipTime seconds.
                        // ContinueDialog checks the dialog and flag again when it fires.
                        Invoke("ContinueDialog", phrase.autoSkipTime);
                    }
                }
            }
        }
        
        public void ContinueDialog()
        {
            if (Dialog.currentDialog != null && Dialog.currentDialog.canContinue)
            {
                Dialog.currentDialog.ContinueDialog();
            }
        }

        /// <summary>
        /// The UI path refuses auto-skip and choice phrases, so those advance only by timer or
        /// through Choise.
        /// </summary>
        public void ContinueDialogFromUI()
        {
            if (Dialog.currentDialog != null && Dialog.currentDialog.canContinue && !Dialog.currentDialog.GetCurrentPhrase().autoSkip && !Dialog.currentDialog.GetCurrentPhrase().hasChoise)
            {
                Dialog.currentDialog.ContinueDialog();
            }
        }

        /// <summary>
        /// The index is the button position that SpawnChoises passed to Init. Advancing works
        /// because canContinue was set when typing finished, before the buttons appeared.
        /// </summary>
        public void Choise(int index)
        {
            ClearChoises();
            Dialog.currentDialog.GetCurrentPhrase().choises[index].onChoise?.Invoke();
            ContinueDialog();
        }

        protected void SpawnChoises(Choise[] choisesToSpawn)
        {
            ClearChoises();

            for (var i = 0; i < choisesToSpawn.Length; i++)
            {
                // Button i receives index i, which it hands back to Choise.
                var ch = Instantiate(choisePrefab, choiseRoot);
                ch.Init(choisesToSpawn[i].message, this, i);
                choises.Add(ch);
            }
        }

        protected void ClearChoises()
        {
            foreach (var ch in choises)
                Destroy(ch.gameObject);
            choises.Clear();
        }

        protected void UpdateCloudPosition(Transform target) 
        {

            // An unassigned camera falls back to Camera.main on first use.
            if (cam == null)
                cam = Camera.main;

            // Получаем позицию цели в координатах камеры
            Vector3 viewportPosition = cam.WorldToViewportPoint(target.position);

            // A point behind the camera (z < 0) is off screen too.
            if (viewportPosition.z < 0f || viewportPosition.x < 0f || viewportPosition.x > 1f || 
                viewportPosition.y < 0f || viewportPosition.y > 1f)
            {
                dialogUICloud.SetActive(false);
                return;
            }
            
            dialogUICloud.SetActive(true);
            // Получаем размеры холста
            RectTransform canvasRect = dialogUICloud.transform.parent as RectTransform;
            Vector2 canvasSize = new Vector2(canvasRect.rect.width, canvasRect.rect.height);

            // Преобразуем координаты камеры в координаты канваса
            Vector2 uiPosition = new Vector2(
                (viewportPosition.x - canvasRect.pivot.x) * canvasSize.x,
                (viewportPosition.y - canvasRect.pivot.y) * canvasSize.y
            );

            (dialogUICloud.transform as RectTransform).anchoredPosition = uiPosition;
            
        }
    }

}
