/*
 * Pages through a list of panels with matching navigation dots and left/right arrows, keeping one
 * index as the current page. Start and both scroll methods go through SetScrollIndex, which
 * updates panel and dot visibility and the arrows, and calls the optional callback. The item
 * methods edit the panel list and hide dots past its length, but they leave the index and panel
 * visibility unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DotsNavigationHandler : MonoBehaviour
{
    public List<GameObject> panels;
    public List<NavigationDot> dots;
    public GameObject leftArrow;
    public GameObject rightArrow;
    public Action<int> onScrollAction;

    /// <summary>
    /// When false, panels keep their own active state and only the dots and arrows follow the
    /// index.
    /// </summary>
    public bool linkScrollIndexToPanelState = true;
    private int _currentIndex = 0;

    void Start()
    {
        for (var i = 0; i < dots.Count; i++)
        {
            dots[i].SetActive(i == 0);
        }

        SetScrollIndex(0);
    }

    public void SetScrollIndex(int index)
    {
        // Dots are indexed with the panels' loop variable, so dots must have at least as many
        // entries as panels. Null panels are skipped. An index outside the range deactivates every
        // panel and dot.
        for (var i = 0; i < panels.Count; i++)
        {
            if (linkScrollIndexToPanelState)
            {
                if (panels[i] != null)
                {
                    panels[i].SetActive(i == index);
                }
            }

            dots[i].SetActive(i == index);
        }

        // For example, with 3 panels and index 2 the left arrow shows and the right one hides;
        // with a single panel both hide.
        leftArrow.SetActive(index > 0);
        rightArrow.SetActive(index < panels.Count - 1);

        if (onScrollAction != null)
        {
            onScrollAction(index);
        }

        _currentIndex = index;
    }

    public int GetScrollIndex()
    {
        return _currentIndex;
    }

    public void ScrollLeft()
    {
        if (_currentIndex > 0)
        {
            _currentIndex--;
            SetScrollIndex(_currentIndex);
        }
    }

    public void ScrollRight()
    {
        if (_currentIndex < panels.Count - 1)
        {
            _currentIndex++;
            SetScrollIndex(_currentIndex);
        }
    }

    private void HideUnusedDots()
    {
        for (var i = 0; i < dots.Count; i++)
        {
            // Only the dot GameObjects are toggled, so after removing items the extra dots
            // disappear.
            dots[i].gameObject.SetActive(i < panels.Count);
        }
    }

    public void InsertItem(GameObject item, int index)
    {
        // An item already in the list is ignored here, while AddItem has no such check.
        if (!panels.Contains(item))
        {
            panels.Insert(index, item);
            HideUnusedDots();
        }
    }

    public void AddItem(GameObject item)
    {
        panels.Add(item);
        HideUnusedDots();
    }

    public void RemoveItem(GameObject item)
    {
        panels.Remove(item);
        HideUnusedDots();
    }

    public void ClearItems()
    {
        panels.Clear();
        HideUnusedDots();
    }

    public int GetItemCount()
    {
        return panels.Count;
    }

    public GameObject GetItem(int index)
    {
        return panels[index];
    }
}
