/*
 * Adds a RenderCuller to every Renderer in the scene whose layer is in cullMask, and marks it as
 * moving when the renderer or one of its parents has a Rigidbody. Apply runs two frames after
 * level generation completes, or at Start when auto is set. It does nothing while the component is
 * disabled or addRenderCullsToAll is off.
 */
using System.Collections;
using Solnelix.LevelGenerationTool.Helper;
using UnityEngine;

namespace Solnelix.LevelGenerationTool.Occlusion
{
    public class SystemWideOptimizations : LevelGenerationPP
    {
        public bool auto;
        public LayerMask cullMask;
        public bool addRenderCullsToAll = true;

        private void Start()
        {
            if (auto)
            {
                StartCoroutine(Apply());
            }
        }

        public override IEnumerator OnGenerationComplete()
        {
            yield return null;
            yield return null;
            yield return StartCoroutine(Apply());
        }
        
        private IEnumerator Apply()
        {
            if (enabled && addRenderCullsToAll)
            {
                Renderer[] renderers = FindObjectsOfType(typeof(Renderer)) as Renderer[];
                int total = 0;

                if (renderers.Length == 0)
                {
                    yield break;
                }
                
                yield return null;
                yield return null;
                yield return null;
                yield return null;

                for (int i = 0; i < renderers.Length; i++)
                {
                    Renderer rend = renderers[i];
                    GameObject rendGO = rend.gameObject;
                    // Shifts a single bit to the object's layer index and tests it against the
                    // mask; for example, layer 8 gives 256, which matches only if bit 8 of
                    // cullMask is set.
                    if ((1 << rendGO.layer & cullMask.value) > 0)
                    {
                        RenderCuller culler = rend.gameObject.AddComponent(typeof(RenderCuller)) as RenderCuller;
                        ++total;
                        if (GameObjectExtensions.GetParentOfType<Rigidbody>(rend.transform) != null || rend.GetComponent<Rigidbody>() != null)
                        {
                            culler.isStatic = false;
                        }
                    }
                }

                Debug.Log("Renderers: " + renderers.Length + " Cullers: " + total);
            }
        }
    }
}
