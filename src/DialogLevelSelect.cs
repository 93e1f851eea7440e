/*
 * Runs a five-second track vote before a multiplayer race. Opening the dialog clears the votes and
 * starts the Play coroutine. Every 0.25 s it updates a countdown label, lets the simulated voters
 * in slots 1–3 cast votes and redraws the counts, while the local player's buttons write slot 0.
 * If the countdown finishes without the dialog closing, a fade to black runs, and its end callback
 * picks the winning track, logs it and loads the matching multiplayer level. Closing sets
 * isCanceled, which stops Play, and either fades back to the menu or restarts the menu music.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TabTale.Plugins.PSDK;

public class DialogLevelSelect : DialogComponentBase
{
    bool isCanceled = false;
    Coroutine m_PlayRoutine = null;

    private Text _status = null;
    /// <summary>
    /// One entry per voter: slot 0 is the local player and slots 1–3 are simulated. -1 means no
    /// vote yet; otherwise the value is a track index from 0 to 2.
    /// </summary>
    private int[] _votes = new int[3 + 1];
    /// <summary>
    /// The track most recently voted for, by anyone. Ties in the count go to this track; -1 means
    /// no vote yet.
    /// </summary>
    private int _lastVote = -1;
    private Text[] _voteWords = new Text[3];
    private Text[] _voteTexts = new Text[3];
    private GameObject[] _marks = new GameObject[3];


    public DialogLevelSelect()
    {
        

    }

    public override void Init()
    {

        FindDialog("LevelSelect", "DIALOGS/");
        FindUI();
        base.Init();
    }

    public override void ShowDialog( bool value )
    {

        base.ShowDialog(value);
        if ( value == true )
        {
            StartCoroutine(Get<HUD>().EnableMultiplayerButtonNotification( false ));
            _lastVote = -1;
            // Every voter, the local player included, starts the round without a vote.
            for (int i = 0; i < _votes.Length; ++i)
                _votes[i] = -1;

            // Redraws the labels so each track shows 0 before any vote comes in.
            UpdateVotes();

            // The flag is reset before Play starts, because Play stops as soon as it sees
            // isCanceled set; a Play still waiting from an earlier opening is stopped, since it
            // would see the flag reset too.
            isCanceled = false;
            if (m_PlayRoutine != null)
                StopCoroutine(m_PlayRoutine);
            m_PlayRoutine = StartCoroutine(Play());
        }
        else
        {
            isCanceled = true;
            PSDKWrapper.Instance.LogNonTimedEvent("MultiPlaySelection", "TrackChosen", "Closed");
            Debug.Log("TrackChosen" + " " + "Closed");
            // If a level is playing, closing fades to black and loads the menu when the fade ends.
            // Otherwise it only restarts the menu music.
            if (Get<Levels>().IsPlaying())
            {
                Get<GUIFader>().SetFadeToBlack();
                Get<GUIFader>().SetFadeEndDelegate(() =>
                {
                    m_App.LoadMenu(Defaults.NavigationOrder.Nothing);
                });
            }
            else
                Get<Sounds>().PlayMusic(MusicClips.MenuMusic);
        }
    }

    void UpdateVotes()
    {
        // Tracks are scanned in order, and a strictly higher count takes the lead. For example,
        // with _votes = {1, 2, -1, -1} and _lastVote = 2, track 1 leads with 1 vote, then track 2
        // ties at 1 and takes the lead because it was voted last, so the mark shows on track 2.
        int max = 0;
        int maxId = 0;
        bool hasLeader = false;
        
        for (int i = 0; i < _voteWords.Length; ++i)
        {
            int count = 0;
            // count {i}
            foreach (var v in _votes)
            {
                if (v == i)
                    count++;
            }

            // Any match here sets hasLeader, so no mark shows until a track has at least one vote, or a
            // zero-vote track equals _lastVote.
            if (count > max || (count == max && _lastVote == i))
            {
                hasLeader = true;
                max = count;
                maxId = i;
            }

            _voteTexts[i].text = count.ToString();
            // Only a count of exactly one uses the singular, so zero reads "Votes".
            if (count == 1)
                _voteWords[i].text = "Vote";
            else
                _voteWords[i].text = "Votes";

        }

        for (int i = 0; i < _marks.Length; ++i)
        {
            // At most one mark is active: the leader's, and none while hasLeader is false.
            _marks[i].SetActive(maxId == i && hasLeader);
        }
    }

    void FindUI()
    {
        // GameObject.Find only returns active objects, so these absolute-path lookups need the
        // LevelSelect hierarchy to be active when Init runs.
        _status = GameObject.Find("GUI/DIALOGS/LevelSelect/Status").GetComponent<Text>();


        _marks[0] = GameObject.Find("GUI/DIALOGS/LevelSelect/Map0/Mark");
        _marks[1] = GameObject.Find("GUI/DIALOGS/LevelSelect/Map1/Mark");
        _marks[2] = GameObject.Find("GUI/DIALOGS/LevelSelect/Map2/Mark");

        _voteTexts[0] = GameObject.Find("GUI/DIALOGS/LevelSelect/Map0/Vote").GetComponent<Text>();
        _voteTexts[1] = GameObject.Find("GUI/DIALOGS/LevelSelect/Map1/Vote").GetComponent<Text>();
        _voteTexts[2] = GameObject.Find("GUI/DIALOGS/LevelSelect/Map2/Vote").GetComponent<Text>();

        _voteWords[0] = GameObject.Find("GUI/DIALOGS/LevelSelect/Map0/VoteWord").GetComponent<Text>();
        _voteWords[1] = GameObject.Find("GUI/DIALOGS/LevelSelect/Map1/VoteWord").GetComponent<Text>();
        _voteWords[2] = GameObject.Find("GUI/DIALOGS/LevelSelect/Map2/VoteWord").GetComponent<Text>();

        for (int i = 0; i < 3; ++i)
        {
            // Each lambda captures its own copy; capturing the loop variable i would give every
            // button the value 3.
            int voteId = i;
            
            Button b = GameObject.Find("GUI/DIALOGS/LevelSelect/Map" + voteId).gameObject.GetComponent<Button>();
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() => {
                
                // vote for {i}
                _votes[0] = voteId;
                // Each click overwrites slot 0, so the player can change their vote during the
                // countdown, and setting _lastVote makes ties go to their latest pick.
                _lastVote = voteId;
                UpdateVotes();

                Get<Sounds>().PlaySound(SoundClips.ButtonClick);
            });
        }

    }

    void SimulateAIVotes( float timeLeft)
    {
        // Starts at 1 so the local player's slot is never simulated. A simulated voter votes once
        // and then keeps that vote.
        for (int i = 1; i < _votes.Length ; ++i)
        {
            if (_votes[i] == -1)
            {
                // Range(0, 10) yields 0–9, so each waiting voter has a 2-in-10 chance per tick.
                // Once fewer than 3 seconds remain, every voter still waiting votes on that tick.
                bool vote = UnityEngine.Random.Range(0, 10) >= 8;
                if (timeLeft < 3.0f)
                    vote = true;

                if (vote == true)
                {                  
                    _votes[i] = UnityEngine.Random.Range(0, 3);
                    _lastVote = _votes[i];
                }
            }
        }
            
        UpdateVotes();
    }

    IEnumerator Play()
    {
        // Twenty ticks of 0.25 s each. The label is chosen from the time before each wait, so at
        // 4.25 it still reads "5 sec".
        float timeLeft = 5.0f;

        float step = 0.25f;
        while (timeLeft > 0)
        {
            if (timeLeft > 4)
                _status.text = "Race starts in 5 sec";
            else if (timeLeft > 3)
                _status.text = "Race starts in 4 sec";
            else if (timeLeft > 2)
                _status.text = "Race starts in 3 sec";
            else if (timeLeft > 1)
                _status.text = "Race starts in 2 sec";
            else if (timeLeft > 0)
                _status.text = "Race starts in 1 sec";

            yield return new WaitForSeconds(step);

            // Cancellation is checked after each wait, so closing stops the loop within one tick.
            // The label still becomes "Ready!", but the fade and load are skipped.
            if (isCanceled)
                break;

            // Called before the decrement, so the first call gets 5.0 and the last gets 0.25.
            // Forced voting begins at the call with 2.75.
            SimulateAIVotes(timeLeft);
            timeLeft -= step;
        }

        _status.text = "Ready!";

        if (!isCanceled)
        {
            Get<Sounds>().PlaySound(SoundClips.ButtonClick);
            GUIFader fader = Get<GUIFader>();
            fader.SetFadeToBlack();
            fader.SetFadeEndDelegate(() =>
            {
                // Same leader rule as UpdateVotes, minus the mark. Ties go to _lastVote, otherwise
                // to the lower track index, so all-zero counts pick track 0 unless _lastVote names
                // another track.
                int max = 0;
                int maxId = 0;
                for (int i = 0; i < 3; ++i)
                {
                    int count = 0;
                    // count {i}
                    foreach (var v in _votes)
                    {
                        if (v == i)
                            count++;
                    }

                    if (count > max || (count == max && _lastVote == i))
                    {
                        max = count;
                        maxId = i;
                    }
                   
                }
                
             
                int level = 0;

                // Maps track index to level number: track 0 to level 0, track 1 to level 1, track
                // 2 to level 4.
                if (maxId == 2)
                    level = 4;
                else if (maxId == 1)
                    level = 1;
                else
                    level = 0;

                string name = String.Empty;
                // The name is only used for the analytics event below. Each level that can come
                // out of the mapping above has a case.
                switch (level)
                {
                    case 0:
                        name = "FlowerKingdom";
                        break;

                    case 1:
                        name = "DarkForest";
                        break;

                    case 4:
                        name = "ChessBoard";
                        break;
                }
                
                PSDKWrapper.Instance.LogNonTimedEvent("MultiPlaySelection", "TrackChosen", name);

                m_App.LoadMultiplayer(level);

            });
        }
    }
}
