/*
 * Loads the scene at build index 1 on any frame the video player is not playing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class IntroVideo : MonoBehaviour
{
    public VideoPlayer player;

    private void Update()
    {
        if (player.isPlaying == false) SceneManager.LoadScene(1);
    }
}
