/*
 * Extension and static helpers that query and reset Transforms in a scene hierarchy, and batch
 * many MeshRenderers into a few combined meshes. The search helpers walk up through parent links
 * or down through GetComponentsInChildren, and they never change the scene. Mesh merging runs in a
 * fixed order. CombineBreakdown sorts the renderers and cuts them into runs of at most 65535
 * vertices. CombineMeshes checks each run, gathers vertex, normal, UV, tangent and per-material
 * index buffers through MergeMeshInto, then builds the combined Mesh on a new GameObject and hides
 * the source objects. The three merge methods share those buffers only through arguments and keep
 * no static state.
 */
using UnityEngine; 
using System.Collections.Generic;

namespace Solnelix.LevelGenerationTool.Helper
{    
    /// <summary>
    /// Static class created to extend functionality of a GameObject.
    /// </summary>
    public static class GameObjectExtensions
    {   
        /// <summary>
        /// Walk back through the heirarchy to create a string to use to access a Transform.
        /// </summary>
        /// <param name="_first">-Transform we're starting with.</param>
        /// <param name="_second">-Transform we're travelling to.</param>
        /// <returns>-String to use to find Transform at a later time.</returns>
        public static string PathToTransform(this Transform _first, Transform _second)
        {
            // Builds a slash-separated path from _first down to _second that Transform.Find on
            // _first can resolve. With Root > A > B, PathToTransform(Root, B) walks B, then A,
            // stops at Root and returns "A/B". _first's own name is never included, and passing
            // the same Transform twice returns an empty string.
            Transform t         = _second;
            List<string> names  = new List<string>();

            // If _second is not below _first, the walk runs all the way to the scene root, so the
            // path then starts with a top-level object's name.
            while(t != null && t != _first)
            {
                names.Add(t.name);
                t = t.parent;
            }

            string final = string.Empty;

            // Names were gathered child first, so they are read back to front; a slash goes
            // between names but not after the last one.
            for(int i = names.Count - 1; i >= 0; --i)
            {
                final += names[i] + (i > 0 ? "/" : string.Empty);
            }

            return final;
        }

        /// <summary>
        /// Reset the localPosition, localRotation, and localScale of a GameObject
        /// </summary>
        public static void ResetTransform(this GameObject _gameObject)
        {
            // These are local values, so the object ends up exactly at its parent's position,
            // rotation and scale.
            _gameObject.transform.localPosition = Vector3.zero;
            _gameObject.transform.localRotation = Quaternion.identity;
            _gameObject.transform.localScale    = Vector3.one;
        }
        
