/*
 * Level event hooks: the second wave replaces the first only if the first aggressive stage was
 * never reached.
 */
using UnityEngine;

public class Level2Helper : MonoBehaviour
{
    public GameObject firstWave;
    public GameObject secondWave;

    bool firstStage = false;

    public void Agressive1Stage()
    {
        // Once set, this never clears, so Agressive2Stage then leaves both waves as they are.
        firstStage = true;
    }

    public void Agressive2Stage()
    {
        if(firstStage == false)
        {
            firstWave.SetActive(false);
            secondWave.SetActive(true);
        }
    }
}
