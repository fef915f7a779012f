/*
 * Switches scenes asynchronously behind a fade and a progress bar. The static entry points go to
 * the shared instance, which survives the switch, updates the bar each frame, fades back in,
 * destroys itself and then runs the completion callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class SceneLoader : AdvStaticComponent<SceneLoader>
{
    [SerializeField]
    private ProgressBar progressBar;
    [SerializeField]
    private Text helpText;

    public const string STAGE = "Stage";
    public const string TIER_STAGE = "StageScene2";
    public const string STORE_SCENE = "StoreScene";

    public static void LoadStoreScene()
    {
        LoadScene(STORE_SCENE);
    }

    public static void LoadScene(string sceneId, System.Action OnComplete = null)
    {
        instance._LoadScene(sceneId, OnComplete);
    }

    void _LoadScene(string sceneId, System.Action OnComplete = null)
    {
        Debug.Log(string.Format("Load Scene : {0}", sceneId.Fill("White")));
        progressBar.maxValue = 100;

        helpText.text = "간단한 티이이이이입";

        StartCoroutine(Loading(sceneId, OnComplete));
    }

    IEnumerator Loading(string sceneId, System.Action OnComplete)
    {
        // Restores normal time so a paused game doesn't carry the pause into the next scene.
        Time.timeScale = 1;
        // Without this, the loader and its running coroutine would be destroyed along with the old
        // scene.
        DontDestroyOnLoad(gameObject);
        AsyncOperation sync = SceneManager.LoadSceneAsync(sceneId);

        DarkChange.Change(true, 1);

        while (!sync.isDone)
        {
            yield return new WaitForEndOfFrame();
            // Maps async progress from 0–1 to 0–100; e.g. 0.45 shows 45.
            progressBar.value = (int)(sync.progress * 100);
        }

        DarkChange.Change(false, 1);

        Destroy(gameObject);
        OnComplete?.Invoke();
    }
}
