/*
 * Keeps the audio volumes and the vibration setting, and pushes each change straight to the
 * engine: music volume to the XNA MediaPlayer, effect volume to the audio service, vibration to
 * the input service. Only the default constructor applies a value at creation, and only the music
 * volume.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using SoulEngine.Graphic;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Tools;
using SoulEngine.Services;

namespace MadVolley
{
    // => Game Options :
    // - Audio
    // - Vibration
    public class CGameOptions
    {
        // => Attributes ***********************************
        protected float   m_fVolumeMusic = 0.7f;
        /// <summary>
        /// The default of 1.0 is not pushed to the audio service until SetVolumeEffect runs.
        /// </summary>
        protected float   m_fVolumeEffect = 1.0f;
        protected bool    m_bVibration = true;
        //***************************************************

        // => Constructors *********************************
        public CGameOptions()
        {
            MediaPlayer.Volume = m_fVolumeMusic;
        }

        /// <summary>
        /// Copies the three values without touching MediaPlayer or the services, so they take
        /// effect only through the setters; a null a_pCopy throws NullReferenceException.
        /// </summary>
        public CGameOptions( CGameOptions a_pCopy )
        {
            m_fVolumeMusic = a_pCopy.m_fVolumeMusic;
            m_fVolumeEffect = a_pCopy.m_fVolumeEffect;
            m_bVibration = a_pCopy.m_bVibration;
        }
        //***************************************************

        // => Getter ****************************************
        public float GetVolumeMusic() { return m_fVolumeMusic; }
        public float GetVolumeEffect() { return m_fVolumeEffect; }
        public bool IsVibration() { return m_bVibration; }
        //***************************************************

        // => Setter ****************************************
        public void SetVolumeMusic( float a_fVolumeMusic )
        {
            m_fVolumeMusic = a_fVolumeMusic;

            MediaPlayer.Volume = m_fVolumeMusic;
        }

        public void SetVolumeEffect( float a_fVolumeEffect )
        {
            m_fVolumeEffect = a_fVolumeEffect;

            CYellowPages.GetServiceAudio().SetGlobalVolume(
                m_fVolumeEffect );
        }

        public void SetVibration( bool a_bVibration )
        {
            // The input service receives the new flag first, so the test rumble below is sent with
            // vibration already switched on.
            CYellowPages.GetServiceInput().SetVibration( a_bVibration );

            // The test rumble plays only on a change from false to true, so calling with true
            // twice vibrates once.
            if( a_bVibration == true && m_bVibration == false )
            {
                if( CGame.IsClient() == false )
                {
                    CYellowPages.GetServiceInput().LaunchVibration(
                        (int)CProfileManager.GetPlayerIndex( 0 ),
                        1.0f, 1.0f, 0.2f );
                }
                else
                {
                    // Over the network the loop keeps the last local gamer's slot; if there is
                    // none it falls back to 0.
                    int localIndex = 0;
                    for( int playerNo = 0; playerNo < CNetworkManager.GetInstance().GetPlayerNumber(); playerNo++ )
                    {
                        if( CGame.IsLocalGamer( playerNo ) )
                        {
                            localIndex = playerNo;
                        }
                    }
                    CYellowPages.GetServiceInput().LaunchVibration(
                        (int)CProfileManager.GetPlayerIndex( localIndex ),
                        1.0f, 1.0f, 0.2f );
                }
            }

            m_bVibration = a_bVibration;
        }
        //***************************************************
    }
}
