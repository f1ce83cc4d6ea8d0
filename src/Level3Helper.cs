/*
 * Watches one Human: at 50 health or less it stops attacking, which sends it into panic behaviour,
 * and once it is gone a black screen and end dialog are shown once.
 */
using UnityEngine;

public class Level3Helper : MonoBehaviour
{
    public Human life;
    public GameObject blackScreen;
    public Obnerel.Gameplay.Dialogs.Dialog endDialog;

    bool once;

    private void Update()
    {
        if(life.Health <= 50f)
        {
            life.CanAttack = false;
        }

        // After the Human destroys itself at the end of its death animation, Unity's overloaded
        // null check reports the destroyed reference as null.
        if(life == null && once == false)
        {
            once = true;
            blackScreen.SetActive(true);
            endDialog.StartDialog();
        }
    }
}
