// Scene 1's post-processing of the built level, run in list order once the level stands: the baked occlusion cells
// first (the lights and renderers register in them), then light culling, render culling and the messages. Beside
// them: the camera they cull for, the "CullCam" the visibility search steers, a blank shell for each piece's model
// and lamps (a light, its bulb and its GenericLight) in the general and special rooms.
using Solnelix.LevelGenerationTool;
using Solnelix.LevelGenerationTool.LevelSettings;
using Solnelix.LevelGenerationTool.Lighting;
using Solnelix.LevelGenerationTool.Occlusion;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static partial void AddPostProcessing(LevelGeneration gen)
        {
            BakedOcclusion occlusion = PostProcess<BakedOcclusion>(gen);
            LightCulling2 lightCulling = PostProcess<LightCulling2>(gen);
            PostProcess<SystemWideOptimizations>(gen).cullMask = 1 << 0; // the room models' layer, Default
            PostProcess<CorridorFrameGeneration>(gen).corridorsGO = gen.corridorParent;
            PostProcess<FinishGeneration>(gen).broadcastMessages = "OnGenerationComplete";
            QualitySettings.shadowDistance = 50f;

            Camera cam = GameObject.Find("Camera").GetComponent<Camera>();
            cam.gameObject.AddComponent<LightCullingListener>().culling = lightCulling;
            RealtimeOcclusion2 search = occlusion.gameObject.AddComponent<RealtimeOcclusion2>();
            search.playerCamera = cam;
            search.cullCamDistance = 5f;
            Make("CullCam").AddComponent<Camera>().enabled = false;

            foreach (var pieces in new[] { gen.roomPrefabs, gen.stairPrefabs, gen.corridorPrefabs })
                foreach (Room piece in pieces)
                    foreach (var model in piece.roomModels)
                    {
                        Vector3 size = Vector3.Scale(piece.GridSize, Settings.CuboidDim);
                        GameObject shell = Make("Shell", model.model.transform, size * 0.5f);
                        shell.AddComponent<MeshFilter>().sharedMesh = Mesh.Box(size - Vector3.one);
                        shell.AddComponent<MeshRenderer>();
                    }
            Lamp(gen, "GeneralRoom", new Vector3(10, 8, 10), GenericLight.LightTypes.Normal);
            Lamp(gen, "SpecialRoom", new Vector3(5, 8, 5), GenericLight.LightTypes.Flickering2);
        }

        static T PostProcess<T>(LevelGeneration gen) where T : LevelGenerationPP
        {
            GameObject go = Make(typeof(T).Name);
            gen.postProcessingPrefabs.Add(go);
            return go.AddComponent<T>();
        }

        /// <summary>A lamp in the model of the named room prefab: its light, its bulb's on and off materials, then the GenericLight.</summary>
        static void Lamp(LevelGeneration gen, string room, Vector3 position, GenericLight.LightTypes type)
        {
            GameObject lamp = Make("Lamp", gen.roomPrefabs.Find(r => r.name == room).roomModels[0].model.transform, position);
            Light light = lamp.AddComponent<Light>();
            light.range = 10f;
            light.intensity = 1.2f;
            light.shadows = LightShadows.Soft;
            GameObject bulb = Make("Bulb", lamp.transform);
            bulb.AddComponent<MeshFilter>().sharedMesh = Mesh.Box(new Vector3(0.3f, 0.3f, 0.3f));
            var bulbShader = lamp.AddComponent<BulbShader>();
            bulbShader.render = bulb.AddComponent<MeshRenderer>();
            bulbShader.onMaterial = new Material(Shader.Find("Self-Illumin/Diffuse")) { name = "BulbOn", color = new Color(1f, 0.9f, 0.6f, 1f) };
            bulbShader.offMaterial = new Material(Shader.Find("Diffuse")) { name = "BulbOff", color = new Color(0.3f, 0.3f, 0.3f, 1f) };
            lamp.AddComponent<GenericLight>().lightType = type;
        }
    }
}
