/*
 * Pauses and unpauses the game from input actions, setting Time.timeScale to 0 and showing either
 * the pause panel or the inventory panel. Start subscribes the toggle handlers to three input
 * actions, and OnDestroy removes the same three. The paused and inventory flags carry state
 * between calls, and each toggle sets inventory before Pause reads it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using Obnerel.Input;
using UnityEngine.UI;
using Obnerel.Gameplay.Dialogs;

public class Menu : MonoBehaviour
{
    public Slider sens;
    public GameObject pauseMenu;
    public GameObject inventoryMenu;

    protected bool paused;
    protected bool inventory; 

    void Start()
    {
        if (SceneManager.GetActiveScene().buildIndex == 0) 
        {
            InputManager.SwitchUI();
        }

        InputManager.ControlsGame.Menu.performed += TogglePause; 
        InputManager.ControlsGame.InternalMenu.performed += TogglePauseInventory;

        InputManager.ControlsUI.Quit.performed += TogglePause; 

        if (sens != null) 
        {
            // Falls back to 1 when no sensitivity has been saved yet.
            sens.value = PlayerPrefs.GetFloat("sensitivity", 1);
        }
    }

    void OnDestroy() 
    {
        InputManager.ControlsGame.Menu.performed -= TogglePause; 
        InputManager.ControlsGame.InternalMenu.performed -= TogglePauseInventory;

        InputManager.ControlsUI.Quit.performed -= TogglePause; 
    }

    public void Pause() 
    {
        // While a dialog is open this returns early, so paused and the panels stay as they were.
        if (Dialog.currentDialog != null) return; 

        Time.timeScale = 0; 
        // Exactly one panel is shown, picked by the inventory flag the calling toggle just set.
        pauseMenu.SetActive(!inventory);
        inventoryMenu.SetActive(inventory);

        InputManager.SwitchUI(); 

        paused = true; 
    }

    public void Unpause() 
    {
        if (Dialog.currentDialog != null) return; 

        Time.timeScale = 1; 
        pauseMenu.SetActive(false);
        inventoryMenu.SetActive(false);

        InputManager.SwitchGame(); 

        paused = false; 
    }

    public void TogglePause(InputAction.CallbackContext ctx = new InputAction.CallbackContext()) 
    {
        inventory = false;
        // When already paused, either action unpauses, so pressing Menu while the inventory is
        // open closes it instead of switching panels.
        if (paused) { Unpause(); return; }
        Pause();
    }

    public void TogglePauseInventory(InputAction.CallbackContext ctx = new InputAction.CallbackContext()) 
    {
        inventory = true; 
        if (paused) { Unpause(); return; }
        Pause();
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void QuitToMenu()
    {
        // Time.timeScale persists across scene loads, so it is reset to 1 here.
        Time.timeScale = 1; 
        SceneManager.LoadScene(0);
    }

    public void SetSensitivity(float sens)
    {
        PlayerPrefs.SetFloat("sensitivity", sens);
    }
}
