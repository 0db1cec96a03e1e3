/*
 * Keeps one selected TabButton among its children. It always deselects the previous tab before
 * selecting the new one. Tabs can be picked by child index or by reference.
 */
using UnityEngine;

namespace Quarara.JejuSport.UI
{
    public class TabController : MonoBehaviour
    {
        TabButton _selectedTabButton;

        public TabButton SelectTab(int index)
        {
            // Child buttons are collected on every call. An index equal to or above the count
            // selects nothing and returns null, so with 3 tabs, index 3 returns null.
            var tabButtons = GetComponentsInChildren<TabButton>();
            if (tabButtons != null && tabButtons.Length > index)
            {
                SelectTab(tabButtons[index]);
                return _selectedTabButton;
            }

            return null;
        }

        public void SelectTab(TabButton tabButton)
        {
            if (_selectedTabButton != null)
            {
                _selectedTabButton.DeSelect();
            }
            _selectedTabButton = tabButton;
            _selectedTabButton.Select();
        }
    }
}
