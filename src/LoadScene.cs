/*
 * Static Load entry points store the target scene name and a minimum display time in static
 * fields, then switch to the load-screen scene; its instance reads them later. Start fills the UI
 * texts, starts the loading music and schedules the additive async load of the target after one
 * second, plus two loading-text swaps. A coroutine copies async progress onto the bar. Once the
 * target scene arrives, sceneLoaded waits out the remaining minimum time before showing the
 * continue prompt, after which a key press unloads the load scene and begins the game.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using FMODUnity;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem;

public class LoadScene : MonoBehaviour {
  /// <summary>
  /// Static so it survives the switch into the load scene; doLoad reads it there.
  /// </summary>
  private static string sceneToLoad;
  private bool doneLoading = false;
  private Image loadLine;
  private TMP_Text loadingText;
  private GameObject doneText;

  private float loadStartTime;
  /// <summary>
  /// Read only in sceneLoaded, so StartNewGame can set it after calling Load and the value still
  /// applies.
  /// </summary>
  private static float minLoadTimeForDramaticEffect;

  public LoadScene() { }
  void Start() {
    loadLine = GameObject.Find("/CANVAS_load_screen/load_line/load_line_line").GetComponent<Image>();
    loadingText = GameObject.Find("/CANVAS_load_screen/loading_texts/load_text_0").GetComponent<TMP_Text>();
    loadingText.text = Texts.Get("loadscreen.loading");
    doneText = GameObject.Find("/CANVAS_load_screen/press_any_key");
    doneText.GetComponent<TMP_Text>().text = Texts.Get("loadscreen.loadscreen_continue");
    doneText.SetActive(false);
    loadLine.fillAmount = 0f;
    doneLoading = false;
    if (GameObject.Find("/MUSIC_FMOD") != null) {
      StudioEventEmitter emitter = GameObject.Find("/MUSIC_FMOD").GetComponent<StudioEventEmitter>();
      if (!emitter.IsPlaying()) {
        emitter.Play();
      }
      emitter.EventInstance.setParameterByNameWithLabel("MUSIC PLAYING", "Loading Screen", false);
    }

    Timeout.SetTimeout(1f, doLoad);
    // The int overload of Random.Range excludes its maximum, so this picks fun_1, fun_2 or fun_3.
    Timeout.SetTimeout(3f, () => fun("loadscreen.fun_" + Random.Range(1, 4)));
    Timeout.SetTimeout(5f, () => fun("loadscreen.loading"));

    // Subscribed after the load scene itself has loaded, so the first event seen is the additive
    // target scene.
    SceneManager.sceneLoaded += sceneLoaded;
  }

  void Update() {
    // Advances the timers scheduled with Timeout.SetTimeout in Start and sceneLoaded.
    Timeout.Update();
    if (doneLoading) {
      if (InputManager.IsKeyPress("interact")
      || Keyboard.current.anyKey.wasPressedThisFrame
      || InputManager.IsKeyPress("free_mouse")) {
        beginGame();
      }
    }
  }

  public static void Load(string scene) {
    RuntimeManager.IsSceneExiting = true;
    sceneToLoad = scene;
    SceneManager.LoadScene(QHelpers.SceneName(Scenes.Load));
    minLoadTimeForDramaticEffect = 0f;
  }

  public static void Load(Scenes scene) {
    RuntimeManager.IsSceneExiting = true;
    sceneToLoad = QHelpers.SceneName(scene);
    SceneManager.LoadScene(QHelpers.SceneName(Scenes.Load));
    minLoadTimeForDramaticEffect = 0f;
  }

  public static void StartNewGame() {
    Persistence.GetInstance.StartNewGame();
    Load(Scenes.Main);
    minLoadTimeForDramaticEffect = 5f;
  }

  // Skips adding Load and avoids sound fade
  public static void InstantLoad(Scenes scene) {
    RuntimeManager.IsSceneExiting = true;
    SceneManager.LoadScene(QHelpers.SceneName(scene));
  }

  private void doLoad() {
    // Without a recorded scene, no async load starts and sceneLoaded is never reached through this
    // path.
    if (string.IsNullOrEmpty(sceneToLoad)) {
      return;
    }

    loadStartTime = Time.time;

    AsyncOperation asyncOp = SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Additive);
    StartCoroutine(updateProgress(asyncOp));
  }

  private void fun(string text) {
    // Keeps the 3 s and 5 s text swaps from overwriting the "done" text if loading finished first.
    if (doneLoading) { return; }
    loadingText.text = Texts.Get(text);
  }

  IEnumerator updateProgress(AsyncOperation asyncOp) {
    while (!asyncOp.isDone) {
      loadLine.fillAmount = asyncOp.progress;
      yield return null;
    }
  }

  private void sceneLoaded(Scene scene, LoadSceneMode mode) {
    // Unsubscribes at once so only the first loaded scene is handled.
    SceneManager.sceneLoaded -= sceneLoaded;
    // Delay is whatever remains of the minimum time. Example: StartNewGame sets 5, the load starts
    // at t=10 and finishes at t=12, so the delay is 3 s; with the default 0 the delay is zero or
    // negative.
    Timeout.SetTimeout((loadStartTime + minLoadTimeForDramaticEffect) - Time.time, loadingReallyDone);
  }

  private void loadingReallyDone() {
    doneLoading = true;
    loadingText.text = Texts.Get("loadscreen.done");
    doneText.SetActive(true);
    loadLine.fillAmount = 1f;
  }

  private void beginGame() {
    // The target was loaded additively, so unloading the load scene leaves the target scene in
    // place.
    SceneManager.UnloadSceneAsync(QHelpers.SceneName(Scenes.Load));
    GameManager.BeginGame();
  }
}
