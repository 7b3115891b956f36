/*
 * Holds one unlockable item: its asset, thumbnail and an optional achievement that gates it. With
 * no achievement the item is the default and always available; otherwise availability follows the
 * achievement's unlock flag, and it counts as new only while available and not yet used.
 */
using System;
using UnityEngine;

namespace HyperCasual.User
{
    [Serializable]
    public class Skin
    {
        public string FullName { get; private set; }
        public string Name { get; private set; }
        public string Part { get; private set; }

        public bool IsSelected { get; set; }
        public bool IsUsed { get; set; }

        public AchievementBase Achievement;
        public UnityEngine.Object Obj;
        public Sprite Thumbnail;

        /// <summary>
        /// Must run before Name, Part or FullName are read; until then they stay null.
        /// </summary>
        public void SetFullName(string part)
        {
            Part = part;
            // Unity treats an unset or destroyed Obj as false, giving "NULL"; part "Hat" with Obj
            // "Cap" gives "Hat/Cap".
            Name = (!Obj) ? "NULL" : Obj.name;
            FullName = string.Format("{0}/{1}", Part, Name);
        }

        public static string GetPart(string name)
        {
            // Returns text before the first slash, so "Hat/Cap" gives "Hat"; a name without a
            // slash comes back whole.
            string[] split = name.Split('/');
            return split[0];
        }

        public string GetAchievementText()
        {
            if (Achievement == null)
            {
                return string.Empty;
            }

            return string.Format("{0}", Achievement.GetDescription());
        }

        public bool IsDefault()
        {
            return (Achievement == null);
        }

        public bool IsAvailable()
        {
            if (IsDefault())
            {
                return true;
            }

            return Achievement.IsUnlocked;
        }

        public bool IsNew()
        {
            if (IsAvailable() == false)
            {
                return false;
            }

            return !IsUsed;
        }
    }
}
