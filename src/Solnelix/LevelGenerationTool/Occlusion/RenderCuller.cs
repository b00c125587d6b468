/*
 * Tracks which baked VisibilityData cells a renderer belongs to and turns the renderer on or off
 * as BakedOcclusion shows or hides those cells. Deploy, run from Start, captures the renderer's
 * bounds, registers static cullers and starts them hidden; moving cullers get a MoveRenderCuller
 * that re-registers them as they move. assignedTo is filled by BakedOcclusion through AssignTo and
 * emptied by Clear.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solnelix.LevelGenerationTool.Occlusion
{

	// === === === === === === ===
	// A component that is attached to any object in the spaceship that more than likely exceeds the region/most of it.
	// -- It will cull it with relation to room occlusion (Hide the object if it does not see it from the visibility data)
	// === === === === === === ===

    public class RenderCuller : MonoBehaviour
    {
        public bool
            onlyAddCenter = false; // If this is true, this culler will only get assigned by the center bounds of the renderer

        public Renderer rend;

        private static BakedOcclusion occlusion;
        /// <summary>
        /// Captured once in Deploy; an object without a renderer gets a zero-size box at its
        /// position.
        /// </summary>
        protected Bounds bounds;
        public List<VisibilityData> assignedTo = new List<VisibilityData>();
        public bool isStatic = true;
        public Vector3 extraBounds = Vector3.zero;

        public void Start()
        {
            Deploy();
        }

        public void Deploy()
        {
            rend = GetComponent<Renderer>();
            if (GetComponent<Renderer>() != null)
            {
                bounds = GetComponent<Renderer>().bounds;
            }
            else
            {
                bounds = new Bounds(transform.position, Vector3.zero);
            }
            // Moving cullers skip registration here and are registered by MoveRenderCuller
            // instead.
            if (Occlusion != null && isStatic && Occlusion.enabled)
            {
                Occlusion.AddCuller(this);
            }
            OnCulled();
            if (!isStatic)
            {
                gameObject.AddComponent<MoveRenderCuller>();
            }
            // A culler that landed in no cell would never be shown by BakedOcclusion, so it is
            // unregistered and left visible; every moving culler takes this path because it has no
            // cells yet.
            if (assignedTo.Count == 0)
            {
                if (Occlusion != null)
                {
                    Occlusion.RemoveCuller(this);
                }
                OnUnculled();
            }
        }

        private static BakedOcclusion Occlusion
        {
            get
            {
                if (occlusion == null)
                {
                    occlusion = FindObjectOfType(typeof(BakedOcclusion)) as BakedOcclusion;
                }
                return occlusion;
            }
        }

        public Bounds Bound
        {
            get
            {
                return bounds;
            }
        }

        public void Show()
        {
            if (this.rend != null)
            {
                this.rend.enabled = true;
            }
        }

        public void Hide()
        {
            if (this.rend != null)
            {
                this.rend.enabled = false;
            }
        }

        public void OnCulled()
        {
            Hide();
        }

        public void OnUnculled()
        {
            Show();
        }

        public void AssignTo(VisibilityData _visibilityData)
        {
            assignedTo.Add(_visibilityData);
        }
        
        public void Clear()
        {
            assignedTo.Clear();
        }
        
        public List<VisibilityData> Assigned
        {
            get
            {
                return assignedTo;
            }
        }
    }
}
