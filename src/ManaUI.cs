/*
 * Each frame, fetches the observed entity's ammunition ability once one exists, then shows the
 * sprite indexed by spent points.
 */
using Obnerel.Gameplay;
using UnityEngine;
using UnityEngine.UI;

public class ManaUI : MonoBehaviour
{
    public Image manaImage;
    public int hp;
    public Sprite[] healSprites;

    private AbillityAmmunition abillityAmmunition;
    /// <summary>
    /// Mana times hp, rounded up.
    /// </summary>
    private int Points => Mathf.CeilToInt(abillityAmmunition.Mana * hp);

    protected void Update()
    {
        if (abillityAmmunition == null && EntityPlayer.ObservingEntity != null)
        {
            abillityAmmunition = EntityPlayer.ObservingEntity.FindAbillity<AbillityAmmunition>();
        }

        if (abillityAmmunition != null)
        {
            // E.g. hp 5 and Mana 0.5 give Points 3, so index 2 is shown.
            manaImage.sprite = healSprites[hp - Points];
        }
    }
}
