/*
 * SceneUI subclass with no members of its own.
 */
using UnityEngine;
using Quarara.UI;
using Quarara.LanlenixDay;
using Quarara.LanlenixDay.UI;

namespace Quarara.JejuSport.UI
{
    public class LoaderUI : SceneUI
    {
    }
}
