/*
 * Loads a serialized list of scene indexes additively, one at a time, with each load's completion
 * callback starting the next. When the list runs out, it enables the fader and destroys itself ten
 * seconds later. Its destruction unloads the scene that was active at startup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Util;

public class GameLoader : MonoBehaviour {
    [SerializeField] private int[] sceneIndexesToLoad;

    int loadingNow;
    AsyncOperation loadOperation;

    Scene loadingScene;

    [SerializeField] Valrolia.UI.BaseElements.ImageFader f;

    void Start() {
        loadingScene = SceneManager.GetActiveScene();
        StartCoroutine(Util.VRHelper.StopVR());
        loadScene();
    }

    private bool loadScene() {
        if(loadingNow < sceneIndexesToLoad.Length) {
            loadOperation = SceneManager.LoadSceneAsync(sceneIndexesToLoad[loadingNow], LoadSceneMode.Additive);
            loadOperation.completed += LoadOperation_completed;
            loadingNow++;
            return true;
        }
        return false;
    }

    private void LoadOperation_completed(AsyncOperation obj) {
       if(!loadScene()) {
            // Here loadOperation still holds the load that just completed, so the handler is
            // detached from that load.
            loadOperation.completed -= LoadOperation_completed;
            f.enabled = true;
            Destroy(gameObject, 10);
        }
           
    }

    private void OnDestroy() {
        SceneManager.UnloadSceneAsync(loadingScene);
    }
}
