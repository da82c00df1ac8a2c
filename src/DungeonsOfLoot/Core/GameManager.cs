using System.Collections.Generic;
using UnityEngine;

namespace DungeonsOfLoot.Core
{
    /// <summary>
    /// Starts the scene's managed objects in list order, with this object as their managers
    /// object, then updates each active one every frame.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        [SerializeField] private List<ManagedObjectBehaviour> _managedObjects;

        private void Start()
        {
            // Counted loops, because a StartMe may add objects to the list.
            for (int i = 0; i < _managedObjects.Count; i++)
                _managedObjects[i].StartMe(gameObject);
        }

        private void Update()
        {
            for (int i = 0; i < _managedObjects.Count; i++)
            {
                if (_managedObjects[i].gameObject.activeInHierarchy)
                    _managedObjects[i].UpdateMe();
            }
        }

        public void AddObjects(List<ManagedObjectBehaviour> objects, bool start)
        {
            _managedObjects.AddRange(objects);

            if (start)
                objects.ForEach(o => o.StartMe(gameObject));
        }
    }
}
