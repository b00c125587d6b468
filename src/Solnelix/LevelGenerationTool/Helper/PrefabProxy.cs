/*
 * Swaps a placeholder object for an instance of its assigned prefab once the room is ready. A
 * RoomInitialised message calls Setup when no replacement exists yet; Setup instantiates the
 * prefab at this object's position and rotation under the same parent. It then removes the
 * PrefabProxy found on the new instance, queues this placeholder for destruction, and broadcasts
 * RoomInitialised into the new object so nested placeholders swap in turn. Children tagged Debug
 * are deleted whether or not a prefab is set.
 */
using UnityEngine;

namespace Solnelix.LevelGenerationTool.Helper {
	/// <summary>
	/// Prefab proxy.
	/// Transforms into the associated prefab once the room is initialised.
	/// </summary>
	public sealed class PrefabProxy : MonoBehaviour {
		
		[SerializeField]
		private GameObject prefab;
		public GameObject preview;
		private GameObject child;
		[SerializeField]
		private bool displayPrefabProxy = true;

		public GameObject Prefab {
			get { return this.prefab; }
			set { this.prefab = value; }
		}
		
		public bool DisplayPrefabProxy {
			get { return displayPrefabProxy; }
			set { displayPrefabProxy = value; }
		}
		
		public GameObject Child {
			get { return child; }
		}
		
		/// <summary>
		/// Static, so all proxies share it; it holds only the most recent spawn.
		/// </summary>
		private static GameObject returnObj = null;

		// Only call if room is initialised
		private void RoomInitialised() {
			if(this.child  == null) {
				Setup();
			}
		}

		public void Setup() {
			if(this.Prefab != null) {
				child = SpawnPrefab();
				PrefabProxy childPrefabProxyScript = child.GetComponent<PrefabProxy>();

				DestroyImmediate(childPrefabProxyScript);
				
				// Destroy is deferred to the end of the frame, so the broadcast below still runs.
				Destroy(this.gameObject);

				child.BroadcastMessage("RoomInitialised", SendMessageOptions.DontRequireReceiver);
			}

			DeleteDebugChildren();
		}

		public void DeleteDebugChildren() {
			// Walks backwards because DestroyImmediate removes a child at once and shifts later
			// indices.
			for (int i = this.transform.childCount - 1; i >= 0; i--) {
				Transform childTransform = this.transform.GetChild(i);
				if (childTransform.gameObject.tag == "Debug") {
				    DestroyImmediate(childTransform.gameObject);
				}
			}
		}
		
		public GameObject SpawnPrefab() {
			return SpawnPrefabGO(prefab);
		}
		
		private void CopyTransform(Transform _from, Transform _to) {
			_to.position = _from.position;
			_to.rotation = _from.rotation;
			_to.localScale = _from.localScale;
		}

		private GameObject SpawnPrefabGO(GameObject _go) {
			returnObj = GameObject.Instantiate(_go, this.transform.position, this.transform.rotation);
			returnObj.transform.parent = this.transform.parent;
			// Drops the 7-character "(Clone)" suffix that Instantiate appends, so "Door(Clone)"
			// becomes "Door (Switched)".
			returnObj.name = returnObj.name.Substring(0, returnObj.name.Length - 7) + " (Switched)";

			return returnObj;
		}
	}
}
