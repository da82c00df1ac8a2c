/*
 * Wraps a CanvasGroup so one options page can be shown or hidden through its Show and Hide
 * extension calls; the page does no per-frame work.
 */
using DungeonsOfLoot.Core;
using UnityEngine;

namespace DungeonsOfLoot.UI.Options
{
    /// <summary>
    /// One page of the options screen.
    /// </summary>
    public class View : ManagedObjectBehaviour
    {
        [SerializeField] private CanvasGroup _canvasGroup;

        public override void StartMe(GameObject managers)
        {
        }

        public override void UpdateMe()
        {
        }

        public void Show() => _canvasGroup.Show();

        public void Hide() => _canvasGroup.Hide();
    }
}
