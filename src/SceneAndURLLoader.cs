/*
 * Button handlers: call MenuOff on the child PauseMenu then load a scene by name, or open a URL.
 */
using UnityEngine;

public class SceneAndURLLoader : MonoBehaviour
{
    private PauseMenu m_PauseMenu;

    void Awake()
    {
        m_PauseMenu = GetComponentInChildren<PauseMenu>();
    }

    public void SceneLoad(string sceneName)
    {
        m_PauseMenu.MenuOff();
        Application.LoadLevel(sceneName);
    }

    public void LoadURL(string url)
    {
        Application.OpenURL(url);
    }
}
