/*
 * Recycles this generated object during Init unless the current difficulty fits its threshold. The
 * difficulty comes from endless generation or level generation, depending on which mode Levels
 * reports.
 */
using UnityEngine;

public class ActivateByDifficulty : GenerationObject {
    public int m_Level = -1;
    public ActivationState m_ActiveState;

    private bool m_IsActive;

    public override void Init() {
        base.Init();

        m_IsActive = IsActive();

        if (!m_IsActive)
            transform.Recycle();
    }

    /// <summary>
    /// An m_Level of -1 skips the check. Showing keeps the object only when difficulty &gt;=
    /// m_Level, and any other state keeps it only below m_Level. For example, with m_Level 3 and
    /// difficulty 5, Showing keeps the object and the other state recycles it.
    /// </summary>
    public bool IsActive() {
        if (m_Level == -1)
            return true;

        if (m_ActiveState == ActivationState.Showing) {
            if (App.m_Instance.Get<Levels>().IsPlayingEndless()) {
                if (App.m_Instance.Get<EndlessGeneration>().GetDifficulty() < m_Level)
                    return false;
            } else {
                if (App.m_Instance.Get<LevelGeneration>().GetDifficulty() < m_Level)
                    return false;
            }
        } else {    // RECYCLE
            if (App.m_Instance.Get<Levels>().IsPlayingEndless()) {
                if (App.m_Instance.Get<EndlessGeneration>().GetDifficulty() >= m_Level)
                    return false;
            } else {
                if (App.m_Instance.Get<LevelGeneration>().GetDifficulty() >= m_Level)
                    return false;
            }
        }

        return true;
    }
}
