/*
 * Extension methods that switch a CanvasGroup between fully visible and clickable, and fully
 * transparent with input passing through to whatever is behind it.
 */
using UnityEngine;

public static class CanvasGroupExtentions
{
    public static void Show(this CanvasGroup c)
    {
        c.interactable = true;
        c.alpha = 1;
        c.blocksRaycasts = true;
    }

    public static void Hide(this CanvasGroup c)
    {
        c.alpha = 0;
        c.blocksRaycasts = false;
        c.interactable = false;
    }
}
