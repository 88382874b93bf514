/*
 * Button handlers that reset the static Ouija use state through OuijaPlanchetteController before
 * loading the "Tutorial" or "MainMenu" scene, plus one that quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuManager : MonoBehaviour
{
    public void StartTutorial()
    {
        ResetGameState();
        SceneManager.LoadScene("Tutorial");
    }

    public void MainMenu()
    {
        ResetGameState();
        SceneManager.LoadScene("MainMenu");
    }
    
    public void Exit()
    {
        Application.Quit();
    }

    private void ResetGameState()
    {
        OuijaPlanchetteController.ResetOuijaUses();
    }
}
