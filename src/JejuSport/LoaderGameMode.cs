/*
 * An empty GameModeBase subclass for the loader scene that relies only on base behavior.
 */
using UnityEngine;

namespace Quarara.JejuSport
{
    public class LoaderGameMode : GameModeBase
    {
    }
}
