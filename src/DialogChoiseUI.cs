/*
 * One dialog choice entry: Init stores its text, owner and choice index, and Choise reports that
 * index back to the owning DialogUI.
 */
using Obnerel.Gameplay.Dialogs;
using TMPro;
using UnityEngine;

public class DialogChoiseUI : MonoBehaviour
{
    public TMP_Text message;

    protected DialogUI dialogUI;
    protected int index;

    public void Init(string text, DialogUI dialogUI, int index)
    {
        message.text = text;
        this.dialogUI = dialogUI;
        this.index = index;
    }

    public void Choise()
    {
        // Init must have run first, or dialogUI is still null here.
        dialogUI.Choise(index);
    }
}
