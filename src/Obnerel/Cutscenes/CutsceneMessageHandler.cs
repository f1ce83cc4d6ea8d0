/*
 * Writes a speaker name and a message into two TextMeshPro texts, as Cutscene events do for each
 * message.
 */
using UnityEngine;
using TMPro;

namespace Obnerel.Cutscenes
{
    public class CutsceneMessageHandler : MonoBehaviour
    {

        public TMP_Text whoText;
        public TMP_Text messageText;

        public void ShowMessage(string who, string message)
        {
            whoText.text = who;
            messageText.text = message;
        }
    }
}
