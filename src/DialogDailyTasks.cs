/*
 * Keeps four daily tasks chosen from a fixed pool of seven, saves their progress through Defaults,
 * and keeps the dialog's task rows in step with them. Init builds the pool, then either restores
 * the four saved tasks or, on a new day, picks four new distinct ones and saves them. Gameplay
 * code calls Trigger to advance progress, and CheckForRewards evaluates tasks of one check type.
 * Claim buttons call ClaimReward, which pays diamonds, marks the task claimed, redraws its row and
 * saves. Row slots share indices with m_CurrentTasks; when a callerParent is passed, one task
 * index is drawn instead into a single row held elsewhere.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TabTale;

public class DialogDailyTasks : DialogSideTransitionComponentBase
{
    /// <summary>
    /// The four active tasks, indexed 0..3 in the same order as the UI rows and the saved slots.
    /// </summary>
    private List<DailyTaskBase >    m_CurrentTasks              = new List<DailyTaskBase>();
    /// <summary>
    /// Pool of every possible task; new-day picks index into it, so its order matters.
    /// </summary>
    private List<DailyTaskBase >    m_AllTasks                  = new List<DailyTaskBase>();
    /// <summary>
    /// One UI row per active task; slot i shows m_CurrentTasks[i].
    /// </summary>
    private TaskObject[]            m_TaskButtons               = new TaskObject[4];
    /// <summary>
    /// A single extra row that lives under another dialog's transform; it is rebuilt on each
    /// FindUIButtons call that passes a callerParent.
    /// </summary>
    private TaskObject              m_SuggesterTask;

    public override void Init()
    {
        // FindDialog must run before FindUIButtons, which looks up rows under m_Dialog; InitTasks
        // must run before RefreshNewTasks, whose new-day path indexes m_AllTasks.
        FindNavigation      ( "DailyTasks", "HUD/Navigation/" );
        FindDialog          ( "DailyTasks", "DIALOGS/" );
        FindScrollObject    ( "ScrollRect" );
        FindUIButtons       ();
        InitTasks           ();
        RefreshNewTasks     ();
        CheckForRewards     ( TaskCheckType.FinishCheck );

        base.Init();    
    }

    public override void Reset()
    {
        base.Reset(); 
        // Finish-type tasks are evaluated before saving, so progress reached by the end of a run
        // is stored.
        CheckForRewards     ( TaskCheckType.FinishCheck );
        SaveDailyTasks      ();
    }

    public override void ShowDialog ( bool value )
    {
        // if already opened return
        if (value && IsOpened() ) 
            return;

        // The slide transition is only used when none of the three other dialogs is open;
        // otherwise the dialog is shown or hidden directly, with its anchor tween disabled so it
        // doesn't animate.
        if (value && !Get<DialogCharacterSelection>().IsOpened() && !Get<DialogCollections>().IsOpened() && !Get <DialogPowerUp>().IsOpened())
            TransitionWindow(true, true, true);       
        else if (!value && IsOpened() && GetDialogObject().activeInHierarchy )
            TransitionWindow(false, true, true);
        else
        {
            m_Dialog.GetComponent<TweenAnchorPosition>().enabled = false;
            base.ShowDialog(value);
        }

        if(value)
        {
            Get<Notifications>().HideSign((int)NavigationButton.Type.DAILY_TASK);
            m_CloseButton.SetActive(true);
        }
        else
        {
            // On close the close button stays visible for half a second before it is deactivated.
            StartCoroutine(Get<Prefabs>().DeactivateAfterTime(m_CloseButton, 0.5f));
        }

        // With default arguments this redraws all four rows.
        RefreshUIValues();
        ScrollToNotableContent();
    }

    public void Trigger( TaskAction action, int count = 1)
    {
        // Each task whose action matches advances by count. Instant-check tasks are evaluated on
        // every call, even when the action did not match.
        for (int i = 0; i < m_CurrentTasks.Count; i++)
        {
            if(action == m_CurrentTasks[i].m_ActionTrigger)
                m_CurrentTasks[i].Trigger(count);

            if (m_CurrentTasks[i].m_CheckType == TaskCheckType.InstantCheck)
            {
                m_CurrentTasks[i].CheckForReward();
            }
        }
       
    }

    /// <summary>
    /// Checks only the tasks whose check type matches checkType, so instant and finish tasks are
    /// evaluated at different moments.
    /// </summary>
    public void CheckForRewards(TaskCheckType checkType)
    {
        for (int i = 0; i < m_CurrentTasks.Count; i++)
        {
            if(checkType == m_CurrentTasks[i].m_CheckType)
            {
                m_CurrentTasks[i].CheckForReward();
            }
        }
    }

    public bool CanRecieveReward()
    {
        // Returns at the first claimable task and, as a side effect, turns on the notification for
        // that task's index.
        for (int i = 0; i < m_CurrentTasks.Count; i++)
        {
            if(m_CurrentTasks[i].m_TaskState == TaskCurrentState.ClaimState)
            {
                SetNotificationEnabled(true, i);
                return true;
            }
        }

        //if we dont have stuff for reward return false
        return false;
    }

    public int FirstRewardId()
    {
        for (int i = 0; i < m_CurrentTasks.Count; i++)
        {
            if (m_CurrentTasks[i].m_TaskState == TaskCurrentState.ClaimState)
            {
                return i;
            }
        }

        // -1 means no task is waiting to be claimed.
        return -1;
    }

    public void FindUIButtons(Transform callerParent = null, int customIndex = -1)
    {
        // Without callerParent, rows Task0..Task3 under ScrollRect/Tasks are bound. With
        // callerParent, only index customIndex is processed: customIndex 2 gives a loop over i = 2
        // only, binding callerParent's child "Task0" to task 2.
        int taskCountToShow = 4;
        int startIndex = 0;

        if(callerParent)    
        {
            startIndex = customIndex;
            taskCountToShow = startIndex + 1;
        }

        Transform parent = callerParent ? callerParent : m_Dialog.transform.Find("ScrollRect/Tasks");
        for (int i = startIndex; i < taskCountToShow; i++)
        {
            // A per-iteration copy, so each click handler captures its own index instead of the
            // shared loop variable.
            int index = i;

            if(callerParent != null) {
                m_SuggesterTask = new TaskObject(parent.Find("Task" + (callerParent != null ? 0 : i).ToString()));
            } else {
                m_TaskButtons[i] = new TaskObject(parent.Find("Task" + (callerParent != null ? 0 : i).ToString()));
            }

            Button claimButton = (callerParent ? m_SuggesterTask : m_TaskButtons[i]).m_ClaimState.GetComponent<Button>();
            // Clearing first stops repeated calls from stacking handlers that would claim more
            // than once per click.
            claimButton.onClick.RemoveAllListeners();
            claimButton.onClick.AddListener(() => { ClaimReward(index, callerParent); });
        }
    }

    private void InitTasks()
    {
        // The two endless-level tasks must stay at indices 0 and 1, because GetRandomNumbers skips
        // those two indices when the rabbit hole is disabled.
        m_AllTasks.Add(new DailyTaskBase(TaskAction.PlayEndlessLevel, TaskCheckType.FinishCheck));
        m_AllTasks.Add(new DailyTaskBase(TaskAction.TravelInEndlessLevel, TaskCheckType.FinishCheck));
        m_AllTasks.Add(new DailyTaskBase(TaskAction.CollectBox, TaskCheckType.FinishCheck));
        m_AllTasks.Add(new DailyTaskBase(TaskAction.Fall, TaskCheckType.FinishCheck));
        m_AllTasks.Add(new DailyTaskBase(TaskAction.CollectCoins, TaskCheckType.FinishCheck));
        m_AllTasks.Add(new DailyTaskBase(TaskAction.JumpOnMonster, TaskCheckType.FinishCheck));
        m_AllTasks.Add(new DailyTaskBase(TaskAction.EarnStar, TaskCheckType.FinishCheck));
    }

    public void RefreshUIValues(int onlyForCustomIndex = -1, Transform callerParent = null)
    {
        // Index selection works as in FindUIButtons: all four rows, or only onlyForCustomIndex
        // drawn into the suggester row.
        int startIndex      = 0;
        int taskCountToShow = 4;

        if(callerParent)    
        {
            startIndex      = onlyForCustomIndex;
            taskCountToShow = startIndex + 1;
        }

        for (int i = startIndex; i < taskCountToShow; i++)
        {
            (callerParent ? m_SuggesterTask : m_TaskButtons[i]).m_TaskName.text    = m_CurrentTasks[i].m_TaskName;
            (callerParent ? m_SuggesterTask : m_TaskButtons[i]).m_TaskReward.text  = "x" + m_CurrentTasks[i].m_TaskReward.ToString();
            (callerParent ? m_SuggesterTask : m_TaskButtons[i]).m_StatusState.text = m_CurrentTasks[i].m_TriggerCount + " / " + m_CurrentTasks[i].m_NeededTriggerCount;
         
            (callerParent ? m_SuggesterTask : m_TaskButtons[i]).m_StatusState.gameObject.SetActive(m_CurrentTasks[i].m_TaskState == TaskCurrentState.ProgressState);
            (callerParent ? m_SuggesterTask : m_TaskButtons[i]).m_ClaimState.gameObject.SetActive(m_CurrentTasks[i].m_TaskState == TaskCurrentState.ClaimState);
            (callerParent ? m_SuggesterTask : m_TaskButtons[i]).m_DoneState.gameObject.SetActive(m_CurrentTasks[i].m_TaskState == TaskCurrentState.RewardedState);

            // Every icon is hidden first, so the switch below leaves exactly one visible for the
            // listed actions.
            Transform iconsGO = (callerParent ? m_SuggesterTask : m_TaskButtons[i]).m_Parent.FindChild("TaskIcons");
            for (int j = 0; j < iconsGO.childCount; j++)
            {
                iconsGO.GetChild(j).gameObject.SetActive(false);
            }
            // set icons
            switch (m_CurrentTasks[i].m_ActionTrigger)
            {
                case TaskAction.CollectBox:                     
                    iconsGO.FindChild("SurprizeBox").gameObject.SetActive(true);                    
                break;
                case TaskAction.CollectCoins:    
                    iconsGO.FindChild("Coins").gameObject.SetActive(true);
                break;
                case TaskAction.EarnStar:    
                    iconsGO.FindChild("Stars").gameObject.SetActive(true);
                break; 
                case TaskAction.Fall:    
                    iconsGO.FindChild("Fall").gameObject.SetActive(true);
                break; 
                case TaskAction.JumpOnMonster:    
                    iconsGO.FindChild("Soldier").gameObject.SetActive(true);
                break; 
                // Both endless-level actions share the RabbitHole icon.
                case TaskAction.PlayEndlessLevel:
                case TaskAction.TravelInEndlessLevel:    
                    iconsGO.FindChild("RabbitHole").gameObject.SetActive(true);
                break;
 
            }
        }
    }

    private void DiamondFlyAnimation(int i, Transform callerParent = null)
    {
        // The row's particle flies from the done marker to the HUD diamond panel, with a -200 z
        // offset.
        var flyTween = (callerParent ? m_SuggesterTask : m_TaskButtons[i]).m_Particle.GetComponent<TweenPosition>();

        flyTween.from               = (callerParent ? m_SuggesterTask : m_TaskButtons[i]).m_DoneState.transform.position;
        flyTween.to                 = Get<HUD>().GetDiamonPanel().transform.position + new Vector3(0, 0, -200);

        flyTween.gameObject.SetActive ( true );
    }
    
    // refresh current tasks and variables
    private void RefreshNewTasks()
    {        
        // On the same day the four saved slots are read back as ints in the order action, trigger
        // count, state, check type, which is the order SaveDailyTasks writes them.
        if (!NewDay.IsNewDay() )
        {
            Debug.Log("DAILY TASKS: !NewDay.IsNewDay()");
            m_CurrentTasks.Clear();

            for (int i = 0; i < 4; i++)
            {
                List<int> values            = Get<Defaults>().GetDailyTasksValues(i);
     
                TaskAction  action          = (TaskAction)values[0];
                int triggerCount            = values[1];
                TaskCurrentState state      = (TaskCurrentState)values[2];
                TaskCheckType checkType     = (TaskCheckType)values[3];

                DailyTaskBase task          = new DailyTaskBase( action, checkType );
                task.m_TaskState            = state;
                task.m_TriggerCount         = triggerCount;
           
                m_CurrentTasks.Add(task);
            }
        }   
        else 
        {
            Debug.Log("DAILY TASKS: NewDay.IsNewDay()");
            // get random numbers
            List<int> taskIds       = GetRandomNumbers();

            // refresh current tasks    
            m_CurrentTasks.Clear    ();
            m_CurrentTasks.Add      ( m_AllTasks[taskIds[0]].Clone() );
            m_CurrentTasks.Add      ( m_AllTasks[taskIds[1]].Clone() );
            m_CurrentTasks.Add      ( m_AllTasks[taskIds[2]].Clone() );
            m_CurrentTasks.Add      ( m_AllTasks[taskIds[3]].Clone() );
          
            // Records when today's tasks were received, then saves them right away so a restart
            // restores the same four.
            Get<Defaults> ().SetRecievedDailyQuestTime();
            SaveDailyTasks();
        }
            
    }

    private void SaveDailyTasks()
    {
        // Writes exactly four slots, so m_CurrentTasks must already hold four tasks.
        for (int i = 0; i < 4; i++)
        {
            List<int> values        = new List<int>();

            values.Add              ( (int)m_CurrentTasks[i].m_ActionTrigger);
            values.Add              ( m_CurrentTasks[i].m_TriggerCount);
            values.Add              ( (int)m_CurrentTasks[i].m_TaskState );
            values.Add              ( (int)m_CurrentTasks[i].m_CheckType );
 
            Get<Defaults>().SaveDailyTasksValues( i, values );
        }
    }

    private List<int> GetRandomNumbers()
    {
        List<int> numbers       = new List<int>(4);
        int minId               = 0;

        // Without the rabbit hole, pool indices 0 and 1 (the endless-level tasks) are never
        // picked.
        if( !Get<Defaults>().IsRabbitHoleEnabled() )  {
            minId               = 2;
        }

        // Integer Random.Range excludes its upper bound: with 7 tasks and min 2 the range is 2..6,
        // five values, so four distinct picks exist and the redraw loop can end.
        numbers.Add             ( Random.Range ( minId, m_AllTasks.Count) );

        for (int i = 1; i < 4; i++)
        {
            int taskId = Random.Range( minId, m_AllTasks.Count );

            // Redraws until the value is not already chosen, giving four distinct ids.
            while (numbers.Contains(taskId))
            {
                taskId = Random.Range( minId, m_AllTasks.Count);
            }

            numbers.Add( taskId );            
        }

        return numbers;       
    }

    private void ClaimReward(int index, Transform callerParent = null)
    {
        Get<Sounds>().PlaySound(SoundClips.DailyRewardClaim);

        // The reward is read before the task's ClaimReward changes its state.
        int reward = m_CurrentTasks[index].m_TaskReward;
        Defaults.ChangeDiamonds(reward);
        m_CurrentTasks[index].ClaimReward();

        // Only the claimed row is redrawn, then the new state is saved before notifications are
        // recounted.
        RefreshUIValues(index, callerParent);
        SaveDailyTasks();

        Get<Notifications>().CheckNotifications();

        DiamondFlyAnimation(index, callerParent);
    
        // disable particles after time
        if(!callerParent)
            StartCoroutine(Get<Prefabs>().DeactivateAfterTime(m_TaskButtons[index].m_Particle, 2f));
        else
        {
            // In the suggester row the claim button is hidden at once, and the suggester dialog
            // closes after 2 s instead of the particle being turned off.
            m_SuggesterTask.m_ClaimState.SetActive(false);
            StartCoroutine(Get<DialogSuggesterToBuy>().HideDialog(2f));
        }
    }

    /// <summary>
    /// Handles to one task row's children, looked up by child name; the particle starts hidden
    /// until a claim plays it.
    /// </summary>
    private struct TaskObject {
        public Transform    m_Parent;
        public Text         m_TaskName;
        public Text         m_TaskReward;
        public Text         m_StatusState;
        public GameObject   m_ClaimState;
        public GameObject   m_DoneState;
        public GameObject   m_Particle;

        public TaskObject(Transform parent) {
            m_Parent        = parent;
            m_TaskName      = m_Parent.transform.Find("TaskName").GetComponent<Text>();
            m_TaskReward    = m_Parent.transform.Find("Reward").GetComponent<Text>();
            m_StatusState   = m_Parent.transform.Find("Status").GetComponent<Text>();
            m_ClaimState    = m_Parent.transform.Find("Claim").gameObject;
            m_DoneState     = m_Parent.transform.Find("Done").gameObject;
            m_Particle      = m_Parent.transform.Find("Particle").gameObject;
            m_Particle.SetActive ( false );
        }
    }
}
