/*
 * Makes this object's hierarchy mirror a model's by matching transforms by name: it copies meshes,
 * materials, bones, local transforms and mesh colliders onto the scene transform of the same name,
 * and can strip them again. GetHeirarchy builds the name-to-transform map that the copying methods
 * use. CheckForErrors compares the two hierarchies and returns ErrorData entries, where errorLevel
 * 0 is informational, 1 a warning and 2 an error. AddTransform can rebuild a missing chain from
 * the parents list of a "not found" entry. Every method except RemoveColliders reads model, so it
 * must be assigned first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solnelix.LevelGenerationTool.Helper {
	public class DynamicModel : MonoBehaviour {

		public bool useCustomMaterials = false;
		public bool strictPaths = false;
		public GameObject model;

		/// <summary>
		/// One pass over every model transform, inactive ones included; a model object with no
		/// same-named scene object is only logged.
		/// </summary>
		public void Deploy() {
			Transform[] transforms = Transforms(model.transform);
			Dictionary<string, Transform> heirarchy = GetHeirarchy();
			for (int i = 0; i < transforms.Length; ++i) {
				HandleRenderer(transforms[i], heirarchy);
			}
		}

		/// <summary>
		/// For each scene transform, only the first model transform with the same name is used. A
		/// renderer is removed when its mesh matches the model's or one side has nothing to
		/// compare, so scene renderers whose mesh differs from the model's are kept.
		/// </summary>
		public void RemoveModels() {
			Transform[] modelTrans = Transforms(model.transform);
			Transform[] sceneTrans = Transforms(transform);

			for (int s = 0; s < sceneTrans.Length; ++s) {
				for (int m = 0; m < modelTrans.Length; ++m) {
					MeshRenderer meshRenderer = sceneTrans [s].GetComponent<MeshRenderer> (); 
					SkinnedMeshRenderer skinnedMeshRenderer = sceneTrans [s].GetComponent<SkinnedMeshRenderer> ();
					MeshRenderer modelRenderer = modelTrans [m].GetComponent<MeshRenderer> ();
					SkinnedMeshRenderer modelSkinnedRenderer = modelTrans [m].GetComponent<SkinnedMeshRenderer> ();
					if (meshRenderer != null && meshRenderer.name == modelTrans[m].name) {
						MeshFilter sceneFilter = meshRenderer.GetComponent<MeshFilter> ();
						MeshFilter modelFilter = modelRenderer != null ? modelRenderer.GetComponent<MeshFilter> () : null;
						bool destroy = false;
						if (sceneFilter == null) {
							destroy = true;
						} else if (modelFilter == null) {
							destroy = true;
						} else if (sceneFilter.sharedMesh == modelFilter.sharedMesh) {
							destroy = true;
						}
						if (destroy) {
							DestroyImmediate(meshRenderer);
							if (sceneFilter != null) {
								DestroyImmediate(sceneFilter);
							}
						}
						break;
					} else if (skinnedMeshRenderer != null && skinnedMeshRenderer.name == modelTrans[m].name) {
						bool destroy = false;
						if (modelSkinnedRenderer == null){
							destroy = true;
						} else if (skinnedMeshRenderer.sharedMesh == modelSkinnedRenderer.sharedMesh) {
							destroy = true;
						}
						if (destroy) {
							DestroyImmediate(skinnedMeshRenderer);
						}
						break;
					}
				}
			}
		}

		private Transform[] Transforms(Transform _trans) {
			return _trans.GetComponentsInChildren<Transform>(true);
		}

		/// <summary>
		/// The root itself is skipped. Objects carrying a skinned renderer with a root bone are
		/// reset to identity instead of copying the model's locals.
		/// </summary>
		public void ApplyTransformsFromModel() {
			Transform[] modelTrans = Transforms(model.transform);
			Dictionary<string, Transform> heirarchy = GetHeirarchy();
			for (int mIndex = 0; mIndex < modelTrans.Length; ++mIndex) {
				Transform sceneTrans = null;
				heirarchy.TryGetValue(modelTrans[mIndex].name, out sceneTrans);
				if (sceneTrans != null && sceneTrans != transform) {
					SkinnedMeshRenderer testRenderer = sceneTrans.GetComponent<SkinnedMeshRenderer> ();
					if (testRenderer == null || testRenderer.rootBone == null) {
						sceneTrans.localPosition = modelTrans [mIndex].transform.localPosition;
						sceneTrans.localRotation = modelTrans [mIndex].transform.localRotation;
						sceneTrans.localScale = modelTrans [mIndex].transform.localScale;
						Debug.Log (sceneTrans.name + " " + modelTrans [mIndex].transform.localPosition);
					} else {
						sceneTrans.localPosition = Vector3.zero;
						sceneTrans.localRotation = Quaternion.identity;
						sceneTrans.localScale = Vector3.one;
					}
				}
			}
		}

		/// <summary>
		/// Only the first transform found with a given name is kept, so later duplicates are
		/// unreachable through this map. The root is also added under its own name if no child
		/// already uses it.
		/// </summary>
		public Dictionary<string, Transform> GetHeirarchy() {
			Transform[] transforms = this.GetComponentsInChildren<Transform>(true);
			Dictionary<string, Transform> heirarchy = new Dictionary<string, Transform>();
			for (int i = 0; i < transforms.Length; ++i) {
                if (!heirarchy.ContainsKey(transforms[i].name)) {
                    heirarchy.Add(transforms[i].name, transforms[i]);
				}
			}
			if (!heirarchy.ContainsKey(name)) {
				heirarchy.Add(name, transform);
			}
			return heirarchy;
		}

		/// <summary>
		/// A renderer this method creates always takes the model's materials; an existing one keeps
		/// its own materials while useCustomMaterials is set.
		/// </summary>
		private void HandleRenderer(Transform _trans, Dictionary<string, Transform> _heirarchy) {
			Transform sceneTrans = null;
			_heirarchy.TryGetValue(_trans.name, out sceneTrans);
			if (sceneTrans != null) {
				if (_trans.GetComponent<MeshRenderer> ()) {
					MeshFilter filter = sceneTrans.GetComponent<MeshFilter> ();
					MeshRenderer renderer = sceneTrans.GetComponent<MeshRenderer> ();
					MeshRenderer modelRenderer = _trans.GetComponent<MeshRenderer>();
					if (filter == null) {
						filter = sceneTrans.gameObject.AddComponent<MeshFilter>();
					}
					if (renderer == null) {
						renderer = sceneTrans.gameObject.AddComponent<MeshRenderer>();
						renderer.sharedMaterials = modelRenderer.sharedMaterials;
					} else if (!useCustomMaterials) {
						renderer.sharedMaterials = modelRenderer.sharedMaterials;
					}
					filter.sharedMesh = _trans.GetComponent<MeshFilter>().sharedMesh;
				} else if (_trans.GetComponent<SkinnedMeshRenderer>()) {
					SkinnedMeshRenderer modelRenderer = _trans.GetComponent<SkinnedMeshRenderer>();
					SkinnedMeshRenderer renderer = sceneTrans.GetComponent<SkinnedMeshRenderer>();
					if (renderer == null) {
						renderer = sceneTrans.gameObject.AddComponent<SkinnedMeshRenderer>();
						renderer.sharedMaterials = modelRenderer.sharedMaterials;
					} else if (!useCustomMaterials) {
						renderer.sharedMaterials = modelRenderer.sharedMaterials;
					}
					// The root bone is remapped by name; if no scene object has that name, the
					// root bone becomes null.
					if (modelRenderer.rootBone != null) {
						Transform transToSet = null;
						_heirarchy.TryGetValue(modelRenderer.rootBone.name, out transToSet);
						renderer.rootBone = transToSet;
					} else {
						renderer.rootBone = null;
					}
					renderer.sharedMesh = modelRenderer.sharedMesh;
					// Bones with no scene match are left out, so the array can be shorter than the
					// model's bone list.
					List<Transform> bones = new List<Transform>();
					for (int i = 0; i < modelRenderer.bones.Length; ++i) {
						Transform transToSet = null;
						_heirarchy.TryGetValue(modelRenderer.bones[i].name, out transToSet);
						if (transToSet != null) {
							bones.Add(transToSet);
						}
					}
					renderer.bones = bones.ToArray();
				}
			} else {
				Debug.Log("No transform for " + _trans.name);
			}
		}

		/// <summary>
		/// Gives each field a non-null start value and an empty parents list that callers can add
		/// to.
		/// </summary>
		private ErrorData CreateData() {
			ErrorData data = new ErrorData ();
			data.title = string.Empty;
			data.reason = string.Empty;
			data.info = string.Empty;
			data.model = null;
			data.scene = null;
			data.errorLevel = 0;
			data.parents = new List<Transform> ();
			return data;
		}

		public struct ErrorData {
			public string title;
			public string reason;
			public string info;
			public Transform model;
			public Transform scene;
			public List<Transform> parents;
			public int errorLevel;
		}

		/// <summary>
		/// A missing model returns a single level-2 error at once, because every later check reads
		/// model. Otherwise one entry is added per model transform, including level-0 "Verified"
		/// ones.
		/// </summary>
		public List<ErrorData> CheckForErrors() {
			List<ErrorData> errors = new List<ErrorData> ();

			if (model == null) {
				ErrorData data = CreateData ();
				data.reason = "No model!";
				data.title = "Model does not exist!";
				data.errorLevel = 2;
				errors.Add (data);
				return errors;
			}

			VerifyHeirarchy (errors);

			Transform[] transforms = Transforms (model.transform);
			Dictionary<string, Transform> heirarchy = GetHeirarchy ();
			for (int i = 0; i < transforms.Length; ++i) {
				ErrorData data = VerifyRenderer (transforms [i], heirarchy);
				errors.Add (data);
			}

			if (name != model.name ) {
				ErrorData data = CreateData ();
				data.title = "Root - Warning!";
				data.scene = transform;
				data.model = model.transform;
				data.reason = "Root and model names do not match!";
				data.info = name + "\n" + model.name;
				data.errorLevel = 1;
				errors.Add (data);
			}
			return errors;
		}

		/// <summary>
		/// The first scene object with a name is recorded; each later one with that name is
		/// reported, but only when the model also has an object of that name.
		/// </summary>
		public void VerifyHeirarchy(List<ErrorData> _errors) {
			Transform[] transforms = Transforms (transform);
			Dictionary<string, Transform> heirarchy = new Dictionary<string, Transform> ();

			Transform[] modelTransforms = Transforms (model.transform);
			for (int i = 0; i < transforms.Length; ++i) {
				if (!heirarchy.ContainsKey (transforms [i].name)) {
					heirarchy.Add (transforms [i].name, transforms [i]);
					continue;
				}
				bool foundInModel = false;
				for (int j = 0; j < modelTransforms.Length; ++j) {
					if (modelTransforms [j].name == transforms [i].name) {
						foundInModel = true;
						break;
					}
				}
				if (foundInModel) {
					ErrorData dataPiece = CreateData();
					dataPiece.title = "Error! (Scene has 2+ objects named the same)";
					dataPiece.errorLevel = 2;
					dataPiece.reason = transforms [i].name;
					dataPiece.scene = transforms [i];
					_errors.Add (dataPiece);
				}
			}
		}

		/// <summary>
		/// Walks this object's own hierarchy, inactive children included, and adds a level-2 entry
		/// for every repeat of a name already seen.
		/// </summary>
		public void VerifyModel(List<ErrorData> _errors) {
			HashSet<string> names = new HashSet<string>();
			Transform[] transforms = this.GetComponentsInChildren<Transform> (true);
			for (int i = 0; i < transforms.Length; ++i) {
				if (names.Contains(transforms[i].name)) {
					ErrorData dataPiece = CreateData();
					dataPiece.title = "Error! (Model has 2+ objects named the same!)";
					dataPiece.errorLevel = 2;
					dataPiece.reason = transforms [i].name;
					dataPiece.scene = transforms [i];
					_errors.Add (dataPiece);
					continue;
				} else {
					names.Add (transforms [i].name);
				}
			}
		}

		// Verifies the model paths and names matches the scene paths
		private ErrorData VerifyRenderer(Transform _renderer, Dictionary<string, Transform> _heirarchy) {
			Transform sceneTrans = null;
			_heirarchy.TryGetValue(_renderer.name, out sceneTrans);
			ErrorData data = CreateData();
			data.title = _renderer.name + " - ";
			data.model = _renderer.transform;
			data.scene = sceneTrans;
			if (sceneTrans != null) {
				Transform modelIter = _renderer.transform;
				Transform sceneIter = sceneTrans.transform;
				while (modelIter != null && sceneIter != null) {
					if (modelIter == null) {
						data.title += "Verified";
						return data;
					} else if (modelIter.name != sceneIter.name && modelIter.parent != null) {
						data.title += (strictPaths ? "Error!" : string.Empty) + " (Path difference)";
						data.info = CreatePath(_renderer.transform, sceneTrans.transform);
						data.errorLevel = strictPaths ? 2 : 0;
						return data;
					}
					modelIter = modelIter.parent;
					sceneIter = sceneIter.parent;
				}
				if (sceneIter == null && modelIter != null) {
					data.title += (strictPaths ? "Error!" : string.Empty) + " (Path difference)";
					data.info = CreatePath(_renderer.transform, sceneTrans.transform);
					data.errorLevel = strictPaths ? 2 : 0;
					return data;
				}
				data.title += "Verified";
				return data;
			}
			// The parents list runs from this object up through its ancestors, with the model's
			// top transform removed; this is the order AddTransform expects.
			data.title += "Error!";
			data.reason = "Object not found!";
			data.errorLevel = 2;
			Transform iter = _renderer.transform;
			while (iter != null) {
				data.parents.Add(iter);
				iter = iter.parent;
			}
			data.parents.RemoveAt (data.parents.Count - 1);
			return data;
		}

		// Creates a string of the chain representing the model and scene path, incase of any differences
		private string CreatePath(Transform _model, Transform _scene) {
			List<Transform> modelPath = GetParentPath (_model, 1000000);
			List<Transform> scenePath = GetParentPath (_scene, modelPath.Count);
			List<string> convertedModel = ConvertPathToListString (modelPath);
			List<string> convertedScene = ConvertPathToListString (scenePath);
			string modelString = ConvertStringListToString (convertedModel);
			string sceneString = ConvertStringListToString (convertedScene);
			return string.Concat ("Model Path: ", modelString, "\nScene Path: ", sceneString);
		}

		// Returns a list starting with the top most transform, ending with the transform passed in
		private List<Transform> GetParentPath(Transform _trans, int _maxParents = 1000000) {
			List<Transform> transforms = new List<Transform> ();
			Transform iter = _trans;
			int count = 0;
			while (iter != null) {
				++count;
				transforms.Add (iter);
				iter = iter.parent;
				if (count >= _maxParents) iter = null;
			}
			transforms.Reverse ();
			return transforms;
		}

		/// <summary>
		/// Every name but the last gets a trailing slash, so joining the parts gives a path such as
		/// "Y/Arm/Hand".
		/// </summary>
		private List<string> ConvertPathToListString(List<Transform> _path) {
			List<string> strings = new List<string> ();
			for (int i = 0; i < _path.Count; ++i) {
				string pathPart = _path [i].name;
				if (i < _path.Count - 1) {
					pathPart += "/";
				}
				strings.Add (pathPart);
			}
			return strings;
		}

		private string ConvertStringListToString(List<string> _list) {
			string path = string.Empty;
			for (int i = 0; i < _list.Count; ++i) {
				path += _list [i];
			}
			return path;
		}

		/// <summary>
		/// Walks the list from its end, the top ancestor, down to its first entry, the object
		/// itself. At each level it reuses a child of that name under the current parent or creates
		/// one with the model's local transform.
		/// </summary>
		public void AddTransform(List<Transform> _trans) {
			Transform parent = this.transform;
			for (int i = _trans.Count - 1; i >= 0; --i) {
				Transform child = parent.FindChild(_trans[i].name);
				if (child == null) {
					GameObject go = new GameObject (_trans [i].name);
					go.transform.parent = parent;
					go.transform.localPosition = _trans [i].localPosition;
					go.transform.localRotation = _trans [i].localRotation;
					go.transform.localScale = _trans [i].localScale;
					parent = go.transform;
				} else {
					parent = child;
				}
			}
		}

		/// <summary>
		/// An existing MeshCollider is reused if it has no mesh or already holds this mesh, so
		/// running this again does not add duplicate colliders.
		/// </summary>
		public void AddColliders() {
			Transform[] modelTrans = Transforms(model.transform);
			Dictionary<string, Transform> heirarchy = GetHeirarchy();
			for (int mIndex = 0; mIndex < modelTrans.Length; ++mIndex) {
				Transform sceneTrans = null;
				heirarchy.TryGetValue(modelTrans[mIndex].name, out sceneTrans);
				if (sceneTrans != null && sceneTrans != transform) {
					Mesh mesh = GetMeshFromRenderer(modelTrans[mIndex]);
					if (mesh != null) {
						MeshCollider[] colliders = sceneTrans.GetComponents<MeshCollider>();
						MeshCollider collider = null;
						// Ignore what we think it should be, and base it on the shared mesh of the collider
						for (int i = 0; i < colliders.Length; ++i) {
							if (colliders[i].sharedMesh == null) {
								collider = colliders[i];
								break;
							}
							if (colliders[i].sharedMesh == mesh) {
								collider = colliders[i];
								break;
							}
						}
						if (collider == null) {
							collider = (sceneTrans.gameObject.AddComponent(typeof(MeshCollider)) as MeshCollider);
						}
						collider.sharedMesh = mesh;
					}
				}
			}
		}

		/// <summary>
		/// Trigger colliders are kept; all other mesh colliders under this object, inactive ones
		/// included, are removed at once.
		/// </summary>
		public void RemoveColliders() {
			MeshCollider[] colliders = transform.GetComponentsInChildren<MeshCollider>(true);
			for (int i = 0; i < colliders.Length; ++i) {
				if (colliders [i] != null && !colliders [i].isTrigger) {
					DestroyImmediate (colliders [i]);
				}
			}
		}

		/// <summary>
		/// Returns null for a transform with no renderer, or with a MeshRenderer but no MeshFilter.
		/// </summary>
		private Mesh GetMeshFromRenderer(Transform _renderer) {
			if (_renderer.GetComponent<SkinnedMeshRenderer>() != null) {
				return _renderer.GetComponent<SkinnedMeshRenderer>().sharedMesh;
			} else if (_renderer.GetComponent<MeshRenderer>() != null) {
				MeshFilter filter = _renderer.GetComponent<MeshFilter>();
				if (filter != null) {
					return filter.sharedMesh;
				}
			}
			return null;
		}

	}

}
