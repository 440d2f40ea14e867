// Stand-in for the GUI animation asset's element component: its in/out state and the events raised
// when a move has finished.
using System;
using UnityEngine;
using UnityEngine.Events;

public class GAui : MonoBehaviour
{
    public UnityEvent onMoveInFinished = new UnityEvent();
    public UnityEvent onMoveOutFinished = new UnityEvent();
    public bool isIn;

    IDisposable moving;

    // A new move replaces one still running; the event is dropped if the object is gone or hidden by then.
    internal void Move(bool moveIn, float seconds)
    {
        isIn = moveIn;
        if (moving != null) {
            moving.Dispose();
        }
        moving = Engine.Schedule(seconds, () => {
            moving = null;
            if (this != null && gameObject.activeInHierarchy) {
                (moveIn ? onMoveInFinished : onMoveOutFinished).Invoke();
            }
        });
    }
}
