// Stand-in for the app store's billing: there is no store here. Every purchase answers unpaid;
// only a test's own call may set pays.
using System;

namespace UnityEngine.Purchasing
{
    public static class Store
    {
        public static bool pays;

        public static void Buy(string productId, Action<bool> done) => done(pays);
    }
}
