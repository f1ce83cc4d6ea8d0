/*
 * Scene-wide singleton that holds whether the player is treated as an ally and switches music when
 * that changes.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public bool PlayerAlly = true;
    public MusicManager musicManager;

    public static GameManager Instance;

    void Awake()
    {
        // The last instance to wake overwrites Instance.
        Instance = this;
    }

    public void SetPlayerAlly(bool value)
    {
        musicManager.PlayMusic(value ? musicManager.defaultMusic : musicManager.agressiveMusic);
        // Human reads this flag every frame to choose between calm behaviour and hostile
        // behaviour.
        PlayerAlly = value;
    }
}
