/*
 * Ties the panels in otherPanels to this component: enabling it activates every one of them, and
 * disabling it, including when its object is deactivated, hides them all.
 */
using UnityEngine;

namespace BrataVex.CasualGame
{
    public class PanelCasualGame : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] otherPanels;

        public void OnEnable()
        {
            for (int i = 0; i < otherPanels.Length; i++)
                otherPanels[i].SetActive(true);
        }

        public void OnDisable()
        {
            for (int i = 0; i < otherPanels.Length; i++)
                otherPanels[i].SetActive(false);
        }
    }
}
