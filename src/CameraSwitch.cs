/*
 * Cycles through a set of objects, keeping only one active, and shows the active object's name in
 * a UI text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraSwitch : MonoBehaviour
{

    public GameObject[] objects;
    public Text text;
    private int m_CurrentActiveObject;

    void OnEnable()
    {
        this.text.text = objects[m_CurrentActiveObject].name;
    }

    public void NextCamera()
    {
        // Wraps to the first object after the last: with three objects, index 2 goes to 0.
        var nextActiveCamera = m_CurrentActiveObject + 1 >= objects.Length ? 0 : m_CurrentActiveObject + 1;

        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].SetActive (i == nextActiveCamera);
        }

        m_CurrentActiveObject = nextActiveCamera;


        this.text.text = objects[m_CurrentActiveObject].name;
    }
}
