/*
 * Scene UI for the character screen that adds no behaviour beyond its base activation.
 */
using Quarara.UI;
using UnityEngine;

namespace Quarara.JejuSport.UI
{
    public class CharacterUI : SceneUI
    {
        protected override void OnActivate()
        {
            base.OnActivate();
        }
    }
}
