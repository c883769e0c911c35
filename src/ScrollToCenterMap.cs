/*
 * Snaps a horizontal ScrollRect's content so that one child sits at the centre. Awake records, for
 * each child, the content x that centres it. A finished drag or a moveTo call steps the current
 * child index by one, clamps it to the ends and sets the move flag. Update then eases the
 * content's local x toward the stored position for that index until it is within 0.05. OnBeginDrag
 * clears the flag so that a running ease does not fight the user's drag.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

public class ScrollToCenterMap : MonoBehaviour, IEndDragHandler, IDragHandler, IBeginDragHandler {

    public ScrollDir Dir;
    private int center;
    /// <summary>
    /// 移很到中心点的速度
    /// </summary>
    public float MoveToCenterSpeed = 10;

    /// <summary>
    /// Content x positions, one per child present at Awake and indexed like the children; the list
    /// is not rebuilt when children change.
    /// </summary>
    private List<float> _childrenPos = new List<float>();

    private ScrollRect _scrollView;
    private Transform _content;
    private bool _isCentering = false;

    private float _targetPos = 0;

    /// <summary>
    /// Index into both the content's children and _childrenPos; every path that changes it clamps
    /// it to 0..childCount-1.
    /// </summary>
    private int _curCenterChildIndex = 0;
    /// <summary>
    /// Null when the content is missing or the index is outside the children, otherwise the child
    /// at the current index.
    /// </summary>
    public GameObject CurCenterChildItem
    {
        get
        {
            GameObject item = null;
            if (_content != null && _curCenterChildIndex >= 0 && _curCenterChildIndex < _content.childCount)
            {
                item = _content.GetChild(_curCenterChildIndex).gameObject;
            }
            return item;
        }
    }
    /// <summary>
    /// Takes the ScrollRect's content and, per child, the content position that centres it: the
    /// first child at 0, each next one its and the previous child's half widths further left.
    /// </summary>
    void Awake()
    {
        _scrollView = GetComponent<ScrollRect>();
        _content = _scrollView.content;
        float pos = 0;
        for (int i = 0; i < _content.childCount; i++)
        {
            if (i > 0)
            {
                // Moves by the centre-to-centre distance of the two neighbours: with widths 200
                // and 300, the second child's position is 0 - (200+300)/2 = -250.
                pos -= (GetChildItemWidth(i - 1) + GetChildItemWidth(i)) / 2;
            }
            _childrenPos.Add(pos);
        }
    }

    private float GetChildItemWidth(int index)
    {
        // Uses sizeDelta.x, which equals the width only when the child's anchors do not stretch
        // horizontally.
        return (_content.GetChild(index) as RectTransform).sizeDelta.x;
    }
    private float GetChildItemHeight(int index)
    {
        return (_content.GetChild(index) as RectTransform).sizeDelta.y;
    }

    bool move;
    private void Update()
    {
        if(move)
        {
            var p = _content.localPosition;
            // Lerps by a fraction of the remaining gap each frame: at speed 10 and 60 fps that is
            // about 0.17 of the gap, so the motion slows as it nears the target.
            p.x = Mathf.Lerp(_content.localPosition.x, _childrenPos[_curCenterChildIndex], MoveToCenterSpeed * Time.deltaTime);

            _content.localPosition = p;
            // The lerp only approaches the target, so this 0.05 threshold is what ends the ease
            // and clears move.
            if(Math.Abs(_content.localPosition.x - _childrenPos[_curCenterChildIndex]) < 0.05f)
            {
                move = false;
                UnityEngine.Debug.Log("移动结束");
            }
        }
    }

    float lastPos;
    float nowPos;
    bool onDragging = true;
    float BeginDragPos;
    float EndDragPos;
    #region interface Impliment
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Clearing move here stops Update from pulling the content while the user drags it.
        move = false;
        _isCentering = false;
        // Start x of the content, compared with its end x in OnEndDrag to tell the drag direction.
        BeginDragPos=_content.transform.localPosition.x;
    }

    public void OnDrag(PointerEventData eventData)
    {
        onDragging = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        onDragging = false;
        EndDragPos = _content.transform.localPosition.x;

        // The content moved right (x grew), so step to the previous child; a drag of any length
        // counts, and an unchanged x leaves both index and move untouched.
        if (BeginDragPos < EndDragPos)
        {
            UnityEngine.Debug.Log("往左边拉");
            _curCenterChildIndex--;

            move = true;
            if (_curCenterChildIndex < 0)
            {
                _curCenterChildIndex = 0;
            }
        }
        else if (BeginDragPos > EndDragPos)
        {
            UnityEngine.Debug.Log("往右边拉");
            // The content moved left, so step to the next child, clamped to the last one.
            move = true;
            _curCenterChildIndex++;
            if (_curCenterChildIndex > _content.childCount-1)
            {
                _curCenterChildIndex = _content.childCount-1;
            }
        }

    }

    /// <summary>
    /// Returns the stored position nearest currentPos and its index; ties keep the earlier child,
    /// and with no stored positions it returns 0 with index -1.
    /// </summary>
    private float FindClosestChildPos(float currentPos, out int curCenterChildIndex)
    {
        float closest = 0;
        float distance = Mathf.Infinity;
        curCenterChildIndex = -1;
        for (int i = 0; i < _childrenPos.Count; i++)
        {
            float childPos = _childrenPos[i];

            float childDistance = Mathf.Abs(childPos - currentPos);
            if (childDistance < distance)
            {
                distance = childDistance;
                closest = childPos;
                curCenterChildIndex = i;
            }
        }
        return closest;
    }
    #endregion

    /// <summary>
    /// Steps one child right for "Rbtn" or left for "Lbtn", clamped at the ends; any other string
    /// still sets move, which re-eases to the current child.
    /// </summary>
    public void moveTo(string btn)
    {
        move = true;
        if(btn== "Rbtn")
        {
            _curCenterChildIndex++;
            if (_curCenterChildIndex > _content.childCount - 1)
            {
                _curCenterChildIndex = _content.childCount - 1;
            }
        }
        else if (btn == "Lbtn")
        {
            _curCenterChildIndex--;
            if (_curCenterChildIndex < 0)
            {
                _curCenterChildIndex = 0;
            }
        }
    }
}
