/*
 * Holds the navigable items of one screen and picks where a directional move should land. Register
 * adds an item once, points it back at this group, and makes the first registered item the
 * default. Clear detaches only the items that still point at this group. FindBest prefers the
 * item's explicit target for the direction. Otherwise it scores every available item lying roughly
 * that way by distance, favouring items straight ahead.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LUI
{
    public class LUI_NavGroup : MonoBehaviour
    {
        public List<LUI_NavItem> items = new List<LUI_NavItem>();
        public LUI_NavItem defaultItem;

        public void Clear()
        {
            for (int i = 0; i < items.Count; i++)
            {
                // Items already taken over by another group keep their group link.
                if (items[i] != null && items[i].group == this)
                {
                    items[i].group = null;
                }
            }

            items.Clear();
            defaultItem = null;
        }

        public void Register(LUI_NavItem item)
        {
            // Null and duplicate registrations are ignored.
            if (item == null || items.Contains(item))
            {
                return;
            }

            item.group = this;
            items.Add(item);

            if (defaultItem == null)
            {
                defaultItem = item;
            }
        }

        public LUI_NavItem GetDefault()
        {
            // An unavailable default falls back to the first available item in registration order.
            // If none is available, the result is null.
            if (defaultItem != null && defaultItem.IsAvailable())
            {
                return defaultItem;
            }

            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != null && items[i].IsAvailable())
                {
                    return items[i];
                }
            }

            return null;
        }

        public LUI_NavItem FindBest(LUI_NavItem from, Vector2 direction)
        {
            if (from == null)
            {
                // With nothing selected, a move lands on the default.
                return GetDefault();
            }

            LUI_NavItem explicitTarget = from.GetExplicitTarget(direction);
            if (explicitTarget != null && explicitTarget.IsAvailable())
            {
                return explicitTarget;
            }

            Vector2 from_position = from.GetCenter();
            LUI_NavItem best_target = null;
            float best_score = float.MaxValue;

            for (int i = 0; i < items.Count; i++)
            {
                LUI_NavItem candidate = items[i];
                if (candidate == null || candidate == from || !candidate.IsAvailable())
                {
                    continue;
                }

                Vector2 offset = candidate.GetCenter() - from_position;
                float distance = offset.magnitude;
                // Items sharing the same centre have no direction and are skipped.
                if (distance <= 0.01f)
                {
                    continue;
                }

                float directional_dot = Vector2.Dot(offset / distance, direction);
                // Candidates more than about 69.5 degrees off the move direction are ignored.
                if (directional_dot < 0.35f)
                {
                    continue;
                }

                // Being off-axis raises the score by up to 1.65 times. An item straight ahead at
                // 100 scores 100, while one at 80 with a dot of 0.5 scores 120, so the straight
                // one wins.
                float score = distance * (2f - directional_dot);
                if (score < best_score)
                {
                    best_score = score;
                    best_target = candidate;
                }
            }

            // Null when no candidate lies in that direction, and Move then keeps the current
            // selection.
            return best_target;
        }
    }
}
