using DungeonsOfLoot.Core;
using DungeonsOfLoot.Entities.General;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DungeonsOfLoot.Managers.General
{
	/// <summary>
	/// Holds the dungeon themes and control sets, and which theme is in use.
	/// </summary>
	public class VisualManager : ManagedObjectBehaviour
	{
		[SerializeField]
		private List<DungeonTheme> _dungeonThemes;
		[SerializeField]
		private List<ControlSet> _controlSets;

		private DungeonTheme _selectedTheme;

		public override void StartMe(GameObject managers)
		{
		}
		public override void UpdateMe()
		{
		}

		/// <summary>
		/// Dungeons are numbered from 1, in the order of the theme list.
		/// </summary>
		public void SelectDungeonTheme(int dungeonNumber)
		{
			_selectedTheme = _dungeonThemes[dungeonNumber - 1];
		}

		public DungeonTheme GetSelectedDungeonTheme() => _selectedTheme;

		/// <summary>
		/// Without controller icons the keyboard set is used, whatever device was paired last. A
		/// device type with no controller set also falls back to the keyboard set.
		/// </summary>
		public ControlSet GetControlSet(bool displayControllerIcons, DisplayInputType inputType)
		{
			var controlSet = _controlSets.FirstOrDefault(c => displayControllerIcons && c.Controller && c.DeviceType == inputType);
			return controlSet ?? _controlSets.First(c => !c.Controller);
		}
	}
}
