/*
 * Offers one action that loads the scene named "Menu" through the scene controller.
 */
using UnityEngine;

public class GameCompleteScreen : MonoBehaviour
{
    public void Menu()
    {
        SceneController.Instance.LoadScene("Menu");
    }
}
