/*
 * Scene-level gameplay UI whose activation hook adds nothing and only forwards to SceneUI.
 */
using TMPro;
using Photon.Realtime;
using Photon.Chat;
using Photon.Pun;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Quarara.UI;
using AdvancedPeopleSystem;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Core;
using DG.Tweening;

namespace Quarara.JejuSport.UI
{
    public class GameplayUI : SceneUI
    {
        protected override void OnActivate()
        {
            base.OnActivate();
        }
    }
}
