// Stand-in for NGUI (Tasharen's UI toolkit): grid layout and drag scrolling by moving transforms.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;

    void Start()
    {
        Reposition();
    }

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        return list;
    }

    // Cells fill a line (row when Horizontal, column when Vertical) of maxPerLine (0 = endless) from the top left.
    public void Reposition()
    {
        List<Transform> list = GetChildList();
        for (int i = 0; i < list.Count; i++)
        {
            int line = maxPerLine > 0 ? i / maxPerLine : 0;
            int pos = maxPerLine > 0 ? i % maxPerLine : i;
            bool horizontal = arrangement == Arrangement.Horizontal;
            float x = (horizontal ? pos : line) * cellWidth;
            float y = -(horizontal ? line : pos) * cellHeight;
            list[i].localPosition = new Vector3(x, y, list[i].localPosition.z);
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;

    bool mPressed, mDragging, mMoved;
    Vector3 mStart;

    public void Press(bool pressed)
    {
        if (pressed)
        {
            mPressed = true;
            mDragging = false;
            return;
        }
        mPressed = false;
        if (mDragging)
        {
            mDragging = false;
            if (onDragFinished != null) onDragFinished();
        }
    }

    public void Drag(Vector2 delta)
    {
        if (!mPressed) return;
        if (!mMoved)
        {
            mMoved = true;
            mStart = transform.localPosition;
        }
        if (!mDragging)
        {
            mDragging = true;
            if (onDragStarted != null) onDragStarted();
        }
        // Moves by the raw delta on both axes at once, with none of the momentum, axis limits or
        // bounds checks that NGUI's scroll view applies.
        transform.localPosition += new Vector3(delta.x, delta.y, 0f);
    }

    // Back to where the content was before it was first dragged.
    public void ResetPosition()
    {
        // NGUI instead works out the reset position from the content's bounds.
        if (mMoved) transform.localPosition = mStart;
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void OnPress(bool pressed)
    {
        if (scrollView != null) scrollView.Press(pressed);
    }

    void OnDrag(Vector2 delta)
    {
        if (scrollView != null) scrollView.Drag(delta);
    }
}
