// Stand-in for Plugin.Badge, which no registry serves: the app icon's badge count is kept here and
// printed as "[badge] N".
using System;

namespace Plugin.Badge
{
    public static class CrossBadge
    {
        public static Badge Current { get; } = new Badge();
    }

    public class Badge
    {
        public int Count { get; private set; }

        public void SetBadge(int count)
        {
            Count = count;
            Console.WriteLine($"[badge] {count}");
        }

        public void ClearBadge() => SetBadge(0);
    }
}
