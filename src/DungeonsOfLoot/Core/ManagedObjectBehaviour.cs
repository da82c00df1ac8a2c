using UnityEngine;

namespace DungeonsOfLoot.Core
{
    /// <summary>
    /// A script that the scene's GameManager starts and updates, instead of Unity's Start and
    /// Update. managers is the object that carries the scene's managers.
    /// </summary>
    public abstract class ManagedObjectBehaviour : MonoBehaviour
    {
        public abstract void StartMe(GameObject managers);
        public abstract void UpdateMe();
    }
}
