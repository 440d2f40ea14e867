// Stand-in for the GUI animation asset's system object: starts the move-in/move-out of GAui elements.
using UnityEngine;

public class GUIAnimSystem
{
    public static readonly GUIAnimSystem Instance = new GUIAnimSystem();

    // Animation speed: a move takes 1/m_GUISpeed seconds.
    public float m_GUISpeed = 1f;

    public void MoveIn(Transform t, bool recursive)
    {
        Move(t, recursive, true);
    }

    public void MoveOut(Transform t, bool recursive)
    {
        Move(t, recursive, false);
    }

    void Move(Transform t, bool recursive, bool moveIn)
    {
        if (!t.gameObject.activeInHierarchy) {
            return;
        }
        GAui[] elements = recursive ? t.GetComponentsInChildren<GAui>() : t.GetComponents<GAui>();
        foreach (GAui element in elements) {
            if (element.enabled) {
                element.Move(moveIn, 1f / m_GUISpeed);
            }
        }
    }
}
