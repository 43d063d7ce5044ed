/*
 * Holds the player's running numbers (score, best score, currency, ball counts, games, tutorial
 * steps), loads them from PlayerPrefs in Reset and writes them back in Save. Game events call the
 * On* methods, which change values and push the numbers to the bound Text entities through
 * UpdateData. Reset must run before Save does anything, because the loaded flag it sets gates
 * every write. Save also writes or clears the controller's save depending on controller.state, and
 * posts the best score to a leaderboard once a new best was reached.
 */
using UnityEngine;
using DG.Tweening;
using Telretor.Application.Entities;
using Telretor.Entities;
using System.Linq;
using Telretor.Application.UI.Store;
using Telretor.Platform.Firebase;

namespace Telretor.Application
{
    public class Counter : global::Telretor.Application.Entities.Entity
    {
        /// <summary>
        /// Save stores games, actions, currency, initBalls, score.best and tutorial; balls, free,
        /// best and score.current live only in memory.
        /// </summary>
        public struct Values
        {
            public int games;
            public int actions;
            
            public int currency;
            public int initBalls;
            public int balls;
            /// <summary>
            /// Incremented by Ball for balls lost without hitting a shape, coin or ball; Reset does
            /// not clear it.
            /// </summary>
            public int free;

            /// <summary>
            /// Set on the first count in a session that reaches the stored best; only Reset clears
            /// it, and Save posts to the leaderboard while it is true.
            /// </summary>
            public bool best;

            public Score score;
            
            public int tutorial;
        }

        public struct Score
        {
            public int current;
            public int best;
        }
        
        [System.Serializable]
        public struct Texts
        {
            public global::Telretor.Entities.Text currency;
            public global::Telretor.Entities.Text score;
            public global::Telretor.Entities.Text best;
            public global::Telretor.Entities.Text balls;
        }

        public Values values;
        public Texts texts;

        /// <summary>
        /// Set by Reset after the stored values and the controller save are read, and never cleared
        /// here, so Save cannot write before the first read.
        /// </summary>
        private bool loaded;
        
        protected override void OnStart()
        {
            Reset();
        }

        public virtual void OnMenu()
        {
            // Returning to the menu drops the current score and reloads every stored value, so
            // in-memory changes not yet passed to Save are overwritten.
            Reset();
        }
        
        public virtual void OnGame()
        {
            values.games++;
            Telretor.Platform.Firebase.Parameters.Update();
        }

        public virtual void OnFinish()
        {
            Save();
        }
        
        public virtual void OnCount(int count = 1)
        {
            // Best is checked after adding, so a tie counts: with best 12 and current 11,
            // OnCount(1) gives current 12, sets the best flag, and best stays 12.
            values.score.current += count;
            
            UpdateBest();
            UpdateData();
        }

        public virtual void OnCoin(int count = 1)
        {
            values.currency += count;
            
            UpdateData();
        }
        
        public virtual void OnInitBall(int count = 1)
        {
            values.initBalls += count;

            // Capped at 5 with no lower bound; the new value becomes the starting ball count at
            // the next Reset.
            if (values.initBalls > 5) values.initBalls = 5;
        }

        public virtual void OnStore()
        {
        }

        public virtual void OnPinball()
        {
        }

        public virtual void OnPromotion()
        {
        }
        
        public virtual void OnAction()
        {
        }

        public virtual void OnBall(int count = 1)
        {
            values.balls += count;
            
            // The one-argument overload updates only the balls text.
            UpdateData(values.balls);
        }

        public virtual void OnTutorial()
        {
            values.tutorial++;
        }

        public virtual void OnBest()
        {
            values.best = true;
        }

        public virtual void Reset()
        {
            values.score.current = 0;
            
            // Missing keys read as 0, except currency, which defaults to 150, and initBalls, which
            // defaults to 1.
            values.score.best = PlayerPrefs.GetInt("counter.values.score.best");
            
            values.currency = PlayerPrefs.GetInt("counter.values.currency", 150);
            
            values.actions = PlayerPrefs.GetInt("counter.values.actions");
            
            values.games = PlayerPrefs.GetInt("counter.values.games");
            
            values.initBalls = PlayerPrefs.GetInt("counter.values.initBalls", 1);
            
            // The balls text is not refreshed here, since UpdateData() without an argument leaves
            // it alone.
            values.balls = values.initBalls;
            
            values.best = false;
            
            values.tutorial = PlayerPrefs.GetInt("counter.value.tutorial", 0);

            // read save
            controller.save.Read();
            
            // enable save
            loaded = true;
            
            // update score values
            UpdateData();
        }

        /// <summary>
        /// Writes all stored values; runs only after Reset has set loaded.
        /// </summary>
        public virtual void Save()
        {
            if (loaded)
            {
                PlayerPrefs.SetInt("counter.values.currency", values.currency);
                
                PlayerPrefs.SetInt("counter.values.initBalls", values.initBalls);
                
                PlayerPrefs.SetInt("counter.values.score.best", values.score.best);
                
                PlayerPrefs.SetInt("counter.values.actions", values.actions);
                
                PlayerPrefs.SetInt("counter.values.games", values.games);
                
                PlayerPrefs.SetInt("counter.value.tutorial", values.tutorial);
                
                // MENU and GAME keep the controller save by writing it and FINISH clears it; in
                // any other state only the PlayerPrefs values are written.
                switch (controller.state)
                {
                    case Controller.State.MENU : 
                    case Controller.State.GAME:
                        
                        // write save
                        controller.save.Write();
                        
                        break;
                    case Controller.State.FINISH :
                        
                        // reset save
                        controller.save.Reset();
                        
                        break;
                }
                
                // check best score state
                if (values.best)
                {
                    // Posts score.best, not the current score, to leaderboard 0 in MENU, FINISH or
                    // GAME; because the flag stays set, each later Save in the session posts
                    // again.
                    switch (controller.state)
                    {
                        case Controller.State.MENU :
                        case Controller.State.FINISH :

                            Galdalia.Services.UpdateLeaderboard(0, values.score.best, null);
                            
                            break;
                        case Controller.State.GAME :
                            
                            Galdalia.Services.UpdateLeaderboard(0, values.score.best, null);
                            
                            break;
                    }
                }
                
                // update data storage
                PlayerPrefs.Save();
            }
        }

        public virtual void UpdateMenu()
        {
        }

        public virtual void UpdateGame()
        {
        }

        public virtual void UpdateFinish()
        {
        }

        public virtual void UpdateStore()
        {
        }

        public virtual void UpdatePinball()
        {
        }

        public virtual void UpdatePromotion()
        {
        }

        public virtual void UpdateBest()
        {
            // OnBest fires at most once until Reset clears the flag; the following Max keeps
            // score.best from ever dropping.
            if (values.best == false && values.score.current >= values.score.best)
            {
                OnBest();
            }

            values.score.best = Mathf.Max(values.score.current, values.score.best);
        }

        public virtual void UpdateData()
        {
            // OnCount, OnCoin and Reset call this after changing score or currency; the texts show
            // nothing new until it runs.
            texts.score.SetData(values.score.current);
            texts.best.SetData(values.score.best);
            texts.currency.SetData(values.currency);
        }

        public virtual void UpdateData(int value)
        {
            texts.balls.SetData(value);
        }
    }
}
