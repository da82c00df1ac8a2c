/*
 * Two sliders mirror the static music and sound-effect volumes held by WorldManager, and send
 * slider changes back through WorldManager's update methods.
 */
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Managers.General;
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenuUi : ManagedObjectBehaviour
{
    [SerializeField] private Slider _backgroundMusicSlider;
    [SerializeField] private Slider _soundFxSlider;
    
    public override void StartMe(GameObject managers)
    {
        
    }

    public override void UpdateMe()
    {
        
    }

    public void ShowMenu()
    {
        gameObject.SetActive(true);
        // Gives the music slider focus so controller navigation starts there, then loads the
        // current volumes into both sliders.
        _backgroundMusicSlider.Select();
        _backgroundMusicSlider.value = WorldManager.BackgroundMusicVolume;
        _soundFxSlider.value = WorldManager.SoundEffectsVolume;
    }

    public void HideMenu()
    {
        gameObject.SetActive(false);
    }

    public void BackgroundMusicSliderUpdated()
    {
        WorldManager.UpdateMusicVolume(_backgroundMusicSlider.value);
    }

    public void SoundEffectsUpdated()
    {
        WorldManager.UpdateSfxVolume(_soundFxSlider.value);
    }
}
