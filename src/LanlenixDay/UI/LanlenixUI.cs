/*
 * SceneUI for LanlenixDay. Its activation only runs the base SceneUI activation.
 */
using Quarara.UI;
using UnityEngine;

namespace Quarara.LanlenixDay.UI
{
    public class LanlenixUI : SceneUI
    {
        protected override void OnActivate()
        {
            base.OnActivate();

        }
    }
}
