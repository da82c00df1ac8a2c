/*
 * Relays volume changes from options buttons in two steps: WorldManager keeps the 0–100 value in
 * PlayerPrefs, and the UIManager on the same GameObject pushes it onto the named audio mixer
 * parameter.
 */
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Managers.TitleScreen;
using DungeonsOfLoot.UI.Options;
using Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace DungeonsOfLoot.Managers.General
{
	public class SettingsManager : ManagedObjectBehaviour
	{
		UIManager _uiTitleScreen;
		public override void StartMe(GameObject managers)
		{
			// StartMe must run before either setter, since both call the UIManager found here.
			TryGetComponent(out _uiTitleScreen);
		}
		public override void UpdateMe()
		{
		}

		public void SetSFXVolume(OptionsButton btn)
		{
			WorldManager.UpdateSfxVolume(btn.CurrentValue);
			_uiTitleScreen.UpdateMixer("Sfx Volume", btn.CurrentValue);
		}
		public void SetMusicVolume(OptionsButton btn)
		{
			WorldManager.UpdateMusicVolume(btn.CurrentValue);
			_uiTitleScreen.UpdateMixer("Music Volume", btn.CurrentValue);
		}
	}
}
