/*
 * Shows one level's briefing. Init looks up the name label, the best-score label, three star
 * markers and a Play button under the dialog object, and wires Play to run a stored callback and
 * then hide the dialog. Callers then use SetPlayDelegate and SetLevelBriefing to fill it before
 * showing it. Init must run first, because FindButtons fills every field those calls read.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogLevelBriefing : DialogComponentBase
    {
        #region Members
        VoidDelegate            m_Action;
        int                     m_Level;
        Text                    m_LevelName;
        Text                    m_HighScore;
        /// <summary>
        /// One slot per star, filled by FindButtons with each star's "Active" child.
        /// </summary>
        GameObject[]            m_Stars = new GameObject[3];
        #endregion


        #region Methods

        public                  DialogLevelBriefing()
        { }

        public override void    Init()
        {
            FindDialog("LevelBriefing", "DIALOGS/");
            // FindButtons searches children of m_Dialog, so it comes after the FindDialog call.
            FindButtons();
            base.Init();
        }


        public override void    Reset()
        {
            ShowDialog(false);
        }

        public override void    ShowDialog(bool value)
        {
            base.ShowDialog(value);
        }

        public void SetLevelBriefing( int level )
        {
            int cups = Get<Levels>().GetStartCount(level);
            int bestScore = Get<Levels>().GetHighScore(level);
            // Stars light up by threshold. With cups = 2, the first two are shown and the third is
            // hidden; zero or less hides all three, and anything above 3 shows all three.
            m_Stars[0].SetActive(cups > 0);
            m_Stars[1].SetActive(cups > 1);
            m_Stars[2].SetActive(cups > 2);

            // The level index is zero-based, so level 0 shows as "Level 1".
            m_LevelName.text = "Level " + (level + 1);
            m_HighScore.text = "Best score\n" + bestScore;
        }

        public void SetPlayDelegate( VoidDelegate del)
        {
            m_Action = del;
        }

        public void SetLevel(int level)
        {
            m_Level = level;
        }

        private void FindButtons()
        {
            
            m_LevelName = m_Dialog.transform.Find("LevelName").GetComponent<Text>();
            m_HighScore = m_Dialog.transform.Find("BestScore").GetComponent<Text>();
            m_Stars[0] = m_Dialog.transform.Find("Star1/Active").gameObject;
            m_Stars[1] = m_Dialog.transform.Find("Star2/Active").gameObject;
            m_Stars[2] = m_Dialog.transform.Find("Star3/Active").gameObject;
          
            Button b = m_Dialog.transform.Find("Play").GetComponent<Button>();
            // Clearing the listeners first means a repeated Init leaves one handler, not two, so a
            // single click cannot run the action twice.
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() => {
                // The callback runs before the dialog hides.
                m_Action();
                ShowDialog(false);
            });


        }
        #endregion
    }
