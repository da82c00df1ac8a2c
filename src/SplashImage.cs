/*
 * Splash step that scales and fades a UI image along two curves over _splashTime seconds.
 * StartUpdate needs a RectTransform with an Image and hides it; RunUpdate shows it and animates it
 * until it is finished.
 */
using UnityEngine;
using UnityEngine.UI;
[CreateAssetMenu(menuName = "Dungeon of Loot/Splash Processors/Image")]
public class SplashImage : SplashProcessor
{
    RectTransform _image;
    Image _imageForColour;
    [SerializeField] AnimationCurve _scaleCurve;
    [SerializeField] AnimationCurve _alphaCurve;
    [SerializeField] float _splashTime;

    float _currentTime;

    public override void StartUpdate<T>(T rect)
    {
        _currentTime = 0f;
        _image = rect as RectTransform;
        _imageForColour = _image.GetComponent<Image>();
        _image.gameObject.SetActive(false);
    }

    public override void RunUpdate()
    {
        _image.gameObject.SetActive(true);
        if (IsFinished)
            return;

        // The fraction is taken before time advances, so the first frame evaluates the curves at 0
        // and the last at a value of at least 1.
        var timePercentage = _currentTime / _splashTime;
        _currentTime += Time.deltaTime;

        // update the scale
        var scale = _scaleCurve.Evaluate(timePercentage);
        _image.localScale = new Vector2(scale, scale);

        // update the alpha
        var colour = _imageForColour.color;
        colour.a = _alphaCurve.Evaluate(timePercentage);
        _imageForColour.color = colour;

        if (timePercentage >= 1)
            IsFinished = true;
    }
}
