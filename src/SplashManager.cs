/*
 * Plays a list of splash stages in order while the levels scene loads in the background, and lets
 * that scene activate once every stage is done. Start resets each stage, giving image stages the
 * image target and text stages the text target. Update runs only the head of the list each frame
 * and removes stages that have finished.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashManager : MonoBehaviour
{
    private Scene _scene;

    [SerializeField] private List<SplashProcessor> _splashStages;
    [SerializeField] private RectTransform _image;
    [SerializeField] private TextMeshProUGUI _text;

    private bool _sceneLoading;

    private void Start()
    {
        foreach (var splashStage in _splashStages)
        {
            splashStage.IsFinished = false;
            // The types must match exactly, so a subclass of SplashImage or SplashTextMeshPro
            // receives neither target.
            if (splashStage.GetType() == typeof(SplashImage))
            {
                splashStage.StartUpdate(_image);
            }

            if (splashStage.GetType() == typeof(SplashTextMeshPro))
            {
                splashStage.StartUpdate(_text);
            }
        }
    }

    private void Update()
    {
        if (!_sceneLoading)
        {
            // LoadGame sets the flag before its first yield, and StartCoroutine runs it that far
            // at once, so only one load ever starts.
            StartCoroutine(LoadGame());
        }
        // At most one finished stage is removed per frame, and the new head of the list runs in
        // that same frame.
        var doneSplash = _splashStages.FirstOrDefault(s => s.IsFinished);
        if (doneSplash != null)
        {
            _splashStages.Remove(doneSplash);
        }

        if (_splashStages.Count > 0)
        {
            _splashStages[0].RunUpdate();
        }
    }

    private System.Collections.IEnumerator LoadGame()
    {
        var scene = SceneManager.LoadSceneAsync((int)GameScene.LevelsScene);
        _sceneLoading = true;
        scene.allowSceneActivation = false;
        while (!scene.isDone)
        {
            // While activation is held back, progress stops at 0.9, so the scene waits however
            // fast it loads and switches only after the last stage is removed.
            if (_splashStages.Count == 0 && scene.progress >= .9f)
            {
                scene.allowSceneActivation = true;
            }
            yield return null;
        }
    }
}
