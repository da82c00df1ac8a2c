/*
 * Shows a count beside an icon. A count of zero or less dims both the icon and the text to 10%
 * opacity and prints "--"; a positive count restores them and prints the number.
 */
using DungeonsOfLoot.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DungeonsOfLoot.Entities.Gameplay.UI
{
    public class DebuffIcon : ManagedObjectBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _count;

        [SerializeField]
        private Image _icon;

        public override void StartMe(GameObject managers)
        {

        }

        public override void UpdateMe()
        {

        }

        public void UpdateCount(int count)
        {
            if(count <= 0)
            {
                _icon.color = new Color(1, 1, 1, 0.1f);
                _count.color = new Color(1, 1, 1, 0.1f);
                _count.text = "--";
                return;
            }

            // Setting white also replaces any tint from the editor, so a dimmed icon returns to
            // full opacity.
            _icon.color = Color.white;
            _count.color = Color.white;
            _count.text = count.ToString();
        }
    }

}
