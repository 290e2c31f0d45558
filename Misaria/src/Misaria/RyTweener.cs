using System;
using System.Collections.Generic;
using UnityEngine;

namespace Misaria
{
    [Serializable]
    public class RyTweener : MonoBehaviour
    {
        [SerializeField] protected float m_TotalDuration = 0f;            //Sum of the time duration of all tweens
        [SerializeField] protected float m_CurrentTime = 0.0f;            //Current playback time in seconds
        protected bool m_IsRunning = false;                          //Is Running SWITCH TO TRUE TO PLAY
        protected bool m_HasFinished = false;                       //FALSE if the tweener still has more events to play
        [SerializeField] protected bool m_Loop = false;                           //if true, it will replay once finished

        [SerializeField] protected string m_ID = string.Empty;

        [SerializeField] protected List<RyTween> m_Tweens = new List<RyTween>();

        public string ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
        public float TotalDuration
        {
            get { return m_TotalDuration; }
        }
        public float CurrentTime
        {
            get { return m_CurrentTime; }
        }
        public bool IsRunning
        {
            get { return m_IsRunning; }
        }
        public bool HasFinished
        {
            get { return m_HasFinished; }
        }
        public bool Loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }
        public List<RyTween> Tweens
        {
            get { return m_Tweens; }
            set { m_Tweens = value; }
        }

        public virtual void Initialize()
        { }

        public void Awake()
        {
        }

        /// <summary>
        /// Playback only advances while m_IsRunning; Run does not reset time, so Reset must be
        /// called to replay a finished tweener.
        /// </summary>
        public void Update()
        {
            if (m_IsRunning)
            {
                m_CurrentTime += Time.deltaTime; //Add the seconds
                // Strictly greater, so the end is detected on the first frame past
                // m_TotalDuration. With zero duration this happens on the first update.
                if (m_CurrentTime > m_TotalDuration)
                {
                    // Elapsed fires on every pass of the end, each loop included; Finished fires
                    // only when not looping.
                    if (Elapsed != null) Elapsed(this);
                    if (m_Loop) //If looping, reset
                    {
                        Reset();
                    }
                    else //Else stop and fire the HasFinished event
                    {
                        m_IsRunning = false;
                        m_HasFinished = true;
                    }
                }

                // Tweens still update on the frame that finishes, after time has gone past the
                // total, before it is clamped below.
                for (int i = 0; i < m_Tweens.Count; i++) //Go thru all tweens and update them, telling the current playback time
                {
                    m_Tweens[i].UpdateTween();
                }
                if (Tweening != null) Tweening(this);

                // Reached only on the frame that finishes, because m_IsRunning turns false and
                // later updates are skipped.
                if (m_HasFinished)
                {
                    m_CurrentTime = m_TotalDuration;
                    if (Finished != null) Finished(this);
                }
            }
        }

        public void Run()
        {
            m_IsRunning = true;
            if (Started != null) Started(this);
        }

        public void Stop()
        {
            m_IsRunning = false;
            if (Stopped != null) Stopped(this);
        }

        public void Reset()
        {
            m_CurrentTime = 0;
            m_HasFinished = false;

            for (int i = 0; i < m_Tweens.Count; i++)
            {
                m_Tweens[i].Reset();
            }
        }

        public delegate void TweenerHandle(RyTweener tweener);
        public event TweenerHandle Started;
        public event TweenerHandle Tweening;
        public event TweenerHandle Stopped;
        public event TweenerHandle Finished;
        public event TweenerHandle Elapsed;

        #region TWEEN MANAGEMENT

        /// <summary>
        /// Tweener is set before Init so Init can use it.
        /// </summary>
        public T CreateTween<T>() where T: RyTween //this is if you do not want the creation done outside the tweener
        {
            T tween = ScriptableObject.CreateInstance<T>();
            tween.SetTweener(this);
            m_Tweens.Add(tween);
            tween.Init();
            return tween;
        }

        public RyTween AddTween(RyTween tween) //this is if you already created the tween
        {
            if (tween != null)
            {
                // Duplicates are ignored, so a tween already present is not re-initialized.
                if (!m_Tweens.Contains(tween))
                { 
                    m_Tweens.Add(tween);
                    tween.SetTweener(this);
                    tween.Init();
                }
            }

            return tween;
        }

        public RyTween GetTweenByName(string name)
        {
            for (int i = 0; i < m_Tweens.Count; i++)
            {
                if (m_Tweens[i].ID == name) return m_Tweens[i];
            }
            return null;
        }

        /// <summary>
        /// Total is the latest end time of any tween, not a sum, e.g. tweens 0..2 and 1..4 give 4.
        /// </summary>
        public float UpdateTotalDuration()
        {
            m_TotalDuration = 0.0f;
            for (int i = 0; i < m_Tweens.Count; i++)
            {
                // A null entry is removed and the loop goes on with the tween that moves into its
                // slot.
                if (m_Tweens[i] == null)
                {
                    m_Tweens.RemoveAt(i--);
                    continue;
                }
                float tweenMaxTime = m_Tweens[i].StartTime + m_Tweens[i].Duration;
                m_TotalDuration = (tweenMaxTime > m_TotalDuration) ? tweenMaxTime : m_TotalDuration;
            }

            return m_TotalDuration;
        }

        #endregion
    }
}
