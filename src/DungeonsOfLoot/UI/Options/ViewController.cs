/*
 * Holds the options pages so that at most one is visible. Initialize hides every page. Show
 * reveals the page that matches its argument and hides the rest. A page that is not in _views
 * leaves all of them hidden.
 */
using DungeonsOfLoot.Core;
using UnityEngine;

namespace DungeonsOfLoot.UI.Options
{
    /// <summary>
    /// Shows one options page at a time.
    /// </summary>
    public class ViewController : ManagedObjectBehaviour
    {
        [SerializeField] private View[] _views;

        public override void StartMe(GameObject managers)
        {
        }

        public override void UpdateMe()
        {
        }

        public void Initialize()
        {
            foreach (var view in _views)
                view.Hide();
        }

        public void Show(View viewToShow)
        {
            foreach (var view in _views)
            {
                if (view == viewToShow)
                    view.Show();
                else
                    view.Hide();
            }
        }
    }
}
