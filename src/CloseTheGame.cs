/*
 * Exposes a public method that ends the application through Application.Quit.
 */
using UnityEngine;

public class CloseTheGame : MonoBehaviour
{
    public void QuitGame()
    {
        Application.Quit();
    }
}
