/*
 * Base for splash animations: StartUpdate binds a target, and RunUpdate advances it on each call
 * until IsFinished is set.
 */
using UnityEngine;
public abstract class SplashProcessor : ScriptableObject
{
    public bool IsFinished { get; set; }

    public abstract void StartUpdate<T>(T type);
    public abstract void RunUpdate();
}
