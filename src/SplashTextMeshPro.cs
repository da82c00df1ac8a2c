/*
 * Splash step that fades TextMeshPro UI text along an alpha curve over _splashTime seconds.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
[CreateAssetMenu(menuName = "Dungeon of Loot/Splash Processors/Text Mesh Pro")]
public class SplashTextMeshPro : SplashProcessor
{
    TextMeshProUGUI _text;
    [SerializeField] AnimationCurve _alphaCurve;
    [SerializeField] float _splashTime;

    float _currentTime;

    public override void StartUpdate<T>(T text)
    {
        _currentTime = 0f;
        _text = text as TextMeshProUGUI;

        if (_text == null)
            return;

        var colour = _text.color;
        // Setting the start alpha at once keeps the text from showing at its old alpha before the
        // first RunUpdate.
        colour.a = _alphaCurve.Evaluate(0);
        _text.color = colour;
    }

    public override void RunUpdate()
    {
        // Unlike SplashImage it has no IsFinished check, so calls after finishing keep evaluating
        // the curve past 1.
        var timePercentage = _currentTime / _splashTime;
        _currentTime += Time.deltaTime;

        // update the alpha
        var colour = _text.color;
        colour.a = _alphaCurve.Evaluate(timePercentage);
        _text.color = colour;

        if (timePercentage >= 1)
            IsFinished = true;
    }
}
