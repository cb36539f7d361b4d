// Replacement of the LemonUI menu library: the pool that processes every visible menu.
using System.Collections.Generic;
using System.Linq;

namespace LemonUI
{
    /// <summary>
    /// Holds menus (and other processables) and processes the visible ones once per frame.
    /// </summary>
    public class ObjectPool
    {
        private readonly List<IProcessable> items = new List<IProcessable>();

        /// <summary>
        /// True while at least one item of the pool is visible.
        /// </summary>
        public bool AreAnyVisible => items.Any(i => i.Visible);

        public void Add(IProcessable item)
        {
            if (item != null && !items.Contains(item))
            {
                items.Add(item);
            }
        }

        /// <summary>
        /// Processes every visible item (controls, then drawing).
        /// </summary>
        public void Process()
        {
            foreach (IProcessable item in items.ToList())
            {
                if (item.Visible)
                {
                    item.Process();
                }
            }
        }
    }
}
