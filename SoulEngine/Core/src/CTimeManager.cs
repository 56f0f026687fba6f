/*
 * Tracks frame time in seconds from the XNA GameTime. Start resets all counters and sets both
 * scales to 1. Each Update then derives a real delta, scaled by the global factor and capped at
 * 0.1 s, and a game delta that is further scaled by the local time scale; each delta accumulates
 * into its own total.
 */
using Microsoft.Xna.Framework;

namespace SoulEngine.Core
{
    public class CTimeManager
    {
        //
        // Fields
        //
        protected GameTime m_GameTime = null;

        public float m_fTotalTime = 0.0f;
	    public float m_fRealTotalTime = 0.0f;
	    public float m_fDeltaTime = 0.0f;
	    public float m_fRealDeltaTime = 0.0f;
	    public bool m_bRunning;
	    public float m_fTimeScale;
	    public float m_fGlobalTimeScale;
	    
        //
        // Methods
        //
        public void Start()
        {
            m_GameTime = null;

            m_fTotalTime = 0.0f;
	        m_fRealTotalTime = 0.0f;
	        m_fDeltaTime = 0.0f;
	        m_fRealDeltaTime = 0.0f;
	        m_bRunning = true;
	        m_fTimeScale = 1.0f;
	        m_fGlobalTimeScale = 1.0f;
        }

        public void Update(GameTime a_GameTime)
        {
            m_GameTime = a_GameTime;
            // Milliseconds divided by 1000 gives seconds; for example, 16 ms at global scale 2
            // yields 0.032.
            m_fRealDeltaTime = m_fGlobalTimeScale * (float)m_GameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f;

            if (m_fRealDeltaTime > 0.1f)
            {
                // Cap the frame delta at 100ms
                m_fRealDeltaTime = 0.1f;
            }

            m_fRealTotalTime += m_fRealDeltaTime;

            // The local time scale reaches only the game delta and total, so a scale of 0 freezes
            // game time while real time keeps advancing.
            m_fDeltaTime = m_fRealDeltaTime * m_fTimeScale;

            m_fTotalTime += m_fDeltaTime;
        }

        public void Stop()
        {
            m_bRunning = false;
        }

        public void Pause()
        {
            m_bRunning = false;
        }

        public void Resume()
        {
            m_bRunning = true;
        }

        public double GetTotalSecond()
        {
            // Needs Update to have run since Start, because Start clears the stored GameTime to
            // null.
            return m_GameTime.TotalGameTime.TotalSeconds;
        }
    }
}
