/*
 * Acts as a placeholder that, when enabled, replaces itself with an instance of its prefab at its
 * own position and rotation, under the same parent. The proxy component is stripped from the
 * spawned copy. The placeholder is destroyed, and children tagged "Debug" are deleted. The static
 * allowSpawning flag gates this for every proxy at once.
 */
using UnityEngine;

namespace Solnelix.LevelGenerationTool.Helper {
	public class NRRPrefabProxy : MonoBehaviour {

		[SerializeField]
		private GameObject prefab;

		public GameObject preview;

		[SerializeField]
		private bool displayPrefabProxy = true;

		private GameObject child;

		/// <summary>
		/// Shared by all proxies; while false, enabling a proxy spawns nothing.
		/// </summary>
		private static bool allowSpawning = true;

		void OnEnable() {
			if (allowSpawning) {
				Setup ();
			}
		}

		public void Setup() {
			if (Prefab != null) {
				allowSpawning = false;
				GameObject go = SpawnPrefab();
				allowSpawning = true;
				child = go;
				NRRPrefabProxy proxy = go.GetComponent<NRRPrefabProxy>();
				DestroyImmediate(proxy);
				// Destroy is deferred to the end of the frame, so DeleteDebugChildren below still
				// runs on this object.
				Destroy(gameObject);
			}
			DeleteDebugChildren();
		}

		public void DeleteDebugChildren() {
			// Walks backwards because DestroyImmediate removes a child at once and shifts later
			// indices.
			for (int i = transform.childCount - 1; i >= 0; i--) {
				Transform child = transform.GetChild(i);
				if (child.gameObject.tag == "Debug") {
					DestroyImmediate(child.gameObject);
				}
			}
		}

		public GameObject SpawnPrefab() {
			if (Prefab != null) {
				return SpawnPrefabGO(Prefab);
			}
			return null;
		}

		private void CopyTransform(Transform _from, Transform _to) {
			_to.position = _from.position;
			_to.rotation = _from.rotation;
			_to.localScale = _from.localScale;
		}

		private static GameObject returnObj;

		private GameObject SpawnPrefabGO(GameObject _go) {
			returnObj = Instantiate(_go, transform.position, transform.rotation);
			returnObj.transform.parent = transform.parent;
			// Instantiate appends "(Clone)", seven characters, to the name; those are replaced
			// with " (Switched)".
			returnObj.name = returnObj.name.Substring(0, returnObj.name.Length - 7) + " (Switched)";
			// Scale comes from the prefab asset, not from the proxy's transform.
			returnObj.transform.localScale = Prefab.transform.localScale;
			return returnObj;
		}

		public GameObject Prefab {
			get {
				return prefab;
			}
			set {
				prefab = value;
			}
		}

		public bool DisplayPrefabProxy {
			get {
				return displayPrefabProxy;
			}
			set {
				displayPrefabProxy = value;
			}
		}

		public GameObject Child {
			get {
				return child;
			}
		}
	}

}
