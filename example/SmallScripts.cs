// The small scripts' objects, each in the scene it belongs to, and the host's stand-ins for what the editor wired to
// them: the UI buttons' persistent onClick calls, and the character that PlaceTargetWithMouse sends its target to.
// Waypoint is not here: it sits on the end room's "ExitWaypoint" (PlayerScene.cs), so that it starts once the
// generator has made the end room it looks for.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.SceneUtils;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The menu's UI, seen by a main camera at (0, 0, -10) looking along z. Its buttons are boxes in the plane z = 0
        /// down the left edge, clear of the GUI menu in the middle (click 141 and y 609 CameraSwitch, 516 PlayButton,
        /// 422 MenuButton, 329 URLButton, 235 LevelReset); the floor the target is placed on lies to the right
        /// (click 1056 277 for the middle of its top).
        /// </summary>
        static partial void AddMenuExtras()
        {
            var mainCamera = Make("Main Camera", null, new Vector3(0, 0, -10));
            mainCamera.tag = "MainCamera";
            mainCamera.AddComponent<Camera>();

            var eventSystem = Engine.Asset(Make("EventSystem"));
            eventSystem.AddComponent<EventSystem>();
            Make("EventSystemChecker").AddComponent<EventSystemChecker>().eventSystem = eventSystem;

            // The menu UI prefab: the loader, its pause menu and the pause menu's buttons, one a scene and one a URL.
            var menuUI = Make("MenuUI");
            var loader = menuUI.AddComponent<SceneAndURLLoader>();
            Transform pauseMenu = Make("PauseMenu", menuUI.transform).AddComponent<PauseMenu>().transform;
            SceneLoadButton play = UIButton<SceneLoadButton>("PlayButton", pauseMenu, 2.5f);
            play.loader = loader;
            play.sceneName = GameName;
            SceneLoadButton menu = UIButton<SceneLoadButton>("MenuButton", pauseMenu, 1f);
            menu.loader = loader;
            menu.sceneName = MenuName;
            LoadURLButton url = UIButton<LoadURLButton>("URLButton", pauseMenu, -0.5f);
            url.loader = loader;
            url.url = "https://unity.com";
            Make("MenuSceneLoader").AddComponent<MenuSceneLoader>().menuUI = Engine.Asset(menuUI);

            // The button that shows the active camera's name and switches to the next.
            var cameras = new GameObject[3];
            for (int i = 0; i < cameras.Length; i++)
            {
                cameras[i] = Make("Camera " + (i + 1));
                cameras[i].SetActive(i == 0);
            }
            NextCameraButton next = UIButton<NextCameraButton>("CameraSwitch", null, 4f);
            next.cameraSwitch = next.gameObject.AddComponent<CameraSwitch>();
            next.cameraSwitch.objects = cameras;
            next.cameraSwitch.text = next.gameObject.AddComponent<Text>();

            UIButton<LevelReset>("LevelReset", null, -2f);

            // The menu frees the cursor that the game's player locks.
            var cursor = Make("SceneManager").AddComponent<global::SceneManager>();
            cursor.cursorLock = CursorLockMode.None;
            cursor.cursorVisible = true;

            Make("Floor", null, new Vector3(10, -2.5f, 5)).AddComponent<BoxCollider>().size = new Vector3(8, 1, 20);
            Make("Target").AddComponent<PlaceTargetWithMouse>().setTargetOn = Make("Character").AddComponent<SetTargetReceiver>().gameObject;
        }

        /// <summary>A clickable box of 2 x 1 at the left edge of the menu camera's view, at height y, with the given script.</summary>
        static T UIButton<T>(string name, Transform parent, float y) where T : Component
        {
            var button = Make(name, parent, new Vector3(-8, y, 0));
            button.AddComponent<BoxCollider>().size = new Vector3(2, 1, 0.2f);
            return button.AddComponent<T>();
        }
    }

    /// <summary>A UI button's onClick, as the Inspector wired it: CameraSwitch.NextCamera.</summary>
    public class NextCameraButton : MonoBehaviour, IPointerClickHandler
    {
        public CameraSwitch cameraSwitch;
        public void OnPointerClick(PointerEventData eventData) { cameraSwitch.NextCamera(); }
    }

    /// <summary>A UI button's onClick, as the Inspector wired it: SceneAndURLLoader.SceneLoad(sceneName).</summary>
    public class SceneLoadButton : MonoBehaviour, IPointerClickHandler
    {
        public SceneAndURLLoader loader;
        public string sceneName;
        public void OnPointerClick(PointerEventData eventData) { loader.SceneLoad(sceneName); }
    }

    /// <summary>A UI button's onClick, as the Inspector wired it: SceneAndURLLoader.LoadURL(url).</summary>
    public class LoadURLButton : MonoBehaviour, IPointerClickHandler
    {
        public SceneAndURLLoader loader;
        public string url;
        public void OnPointerClick(PointerEventData eventData) { loader.LoadURL(url); }
    }

    /// <summary>The character a placed target is sent to (Standard Assets' AICharacterControl): it keeps the target and logs it.</summary>
    public class SetTargetReceiver : MonoBehaviour
    {
        public Transform target;

        void SetTarget(Transform target)
        {
            this.target = target;
            Debug.Log("SetTarget " + target.name + " " + target.position);
        }
    }
}
