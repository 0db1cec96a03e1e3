/*
 * Makes one tab button of a TabController. Selecting it shows its tab view and disables the
 * button, so the active tab cannot be clicked again. Deselecting reverses both. On initialization
 * it finds the controller above it, routes clicks to it, and starts deselected.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quarara.JejuSport.UI
{
    [RequireComponent(typeof(Button))]
    public class TabButton : Quarara.UI.UIWidget
    {
        [SerializeField] GameObject _tabView;
        public GameObject TabView => _tabView;

        TabController _tabController;
        Button _button;

        public void Select()
        {
            _tabView?.SetActive(true);
            _button.interactable = false;
        }

        public void DeSelect()
        {
            _tabView?.SetActive(false);
            _button.interactable = true;
        }

        protected override void OnInitialize()
        {
            _tabController = GetComponentInParent<TabController>();
            _button = GetComponent<Button>();

            _button.onClick.AddListener(() => {
                _tabController.SelectTab(this);
            });
            DeSelect();
        }
    }
}
