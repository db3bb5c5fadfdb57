// Stand-in for the ad network: it shows nothing and prints what it would show.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static void Show(string placementId) => Console.WriteLine("Ad: " + placementId + " shown");

        public static class Banner
        {
            public static void Show(string placementId) => Console.WriteLine("Ad: " + placementId + " shown");
            public static void Hide() => Console.WriteLine("Ad: banner hidden");
        }
    }
}