        /// <summary>
        /// Walk up the parent heirarchy checking for the type passed in.
        /// </summary>
        /// <typeparam name="T">-Type of component we're checking for.</typeparam>
        /// <param name="_transform">-Transform we're starting at.</param>
        /// <returns>-Returns the component found, or null if not.</returns>
        public static T GetParentOfType<T>(this Transform _transform) where T : Component
        {
            Transform parentTransform   = _transform;
            T returnValue               = null;

            while(true)
            {
                // The first step moves to the parent before any check, so a component on
                // _transform itself is never returned. The nearest ancestor that has T wins, and
                // null comes back once the root is passed.
                parentTransform = parentTransform.parent;
                if(parentTransform == null)
                {
                    break;
                }
                returnValue = parentTransform.GetComponent<T>();
                if(returnValue != null)
                {
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Check the given component's parents to see if the other component is a parent.
        /// </summary>
        /// <param name="_transform">-Transform we're looking for a parent for.</param>
        /// <param name="_parent">-Potential parent.</param>
        /// <returns>-True if the Transform has the parent, false otherwise.</returns>
        public static bool HasParent(this Transform _transform, Transform _parent)
        {
            Transform transform = _transform;
            while(true)
            {
                // Every ancestor is checked, not only the direct parent. _transform itself does
                // not count, and a null _parent gives false because the root is reached first.
                transform = transform.parent;
                if(transform == null)
                {
                    break;
                }
                if(transform == _parent)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Find all the Transforms in the hierarchy (including the given one) that have the given name.
        /// </summary>
        /// <param name="_transform">-Parent Transform.</param>
        /// <param name="_name">-Name of the child Transform we're looking for.</param>
        /// <returns>-List of the children found.</returns>
        public static List<GameObject> FindChildren(this Transform _transform, string _name)
        {
            // GetComponentsInChildren includes _transform itself and skips inactive objects, so
            // the root can appear in the result and hidden children cannot. The name match is
            // exact and case-sensitive.
            Transform[] components              = _transform.GetComponentsInChildren<Transform>();
            List<GameObject> objectsWithName    = new List<GameObject>();

            for(int i = 0; i < components.Length; ++i)
            {
                if(components[i].name == _name)
                {
                    objectsWithName.Add(components[i].gameObject);
                }
            }

            return objectsWithName;
        }

        /// <summary>
        /// Find all the child Transforms that contain the given name.
        /// </summary>
        /// <param name="_transform">-Parent Transform.</param>
        /// <param name="_name">-Name of the child Transform we're looking for.</param>
        /// <returns>-List of the children found.</returns>
        public static List<GameObject> FindChildrenContains(this Transform _transform, string _name)
        {
            Transform[] components              = _transform.GetComponentsInChildren<Transform>();
            List<GameObject> objectsWithName    = new List<GameObject>();

            for(int i = 0; i < components.Length; ++i)
            {
                // This is an ordinal, case-sensitive substring test, so an empty _name matches
                // every object.
                if(components[i].name.Contains(_name))
                {
                    objectsWithName.Add(components[i].gameObject);
                }
            }

            return objectsWithName;
        }

        /// <summary>
        /// Find all the child components of type T that match the given tag.
        /// </summary>
        /// <typeparam name="T">-Type of Component we're looking for.</typeparam>
        /// <param name="_transform">-Parent Transform.</param>
        /// <param name="_tag">-Tag we're looking for.</param>
        /// <returns>-List of the components found.</returns>
        public static List<T> GetComponentsInChildrenWithTag<T>(this Transform _transform, string _tag) where T : Component
        {
            // Passing true also gathers components on inactive objects, and the result can include
            // a component on _transform itself.
            T[] potentialComponents         = _transform.GetComponentsInChildren<T>(true);
            List<T> componentsWithMatcTag   = new List<T>();

            for(int i = 0; i < potentialComponents.Length; ++i)
            {
                if(potentialComponents[i].CompareTag(_tag))
                {
                    componentsWithMatcTag.Add(potentialComponents[i]);
                }
            }

            return componentsWithMatcTag;
        }

        /// <summary>
        /// Swap two given positions of a List.
        /// </summary>
        /// <typeparam name="T">-Type of list.</typeparam>
        /// <param name="_list">-List we're swapping objects of.</param>
        /// <param name="_one">-Index of one item.</param>
        /// <param name="_two">-Index of second item.</param>
        public static void Swap<T>(this List<T> _list, int _one, int _two)
        {
            // Does nothing, without error, when the two indices are equal or either one is at or
            // past Count.
            if(_list.Count > _one && _list.Count > _two && _list.Count >= 2 && _one != _two)
            {
                T tmp       = _list[_one];
                _list[_one] = _list[_two];
                _list[_two] = tmp;
            }
        }

        /// <summary>
        /// Get a list of the component T, this assumes that the GameObject has multiple children with the component T attached to it.
        /// </summary>
        /// <typeparam name="T">-Type of Components we're searching for.</typeparam>
        /// <param name="_transform">-Parent Transform.</param>
        /// <returns>-List of components found.</returns>
        public static List<T> GetFirstChildrenOfType<T>(this Transform _transform) where T : Component
        {
            List<T> components  = new List<T>();
            components.Capacity = _transform.childCount;
            
            // Enumerating a Transform yields only its direct children, so grandchildren are never
            // checked. Children without T are skipped, so the list can be shorter than childCount.
            foreach(Transform t in _transform)
            {
                T component = t.GetComponent<T>();
                if(component != null && t != _transform)
                {
                    components.Add(component);
                }
            }

            return components;
        }

        /// <summary>
        /// Helper function to send a message upwards without requiring a receiver.
        /// </summary>
        /// <param name="_behaviour">-Behaviour we're sending the message from.</param>
        /// <param name="_message">-Message we'll send upwards.</param>
        public static void SendMessageCustom(this MonoBehaviour _behaviour, string _message)
        {
            // Calls the method named _message on every MonoBehaviour of this object and of its
            // ancestors; having no such method anywhere is not an error.
            _behaviour.SendMessageUpwards(_message, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Helper function to break a list of mesh renderers (as close to 65535 vertices at a time) so more than a single mesh can be merged into multiple meshes.
        /// </summary>
        /// <param name="_meshRenderers">-Mesh renderers to combine into meshes.</param>
        /// <param name="_parentName">-Name of the first game object that will house the merged mesh.</param>
        public static void CombineBreakdown(List<MeshRenderer> _meshRenderers, string _parentName)
        {
            // Orders renderers by shared mesh name, and for equal names by the distance of their
            // position from the world origin. Identical meshes therefore sit next to each other
            // before the list is cut into runs.
            _meshRenderers.Sort((x, y) => x.GetComponent<MeshFilter>().sharedMesh.name.CompareTo(y.GetComponent<MeshFilter>().sharedMesh.name) < 0 ? x.GetComponent<MeshFilter>().sharedMesh.name.CompareTo(y.GetComponent<MeshFilter>().sharedMesh.name) : x.GetComponent<MeshFilter>().sharedMesh.name.CompareTo(y.GetComponent<MeshFilter>().sharedMesh.name) > 0 ? x.GetComponent<MeshFilter>().sharedMesh.name.CompareTo(y.GetComponent<MeshFilter>().sharedMesh.name) : x.transform.position.magnitude.CompareTo(y.transform.position.magnitude));
            int i = 0;
            List<MeshRenderer> toCombine = new List<MeshRenderer>();
            
            // i marks the first renderer not yet handled. Each pass takes the longest run starting
            // at i whose vertex total stays within 65535, the most a mesh with 16-bit indices can
            // address.
            while(i < _meshRenderers.Count)
            {
                int vertices    = 0;
                int count       = 0;
                toCombine.Clear();
                
                // Worked case: vertex counts 30000, 30000 and 10000 give 60000 after two meshes,
                // and the third would make 70000. The run is therefore the first two, and the next
                // pass starts at the 10000 mesh.
                for (int j = i; j < _meshRenderers.Count; ++j)
                {
                    MeshFilter meshFilter = _meshRenderers[j].GetComponent<MeshFilter>();
                    if(meshFilter != null && meshFilter.sharedMesh != null)
                    {
                        vertices += meshFilter.sharedMesh.vertexCount;
                        // The mesh that crosses the limit is not added; it begins the next run.
                        if(vertices > 65535)
                        {
                            break;
                        }

                        ++count;

                        toCombine.Add(_meshRenderers[j]);
                    }

                    if(j == _meshRenderers.Count - 1)
                    {
                        break;
                    }
                }

                // A single mesh over 65535 vertices leaves count at 0. Raising it to 1 steps past
                // that mesh, so the outer loop cannot repeat forever.
                count = Mathf.Clamp(count, 1, 9999999);//always advance by at least one    
                // A run of one renderer is wrapped in its own object only outside play mode; while
                // playing it is left where it is.
                if(count >= 2 || !Application.isPlaying)//Do not encapsulate a single mesh renderer while the game is playing, waste of time.
                {           
                    // Each run gets a fresh GameObject named _parentName, so several runs produce
                    // several objects with the same name.
                    CombineMeshes(toCombine, new GameObject(_parentName));
                }

                i += count;
            }
        }    

        /// <summary>
        /// Combine the given meshes, and group them into a sinle parent GameObject.
        /// </summary>
        /// <param name="_meshRenderers">-MeshRenderers to combine.</param>
        /// <param name="_parent">-Parent to attach them to.</param>
        /// <returns>-Combined sharedMesh.</returns>
        public static Mesh CombineMeshes(List<MeshRenderer> _meshRenderers, GameObject _parent)
        {
            var renderers       = _meshRenderers.ToArray();
            int vertices        = 0;
            int total           = 0;

            if(renderers != null && renderers.Length > 0)
            {
                foreach(MeshRenderer mr in renderers)
                {
                    MeshFilter meshFilter = mr.gameObject.GetComponent<MeshFilter>();
                    if(meshFilter != null && meshFilter.sharedMesh != null)
                    {
                        vertices    += meshFilter.sharedMesh.vertexCount;
                        total       += 1;
                    }
                }
            }

            // Both checks return before the scene is touched, so a refused run leaves its sources
            // active and _parent without a mesh.
            if(total == 0)
            {
                Debug.Log("No meshes found in children. There's nothing to combine.");
                return null;
            }
            // This is the same 16-bit index limit that CombineBreakdown cuts its runs to.
            if(vertices > 65535)
            {
                Debug.Log("There are too many vertices to combine into 1 mesh (" + vertices + "). The max' limit is 65535");
                return null;
            }

            Mesh combined       = new Mesh();
            // Multiplied below with each source's localToWorldMatrix, this maps source vertices
            // into _parent's local space. The combined mesh therefore stays in the same world
            // place under _parent.
            Matrix4x4 worldMat  = _parent.transform.worldToLocalMatrix;

            List<Vector3>   combinedVertices        = new List<Vector3>();
            List<Vector3>   normals                 = new List<Vector3>();
            List<Vector2>   uv                      = new List<Vector2>();
            List<Vector2>   uv2                     = new List<Vector2>();
            List<Vector4>   tangents                = new List<Vector4>();
            Dictionary<Material, List<int>> subMeshIndices = new Dictionary<Material, List<int>>();


            if(renderers != null && renderers.Length > 0)
            {
                foreach(MeshRenderer mr in renderers)
                {
                    MeshFilter meshFilter = mr.gameObject.GetComponent<MeshFilter>();
                    if(meshFilter != null && meshFilter.sharedMesh != null)
                    {
                        // Counts negative scale axes on the object and on every ancestor. An odd
                        // count means the world transform mirrors the mesh: scale (-1,1,1) gives
                        // 1, while (-1,-1,1) gives 2 and is a plain rotation.
                        int flipNum = 0;
                        Transform t = meshFilter.transform;
                        while(t != null)
                        {
                            if(t.localScale.x < 0)
                            {
                                ++flipNum;
                            }
                            if(t.localScale.y < 0)
                            {
                                ++flipNum;
                            }
                            if(t.localScale.z < 0)
                            {
                                ++flipNum;
                            }
                            t = t.parent;
                        }
                        // Mirrored sources get their triangle winding reversed in MergeMeshInto,
                        // so their faces still point outward after merging.
                        MergeMeshInto(meshFilter.sharedMesh, mr.sharedMaterials, worldMat * meshFilter.transform.localToWorldMatrix, combinedVertices, normals, uv, uv2, tangents, subMeshIndices, flipNum%2 == 0 ? false : true);
                        
                        // Sources are hidden, not destroyed, so they can be turned back on.
                        // _parent stays active even if it was one of the inputs.
                        if(meshFilter.gameObject != _parent)
                        {
                            meshFilter.gameObject.SetActive(false);
                            // Only the direct parent is checked for a LODGroup, and that whole
                            // group is hidden along with the source.
                            LODGroup parent = meshFilter.transform.parent != null ? meshFilter.transform.parent.GetComponent<LODGroup>() : null;
                            if(parent != null)
                            {   
                                parent.gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }

            // Vertices must be set before the triangles that index them.
            combined.vertices = combinedVertices.ToArray();
            // Each set a source supplied is padded with zeros for the sources after the last one
            // that had it, so it holds one entry per vertex.
            if(tangents.Count > 0)
            {
                tangents.AddRange(new Vector4[combinedVertices.Count - tangents.Count]);
            }
            combined.tangents = tangents.ToArray();

            // Normals and UV sets are assigned only when at least one source supplied them.
            if(normals.Count > 0)
            {   
                normals.AddRange(new Vector3[combinedVertices.Count - normals.Count]);
                combined.normals = normals.ToArray();
            }   
            if(uv.Count > 0)
            {
                uv.AddRange(new Vector2[combinedVertices.Count - uv.Count]);
                combined.uv = uv.ToArray();
            }
            if(uv2.Count > 0)
            {
                uv2.AddRange(new Vector2[combinedVertices.Count - uv2.Count]);
                combined.uv2 = uv2.ToArray();
            }
    
            // There is one submesh per distinct material: sources sharing a Material merge into
            // the same submesh, so the result draws once per material.
            combined.subMeshCount = subMeshIndices.Keys.Count;
            Material[] materials = new Material[subMeshIndices.Keys.Count];
            int index = 0;
            // materials[index] and the submesh index advance together, which keeps each renderer
            // material slot aligned with the submesh it draws.
            foreach(Material mat in subMeshIndices.Keys)
            {
                materials[index] = mat;
                materials[index].CopyPropertiesFromMaterial(mat);
                combined.SetTriangles(subMeshIndices[mat].ToArray(), index++);
            }

            if(renderers != null && renderers.Length > 0)
            {
                // Reuses a MeshRenderer and MeshFilter already on _parent, and adds them only when
                // they are missing.
                MeshRenderer mr = _parent.GetComponent<MeshRenderer>();
                if(mr == null)
                {
                    mr = _parent.AddComponent<MeshRenderer>();
                }

                mr.sharedMaterials  = materials;

                MeshFilter filter   = _parent.GetComponent<MeshFilter>();
                if(filter == null)
                {
                    filter = _parent.AddComponent<MeshFilter>();
                }
                filter.sharedMesh   = combined;
            }

            return combined;
        }
        
        /// <summary>
        /// Simple helper function to merge a mesh into a single mesh and adjust the surrounding buffers.
        /// </summary>
        private static void MergeMeshInto(Mesh meshToMerge, Material[] materials, Matrix4x4 transformMatrix, List<Vector3> vertices, List<Vector3> normals, List<Vector2> uv1s, List<Vector2> uv2s, List<Vector4> tangents, Dictionary<Material, List<int>> subMeshes, bool _flipWind)
        {
            if(meshToMerge == null)
                return;
            
            // This is the number of vertices already in the buffer, and this mesh's triangle
            // indices are shifted by it. If the first mesh added 24 vertices, index 0 of the
            // second mesh becomes 24.
            int vertexOffset        =   vertices.Count;
            Vector3[] meshVertices  =   meshToMerge.vertices;
            Vector4[] meshTangents  =   meshToMerge.tangents;

            for(int i = 0; i < meshVertices.Length; ++i)
            {
                //Adjust the vertices
                meshVertices[i] = transformMatrix.MultiplyPoint3x4(meshVertices[i]);

                // A mesh imported without tangents has none to adjust.
                if(meshTangents.Length == 0)
                    continue;

                //Adjust the tangent
                Vector3 t       = new Vector3(meshTangents[i].x, meshTangents[i].y, meshTangents[i].z);//Vector4 to Vector3
                // MultiplyVector applies rotation and scale but no translation. Renormalizing
                // removes the scale, and the original w is kept as the handedness sign.
                t               = transformMatrix.MultiplyVector(t).normalized;
                meshTangents[i] = new Vector4(t.x, t.y, t.z, meshTangents[i].w);
            }

            //Add to the buffer
            vertices.AddRange(meshVertices);
            // Each set below is first padded with zeros for the earlier sources that lacked it, so
            // every entry stays with its own vertex.
            if(meshTangents.Length > 0)
            {
                tangents.AddRange(new Vector4[vertexOffset - tangents.Count]);
                tangents.AddRange(meshTangents);
            }

            //Adjust the normals
            Quaternion q            = Quaternion.LookRotation(transformMatrix.GetColumn(2), transformMatrix.GetColumn(1));
            var meshNormals         = meshToMerge.normals;
            if (meshNormals != null && meshNormals.Length > 0)
            {
                for (int i = 0; i < meshNormals.Length; ++i)
                {
                    // Normals are turned by the rotation read from the matrix's forward and up
                    // columns, so scale never stretches them.
                    meshNormals[i] = q * meshNormals[i];
                }
                normals.AddRange(new Vector3[vertexOffset - normals.Count]);
                normals.AddRange(meshNormals);
            }

            //Add the uv buffers
            var meshUVs = meshToMerge.uv;
            // A mesh without this UV set adds nothing to the buffer.
            if (meshUVs != null && meshUVs.Length > 0)
            {
                uv1s.AddRange(new Vector2[vertexOffset - uv1s.Count]);
                uv1s.AddRange(meshUVs);
            }

            meshUVs = meshToMerge.uv2;
            if (meshUVs != null && meshUVs.Length > 0)
            {
                uv2s.AddRange(new Vector2[vertexOffset - uv2s.Count]);
                uv2s.AddRange(meshUVs);
            }

            // Material slot i draws submesh i. Slots past subMeshCount are ignored, and triangles
            // for a null material are dropped.
            for(int i = 0; i < materials.Length; ++i)
            {
                if(i < meshToMerge.subMeshCount)
                {
                    int[]indices = meshToMerge.GetTriangles(i);
                    // Swapping the first two indices of each triangle reverses its winding.
                    if(_flipWind)
                    {
                        for(int j = 0; j <= indices.Length - 3; j+=3)
                        {
                            int tmp = indices[j];
                            indices[j]   = indices[j+1];
                            indices[j+1] = tmp;
                        }
                    }

                    if(indices.Length > 0 && materials[i] != null)
                    {
                        if(materials[i] != null && !subMeshes.ContainsKey(materials[i]))
                        {
                            subMeshes.Add(materials[i], new List<int>());
                        }

                        var currentIndices = subMeshes[materials[i]];
                        // Rebases the indices onto the shared vertex buffer before appending them
                        // to the material's list.
                        for(int j = 0; j < indices.Length; ++j)
                        {
                            indices[j] += vertexOffset;
                        }

                        currentIndices.AddRange(indices);            
                    }
                }
            }
        }    
    }
}
