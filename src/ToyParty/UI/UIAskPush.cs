/*
 * Drives a prompt panel that has three content groups and three buttons, all assigned in the
 * Inspector. Each SetActive method shows or hides one group without touching the others, so
 * showing one variant and hiding the rest is left to the caller. The buttons are exposed through
 * read-only properties, and this class registers no click handlers of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ToyParty.UI
{
    public class UIAskPush : MonoBehaviour
    {
        // ------------------------------------------------------------------
        #region Field
        // ------------------------------------------------------------------
        [SerializeField] private GameObject goLevelClear;
        /// <summary>
        /// The three groups do not exclude each other: calling SetActiveLevelClear(true) after
        /// SetActiveNoMoreLife(true) leaves both visible.
        /// </summary>
        [SerializeField] private GameObject goLastLevelClear;
        [SerializeField] private GameObject goNoMoreLife;

        [SerializeField] private Button btnYes;
        [SerializeField] private Button btnLater;
        [SerializeField] private Button btnClose;
        #endregion

        // ------------------------------------------------------------------
        #region Function
        // ------------------------------------------------------------------
        public void SetActiveLevelClear(bool bActive)
        {
            goLevelClear.SetActive(bActive);
        }

        public void SetActiveLastLevelClear(bool bActive)
        {
            goLastLevelClear.SetActive(bActive);    
        }

        public void SetActiveNoMoreLife(bool bActive)
        {
            goNoMoreLife.SetActive(bActive);
        }
        #endregion
        
        // ------------------------------------------------------------------
        #region Property
        // ------------------------------------------------------------------
        public Button YesButton
        {
            get
            {
                return btnYes;
            }
        }
        
        public Button LaterButton
        {
            get
            {
                return btnLater;
            }
        }

        public Button CloseButton
        {
            get
            {
                return btnClose;
            }
        }
        #endregion
    }
}
