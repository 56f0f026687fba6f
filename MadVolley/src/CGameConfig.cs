/*
 * Holds the chosen match settings as plain fields, each with one getter and one setter. Setters
 * store values as given, with no range checks, and nothing here links one field to another.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using SoulEngine.Graphic;
using SoulEngine.Core;
using SoulEngine.Tools;
using SoulEngine.Services;

namespace MadVolley
{
    // => Game Config
    public class CGameConfig
    {
        /// <summary>
        /// All fields start at 0 or false until a setter runs. Being unsigned, they can never be
        /// negative, but a negative int cast to uint by a caller would wrap to a large value.
        /// </summary>
        protected uint m_ui32SetNb;
        protected uint m_ui32PointNb;
        protected uint m_ui32FieldIndex;
        protected uint m_ui32DifficultyIndex;
        /// <summary>
        /// m_ui32ModeIndex and m_eGameModeIndex are stored separately; setting one leaves the other
        /// unchanged.
        /// </summary>
        protected uint m_ui32ModeIndex;
        protected EGameModeIndex m_eGameModeIndex;
        protected bool m_bTurbo;

        // Getters
        //***************************************************
        public uint GetSetNb() 
        { 
            return m_ui32SetNb; 
        }

        public uint GetPointNb()
        {
            return m_ui32PointNb;
        }

        public uint GetFieldIndex() 
        { 
            return m_ui32FieldIndex; 
        }

        public uint GetDifficultyIndex()
        {
            return m_ui32DifficultyIndex;
        }

        public uint GetModeIndex()
        {
            return m_ui32ModeIndex;
        }

        public EGameModeIndex GetGameModeIndex()
        {
            return m_eGameModeIndex;
        }

        public bool GetTurbo()
        {
            return m_bTurbo;
        }
        //***************************************************

        // Setters
        //***************************************************
        public void SetSetNb( uint a_ui32SetNb )
        {
            m_ui32SetNb = a_ui32SetNb;
        }

        public void SetPointNb( uint a_ui32PointNb )
        {
            m_ui32PointNb = a_ui32PointNb;
        }

        public void SetFieldIndex( uint a_ui32FieldIndex )
        {
            m_ui32FieldIndex = a_ui32FieldIndex;
        }

        public void SetDifficultyIndex( uint a_ui32DifficultyIndex )
        {
            m_ui32DifficultyIndex = a_ui32DifficultyIndex;
        }

        public void SetModeIndex( uint a_ui32ModeIndex )
        {
            m_ui32ModeIndex = a_ui32ModeIndex;
        }
        /// <summary>
        /// Stores the enum form of the mode; it does not update m_ui32ModeIndex.
        /// </summary>
        public void SetGameModeIndex(EGameModeIndex a_eGameModeIndex)
        {
            m_eGameModeIndex = a_eGameModeIndex;
        }

        public void SetTurbo( bool a_bTurbo )
        {
            m_bTurbo = a_bTurbo;
        }
        //***************************************************
    }
}
