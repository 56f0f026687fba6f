/*
 * Builds a table of input bindings for four players and four commands, then answers state and
 * value queries from it. Initialize binds every slot to a gamepad button when that player's pad is
 * connected and to a keyboard key otherwise, and it registers each binding with the game's input
 * service. Every slot is null until Initialize runs, so the getters must not be called before it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoulEngine.Services;
using SoulEngine.Game;

namespace MadVolley
{
    public class CCommand
    {
        public enum Player
        {
            One = 0,
            Two = 1,
            Three = 2,
            Four = 3,
            
            Number
        }

        public enum Command
        {
            MoveLeft = 0,
            MoveRight = 1,
            Jump = 2,
            Action = 3,

            Number
        }

        /// <summary>
        /// Indexed [player, command]. The Number member of each enum gives the array sizes.
        /// </summary>
        private CInput[,] m_aInput = new CInput[(int)Player.Number, (int)Command.Number];

        /// <summary>
        /// Rows follow Player order and columns follow Command order, so the four players share the
        /// keyboard with separate keys.
        /// </summary>
        static EInputId[,] saPlayerKeys = 
         { 
            {EInputId.Key_Left, EInputId.Key_Right, EInputId.Key_Up, EInputId.Key_Down },//One
            {EInputId.Key_Q, EInputId.Key_D, EInputId.Key_Z, EInputId.Key_S},//Two
            {EInputId.Key_K, EInputId.Key_M, EInputId.Key_O, EInputId.Key_L},//Three
            {EInputId.Key_B, EInputId.Key_N, EInputId.Key_H, EInputId.Key_V} //Four
         };
        
        /// <summary>
        /// One row serves all pads, indexed by Command; players are told apart by the PlayerIndex
        /// given to CInput.
        /// </summary>
        static EInputId[] saPlayerButtons =
         { EInputId.Pad_Left, EInputId.Pad_Right, EInputId.Pad_Y, EInputId.Pad_A };

        public void Initialize()
        {
            // Casting Player to PlayerIndex relies on both enums counting from 0 in the same
            // order. Pads are checked only here, so a pad connected later stays on the keyboard
            // until Initialize runs again.
            for (Player l_ePlayer = Player.One; l_ePlayer < Player.Number; l_ePlayer++)
            {
                for (Command l_eCommand = Command.MoveLeft; l_eCommand < Command.Number; l_eCommand++)
                {
                    //			The player is on gamepad...
                    if (GamePad.GetState((PlayerIndex)l_ePlayer).IsConnected)
                    {
                        m_aInput[(int)l_ePlayer, (int)l_eCommand] = new CInput(EHardwareType.Pad, saPlayerButtons[(int)l_eCommand], (PlayerIndex)l_ePlayer);
                    }
                    //			The player is using the keyboard.
                    else
                    {
                        m_aInput[(int)l_ePlayer, (int)l_eCommand] = new CInput(EHardwareType.Key, saPlayerKeys[(int)l_ePlayer, (int)l_eCommand], (PlayerIndex)l_ePlayer);
                    }
                    CGame.GetServiceInput().RegisterInput(m_aInput[(int)l_ePlayer, (int)l_eCommand]);
                }
            }

        }
        public void Update()
        {

        }
        public EInputState GetPlayerCommandState(Player a_Player, Command a_Command)
        {
            return m_aInput[(int)a_Player, (int)a_Command].GetState();
        }
        public float GetPlayerCommandValue(Player a_Player, Command a_Command)
        {
            return m_aInput[(int)a_Player, (int)a_Command].GetValue();
        }
    
   }
}
