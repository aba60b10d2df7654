/*
 * Starts an async load of the "game" scene on start and moves the Slide image across as a progress
 * bar.
 */
using UnityEngine;
using System.Collections;

public class Splash : MonoBehaviour {

    public GameObject Slide;

    private AsyncOperation async;

    IEnumerator Start()
    {
        async = Application.LoadLevelAsync("game");
        yield return async;
    }

    IEnumerator LoadALevel(string levelName)
    {
        async = Application.LoadLevelAsync(levelName);
        yield return async;
    }

    private void Update()
    {
        if (async != null)
        {
            // Maps progress 0 to 1 onto an x position of -380 to 380; for example, progress 0.5
            // gives 0, the centre.
            Slide.GetComponent<UnityEngine.UI.Image>().rectTransform.anchoredPosition = Vector2.right * (760 * async.progress - 380);
        }
    }
}
