/*
 * Scales non-directional light intensity and shadows by camera distance and lets occlusion data
 * cull lights. LightCulling2 attaches a LightCull2 to every such light once generation completes;
 * DeployLight registers static lights with the BakedOcclusion cells their range covers and starts
 * them culled, while lights under a Rigidbody stay unculled and are updated every frame. A
 * LightCullingListener forwards camera callbacks: PreCull saves each light's intensity and scales
 * it and its shadows, and PostRender restores the saved value, so the change lasts only for the
 * render and never compounds. A light is enabled only when it is On and not Culled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



namespace Solnelix.LevelGenerationTool.Occlusion
{
    public sealed class LightCull2 : MonoBehaviour
    {
        public Light theLight;
        public LightShadows shadowType;
        /// <summary>
        /// Intensity saved at deploy and again in each UpdateShadowIntensity unless the light still
        /// holds the dimmed far state DeployLight left; Reset writes it back after rendering.
        /// </summary>
        public float tempIntensity;
        /// <summary>
        /// Last fade factor, 1 when the light is fully inside the shadow band and 0 at the band's
        /// far edge.
        /// </summary>
        public float strength;
        /// <summary>
        /// Set true by DeployLight when no Rigidbody is found in the parents; never set back to
        /// false here.
        /// </summary>
        public bool isStatic;
        public bool wasEnabled;

        float effectiveness;
        /// <summary>
        /// Frame of the last UpdateShadowIntensity pass, so a second call in the same frame cannot
        /// save an already scaled intensity as tempIntensity.
        /// </summary>
        int testedFrame = -1;
        Transform trans;
        Vector3 position;
        static LightCulling2 culling2;
        bool culled;
        static BakedOcclusion occlusion;

        bool on = true;

        /// <summary>
        /// Must run before any other member uses theLight or culling2, since both are assigned
        /// here; AddLights calls it right after adding the component.
        /// </summary>
        public void DeployLight()
        {

            if (culling2 == null)
            {
                culling2 = LightCulling2.Instance;
            }

            theLight = GetComponent<Light>();
            shadowType = theLight.shadows;
            tempIntensity = theLight.intensity;

            if (GetComponentInParent<Rigidbody>() == null)
            {
                isStatic = true;
            }

            trans = transform;
            position = trans.position;

            // theLight is already assigned, so the Culled setter can disable it; static lights
            // stay dark until occlusion marks them unculled.
            Culled = true;

            if (isStatic)
            {
                // Samples the cube spanning the light's range in CuboidDim steps; range 3 with
                // CuboidDim (2,2,2) visits offsets -3, -1, 1 and 3 per axis, 64 points, each
                // rounded to the nearest cell before lookup, and cells without data are skipped.
                Vector3 min = (transform.position - Vector3.one * theLight.range);
                Vector3 max = (transform.position + Vector3.one * theLight.range);

                Vector3 v = min;

                for (v.x = min.x; v.x <= max.x; v.x += LevelSettings.Settings.CuboidDim.x)
                {
                    for (v.y = min.y; v.y <= max.y; v.y += LevelSettings.Settings.CuboidDim.y)
                    {
                        for (v.z = min.z; v.z <= max.z; v.z += LevelSettings.Settings.CuboidDim.z)
                        {
                            VisibilityData data = Occlusion.GetData(Helper.MathHelper.RoundToNearest(v, LevelSettings.Settings.CuboidDim));
                            if (data != null)
                            {
                                data.AddToVisible(this);
                            }
                        }
                    }
                }

                Occlusion.AddPointToCurrentPos(Helper.MathHelper.RoundToNearest(position, LevelSettings.Settings.CuboidDim), true);
            }
            else
            {
                Culled = false;
            }

            // Starts in the far state, dimmed and shadowless, until UpdateShadowIntensity finds it
            // close enough.
            theLight.intensity = tempIntensity * culling2.reducedIntensity;
            theLight.shadows = LightShadows.None;
        }

        /// <summary>
        /// Smaller means nearer; floored at 0. Camera 6 away at the same height, with range 3 and
        /// shadowDistance 1, gives 2.
        /// </summary>
        float CalculateEffectiveness()
        {
            //subtract range and adjust relatively to current eye level
            float eff = Vector3.Distance(LightCulling2.camPos, position) - theLight.range + Mathf.Abs(LightCulling2.camPos.y - position.y) * 2 - culling2.shadowDistance;
            eff = Mathf.Max(eff, 0f);

            return eff;
        }

        static BakedOcclusion Occlusion
        {
            get
            {
                if (occlusion == null)
                {
                    occlusion = GameObject.FindObjectOfType<BakedOcclusion>();
                }
                return occlusion;
            }
        }

        /// <summary>
        /// Inside the band the strength is 1 - effectiveness / shadowFadeDistance: effectiveness 2
        /// and band 5 give 0.6, so shadows get 0.6 of culling2.shadowStrength and intensity is
        /// scaled by Lerp(0.7, 1, 0.6) = 0.88 with the default reducedIntensity. Beyond the band,
        /// or with shadows off in QualitySettings, only the reduced intensity and no shadows
        /// remain.
        /// </summary>
        public void UpdateShadowIntensity()
        {
            if (testedFrame != Time.frameCount)
            {
                testedFrame = Time.frameCount;

                // Capturing the intensity each frame picks up changes other scripts made since the
                // last render and gives Reset the value to restore; a light still at the dimmed far
                // state DeployLight left keeps the value saved there.
                if (theLight.intensity != tempIntensity * culling2.reducedIntensity)
                {
                    tempIntensity = theLight.intensity;
                }
                // Lights at zero intensity are skipped, keeping their shadow settings and cached
                // position as they were.
                if (theLight.intensity != 0)
                {

                    if (!isStatic)
                    {
                        // Only non-static lights move, so only they refresh their cached position.
                        position = trans.position;
                    }

                    effectiveness = CalculateEffectiveness();

                    if (effectiveness <= culling2.shadowFadeDistance && QualitySettings.shadowDistance > 0f)
                    {
                        strength = Mathf.Clamp01(1 - effectiveness / culling2.shadowFadeDistance);

                        theLight.shadowStrength = Mathf.Lerp(0, culling2.shadowStrength, strength);
                        theLight.intensity = tempIntensity * Mathf.Lerp(culling2.reducedIntensity, 1f, strength);
                        theLight.shadows = shadowType;
                    }
                    else
                    {
                        theLight.intensity = tempIntensity * culling2.reducedIntensity;
                        theLight.shadows = LightShadows.None;
                    }
                }
            }
        }

        public float Effectiveness
        {
            get { return CalculateEffectiveness(); }
        }

        /// <summary>
        /// Unlike UpdateShadowIntensity, this ignores QualitySettings.shadowDistance.
        /// </summary>
        public bool IsLightUsingShadows
        {
            get { return CalculateEffectiveness() <= culling2.shadowFadeDistance; }
        }

        /// <summary>
        /// Setting false always disables the light; setting true enables it only when it is not
        /// culled.
        /// </summary>
        public bool On
        {
            get
            {
                return on;
            }

            set
            {
                on = value;

                if (on)
                {
                    if (!culled)
                        theLight.enabled = true;
                }
                else
                {
                    theLight.enabled = false;
                }
            }
        }

        /// <summary>
        /// Culling always disables the light; unculling enables it only when On is true, so both
        /// flags together decide theLight.enabled.
        /// </summary>
        public bool Culled
        {
            get
            {
                return culled;
            }

            set
            {
                culled = value;

                if (!culled)
                {
                    if (on)
                        theLight.enabled = true;
                }
                else
                {
                    theLight.enabled = false;
                }
            }
        }

        /// <summary>
        /// Restores the intensity saved before rendering; LightCulling2.PostRender calls it for
        /// each tracked light.
        /// </summary>
        public void Reset()
        {
            theLight.intensity = tempIntensity;
        }
    }





    public sealed class LightCulling2 : LevelGenerationPP
    {
        /// <summary>
        /// Multiplier for lights outside the shadow band, and the low end of the fade inside it.
        /// </summary>
        public float reducedIntensity = 0.7f;
        public float shadowFadeDistance = 5f;
        /// <summary>
        /// Subtracted in CalculateEffectiveness, so a larger value lets lights farther away keep
        /// full strength.
        /// </summary>
        public float shadowDistance = 1f;
        public float shadowStrength = 1f;

        /// <summary>
        /// Captured at the start of each PreCull and read by every LightCull2.
        /// </summary>
        static public Vector3 camPos;

        /// <summary>
        /// Counts the lights reset by the last PostRender, current plus dynamic, whether or not
        /// they used shadows.
        /// </summary>
        public int shadowLights = 0;
        public List<LightCull2> currentLights = new List<LightCull2>();
        List<LightCull2> staticLightCullers = new List<LightCull2>();
        List<LightCull2> dynamicLightCullers = new List<LightCull2>();

        static LightCulling2 thisCulling;
        static BakedOcclusion occlusion;

        void Awake()
        {
            // Reserves room so the list does not reallocate while it holds up to 9000 lights.
            currentLights.Capacity = 9000;
        }

        /// <summary>
        /// Handles the generator's child lights, inactive ones included, and then the lights found
        /// in the scene; the component check in AddLights skips lights already handled, so overlap
        /// between the two sets is harmless.
        /// </summary>
        public override IEnumerator OnGenerationComplete()
        {
            Light[] lights = LevelGeneration.Instance.GetComponentsInChildren<Light>(true);

            AddLights(lights);

            lights = GameObject.FindObjectsOfType(typeof(Light)) as Light[];
            AddLights(lights);

            yield return null;
        }

        /// <summary>
        /// Null and directional lights are skipped; each new culler is deployed at once and filed
        /// as static or dynamic by its isStatic result.
        /// </summary>
        private void AddLights(Light[] _lights)
        {
            for (int i = 0; i < _lights.Length; i++)
            {
                if (_lights[i] != null)
                {
                    if (_lights[i].type != LightType.Directional)
                    {
                        if (_lights[i].GetComponent<LightCull2>() == null)
                        {
                            LightCull2 culler = _lights[i].gameObject.AddComponent(typeof(LightCull2)) as LightCull2;
                            culler.DeployLight();
                            if (culler.isStatic)
                            {
                                staticLightCullers.Add(culler);
                            }
                            else
                            {
                                dynamicLightCullers.Add(culler);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unculls the culler, which shows it only if it is On; the list is not checked for
        /// duplicates.
        /// </summary>
        public void AddToCurrentLights(LightCull2 _culler)
        {
            currentLights.Add(_culler);
            _culler.Culled = false;
        }

        public void RemoveFromCurrentLights(LightCull2 _culler)
        {
            currentLights.Remove(_culler);
            _culler.Culled = true;
        }

        /// <summary>
        /// Culls every current light before emptying the list so none stays enabled without being
        /// tracked.
        /// </summary>
        public void ClearCurrentLights()
        {
            for (int i = 0; i < currentLights.Count; i++)
            {
                currentLights[i].Culled = true;
            }
            currentLights.Clear();
        }

        public static LightCulling2 Instance
        {
            get
            {
                if (thisCulling == null)
                {
                    thisCulling = GameObject.FindObjectOfType<LightCulling2>();
                }
                return thisCulling;
            }
        }

        /// <summary>
        /// Runs before each camera culls and does nothing until BakedOcclusion has camera data.
        /// Dynamic lights are always updated, since DeployLight never registers them with
        /// visibility cells.
        /// </summary>
        public void PreCull()
        {
            camPos = References.Cam.transform.position;

            if (Occlusion.CamData != null)
            {
                for (int i = 0; i < currentLights.Count; i++)
                {
                    currentLights[i].UpdateShadowIntensity();
                }

              
                    for (int i = 0; i < dynamicLightCullers.Count; i++)
                    {
                        dynamicLightCullers[i].UpdateShadowIntensity();
                    }
            }
        }

        /// <summary>
        /// Undoes the PreCull scaling by restoring each light's saved intensity, so other scripts
        /// see their own values between renders.
        /// </summary>
        public void PostRender()
        {
            shadowLights = 0;
            if (Occlusion.CamData != null)
            {
                for (int i = 0; i < currentLights.Count; i++)
                {
                    shadowLights++;
                    currentLights[i].Reset();
                }

            
                    for (int i = 0; i < dynamicLightCullers.Count; i++)
                    {
                        shadowLights++;
                        dynamicLightCullers[i].Reset();
                    }
            }
        }

        static BakedOcclusion Occlusion
        {
            get
            {
                if (occlusion == null)
                {
                    occlusion = GameObject.FindObjectOfType<BakedOcclusion>();
                }
                return occlusion;
            }
        }
    }


    /// <summary>
    /// Must sit on a camera, since OnPreCull and OnPostRender are sent only to components on
    /// cameras, and culling must be assigned for the forwarding to work.
    /// </summary>
    public sealed class LightCullingListener : MonoBehaviour
    {
        public LightCulling2 culling;

        void OnPreCull()
        {
            culling.PreCull();
        }

        void OnPostRender()
        {
            culling.PostRender();
        }

        void Update()
        {
            ResetVars();
        }

        public static void ResetVars()
        {
        }
    }
}
