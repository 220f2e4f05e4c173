/*
 * Manages a vertical UI list of venue entries that the player can reorder by dragging. It
 * instantiates one element per venue and keeps them in a list whose order is the display order.
 * Each element gets a target slot height, and the element animates itself to that slot. A dragged
 * element calls SortList on every drag event, and onChange fires when the order or contents
 * change. ToList reads the venues back out in the current order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class ReorderableList : MonoBehaviour
{
    private List<ReorderableListElement> elements = new List<ReorderableListElement>();
    public int Count { get { return elements.Count; } }
    public float ItemHeight;
    public GameObject ElementPrefab;
    public Action onChange;

    /// <summary>
    /// Slots run downward from the top, and the value is the slot's centre; with an ItemHeight of
    /// 40, index 2 gives -(80 + 20) = -100.
    /// </summary>
    public float TargetHeightAtIndex(int i)
    {
        return -((i * ItemHeight) + (ItemHeight / 2f));
    }
    private void ListChanged()
    {
        if (onChange != null)
        {
            onChange();
        }
    }

    /// <summary>
    /// A dragged element is compared at its live position, nudged 0.49 of a slot toward the element
    /// it is compared with, so it trades places only after moving just over half a slot (about 20.4
    /// units when ItemHeight is 40). The sort orders by descending y, so the top element comes
    /// first.
    /// </summary>
    public void SortList()
    {
        float draggedItemSortOffset = ItemHeight * 0.49f;
        elements.Sort((ReorderableListElement a, ReorderableListElement b) =>
        {
            if (a == b) return 0;

            float aY = a.BeingDragged ? a.ElementPanel.anchoredPosition.y : a.TargetOffset;
            float bY = b.BeingDragged ? b.ElementPanel.anchoredPosition.y : b.TargetOffset;
            float yOffset = bY - aY;

            if (a.BeingDragged && !b.BeingDragged)
            {
                aY += draggedItemSortOffset * Mathf.Sign(yOffset);
            }
            if (b.BeingDragged && !a.BeingDragged)
            {
                bY -= draggedItemSortOffset * Mathf.Sign(yOffset);
            }

            return -aY.CompareTo(bY);
        });
        // After sorting, each element's target becomes the slot of its new index, and the elements
        // that are not being dragged then animate toward it.
        for (int i = 0; i < elements.Count; i++)
        {
            elements[i].TargetOffset = TargetHeightAtIndex(i);
        }
        ListChanged();
    }

    public void Add(Venue venueData)
    {
        GameObject elementObject = Instantiate(ElementPrefab);
        elementObject.GetComponent<RectTransform>().SetParent(transform, true);

        elementObject.name = ElementPrefab.name + " " + venueData.town.Name + " " + venueData.Name;
        ReorderableListElement newElement = elementObject.GetComponent<ReorderableListElement>();
        if (newElement)
        {
            newElement.Container = this;
            // The new element takes the slot after the current last one and jumps there at once
            // instead of sliding in.
            newElement.TargetOffset = TargetHeightAtIndex(elements.Count);
            newElement.JumpToTargetAnchor();
            newElement.Init(venueData);
            elements.Add(newElement);
            SortList();
            ListChanged();
        }
        else
        {
            // Without the component, the instance is logged and destroyed, and the list stays
            // unchanged.
            Debug.LogError("Missing ReorderableListElement component on prefab", this);
            Destroy(elementObject);
        }
    }
    public void Remove(ReorderableListElement e)
    {
        elements.Remove(e);
        Destroy(e.gameObject);
        // Resorting moves the later elements up to close the gap left by the removed one.
        SortList();
        ListChanged();
    }

    public void Clear()
    {
        foreach (ReorderableListElement e in elements)
        {
            Destroy(e.gameObject);
        }
        elements.Clear();
        ListChanged();
    }

    public List<Venue> ToList()
    {
        return elements.ConvertAll<Venue>((ReorderableListElement x) => { return x.VenueData; });
    }
}
