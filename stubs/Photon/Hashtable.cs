// Stand-in for Photon's ExitGames.Client.Photon: the Hashtable used for custom properties.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        // Like Photon's table, reading a missing key gives null instead of throwing.
        public new object this[object key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }
}
