/*
 * A serializable daily task record. The constructor copies the reward, name and needed count from
 * the config for its action, and Trigger adds to the count. CheckForReward moves a pending task to
 * claimable once the count is reached, and ClaimReward marks it rewarded.
 */
using System;
using UnityEngine;

[Serializable]
public class DailyTaskBase
{
    public TaskCheckType m_CheckType;
    public TaskAction m_ActionTrigger;
    public TaskCurrentState m_TaskState;
    public string m_TaskName;
    public int m_TaskReward;
    public int m_NeededTriggerCount;
    public int m_TriggerCount;

    public DailyTaskBase(TaskAction action, TaskCheckType checkType)
    {
        m_ActionTrigger = action;
        m_CheckType = checkType;
        DailyTaskConfigItem config = Defaults.GetDailyTask(m_ActionTrigger);
        this.m_TaskReward = config.reward.value;
        this.m_TaskName = config.name;
        this.m_NeededTriggerCount = config.triggercount;
    }

    /// <summary>
    /// Leaves every field at its default and reads no config.
    /// </summary>
    public DailyTaskBase() { }

    public virtual void Trigger(int count = 1)
    {
        m_TriggerCount += count;
    }

    public void CheckForReward()
    {
        // Only a Pending task advances: for example, 3 of 3 triggers makes it Claim, while a task
        // already in Claim or Rewarded stays as it is.
        if (m_TriggerCount >= m_NeededTriggerCount)
            if(m_TaskState == TaskCurrentState.PendingState)
        {
            m_TaskState = TaskCurrentState.ClaimState;
        }
    }

    public void ClaimReward()
    {
        m_TaskState = TaskCurrentState.RewardedState;
    }

    public DailyTaskBase Clone()
    {
        // The constructor reloads the config values, then the initializer overwrites them with
        // this instance's values, so the clone matches every field, including trigger count and
        // state.
        return new DailyTaskBase(m_ActionTrigger, m_CheckType)
        {
            m_CheckType = this.m_CheckType, 
            m_ActionTrigger = this.m_ActionTrigger,
            m_TaskState = this.m_TaskState, 
            m_TaskName = this.m_TaskName, 
            m_TaskReward = this.m_TaskReward,
            m_NeededTriggerCount = this.m_NeededTriggerCount,
            m_TriggerCount = this.m_TriggerCount
        };
    }
}
