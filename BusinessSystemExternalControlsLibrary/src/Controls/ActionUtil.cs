/*
 * Extension helpers for lists of business API actions: one checks whether a list holds an action
 * by ID, the other removes duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

using Privevex.Noah.BusinessAPI;
using BusinessSystemExternalControlsLibrary.Implementation;

using WPFLocalizeExtension.Engine;

using System.Windows.Threading;
using System.Windows.Media.Effects;

using Action = Privevex.Noah.BusinessAPI.Action;

namespace BusinessSystemExternalControlsLibrary.Controls
{
    public static class ActionUtil
    {
        /// <summary>
        /// Matches on ID only, so a different Action instance with the same ID counts as present;
        /// an empty list returns false.
        /// </summary>
        internal static bool ContainsSameAction(this List<Action> actions, Action action)
        {
            foreach (Action a in actions)
            {
                if (a.ID == action.ID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Distinct uses the default equality comparer of T and keeps the first occurrence of each
        /// item in order, returning a new list and leaving the input as it was.
        /// </summary>
        public static List<T> Deduplicate<T>(this List<T> listToDeduplicate)
        {
            return listToDeduplicate.Distinct().ToList();
        }
    }
}
