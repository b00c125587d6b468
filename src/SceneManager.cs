/*
 * Applies the configured cursor mode, lock state and visibility once at start, passing a null
 * texture to SetCursor so the default cursor image is used.
 */
using UnityEngine;

public class SceneManager : MonoBehaviour
{
    public Vector2 hotspot;
    public CursorMode cursorMode;
    public CursorLockMode cursorLock;
    public bool cursorVisible;

    void Start()
    {
        Cursor.SetCursor(null, hotspot, cursorMode);
        Cursor.lockState = cursorLock;
        Cursor.visible = cursorVisible;
    }

    void Update()
    {
    }
}
