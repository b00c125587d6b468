/*
 * Keeps a moving object's RenderCuller attached to the right grid cells. Start finds the Rigidbody
 * on a parent or on the object itself, and Update re-registers the culler with BakedOcclusion
 * whenever that body is awake and has moved, then shows or hides it by the cells it now covers. A
 * move of more than one unit also asks for a visibility refresh.
 */
using Solnelix.LevelGenerationTool.Helper;
using UnityEngine;

namespace Solnelix.LevelGenerationTool.Occlusion
{
    public sealed class MoveRenderCuller : MonoBehaviour
    {
        private static BakedOcclusion occlusion;
        private RenderCuller culler;
        private Rigidbody body;
        private Vector3 lastPosition = Vector3.zero;
        private VisibilityData camData, data;

        private void Start()
        {
            body = GameObjectExtensions.GetParentOfType<Rigidbody>(transform);
            culler = GetComponent<RenderCuller>();
            if (body == null)
            {
                body = GetComponent<Rigidbody>();
            }
        }

        private void OnGenerationComplete()
        {
            if (BakedOcclusion.Instance != null)
            {
                BakedOcclusion.Instance.AddCuller(culler);
                Culler.OnCulled();
            }
        }

        private void Update()
        {
            // lastPosition starts at zero, so the first awake frame away from the origin
            // re-registers the culler too.
            if (Occlusion != null && !body.IsSleeping() && lastPosition != body.position)
            {
                if (Vector3.Distance(lastPosition, body.position) > 1f)
                {
                    BakedOcclusion.Instance.forceUpdate = true;
                }
                // Removal must come first: it empties both sides of the old assignment, so
                // AddCuller rebuilds it from the current bounds instead of leaving stale cells.
                Occlusion.RemoveCuller(culler);
                Occlusion.AddCuller(culler);
                Test();
                lastPosition = body.position;
            }
        }
        
        /// <summary>
        /// Shows the culler as soon as one of its cells is visible from the camera cell and hides
        /// it when none is; nothing changes while there is no camera cell.
        /// </summary>
        public void Test()
        {
            camData = Occlusion.CamData;
            if (camData != null)
            {
                for (int i = 0; i < culler.Assigned.Count; i++)
                {
                    data = culler.Assigned[i];
                    if (camData.IsDataVisible(data))
                    {
                        culler.OnUnculled();
                        return;
                    }
                }
                culler.OnCulled();
            }
        }
        
        private static BakedOcclusion Occlusion
        {
            get
            {
                if(occlusion == null)
                {
                    occlusion = FindObjectOfType(typeof(BakedOcclusion)) as BakedOcclusion;
                }
                return occlusion;
            }
        }

        public RenderCuller Culler
        {
            get
            {
                return culler;
            }
        }
    }
}
