using UnityEngine;

/// <summary>
/// The pause menu: MenuOff closes it and lets the game run again.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    public void MenuOff()
    {
        gameObject.SetActive(false);
        Time.timeScale = 1f;
    }
}
