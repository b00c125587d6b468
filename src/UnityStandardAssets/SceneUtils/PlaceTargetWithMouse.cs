/*
 * On each left click, casts a ray from the main camera through the mouse position, moves this
 * object to the hit surface, then passes its transform to SetTarget on setTargetOn.
 */
using UnityEngine;

namespace UnityStandardAssets.SceneUtils
{
    public class PlaceTargetWithMouse : MonoBehaviour
    {
        public GameObject setTargetOn;
        public float surfaceOffset = 1.5f;
        

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // Lifts the point off the surface along its normal: on flat ground with offset
                    // 1.5 it sits 1.5 units above the hit.
                    transform.position = hit.point + hit.normal*surfaceOffset;
                    if (setTargetOn != null)
                    {
                        setTargetOn.SendMessage("SetTarget", transform);
                    }
                }
            }
        }
    }
}
