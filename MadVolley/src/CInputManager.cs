/*
 * Builds a fixed table of keyboard bindings for four players and hands every binding to the
 * engine's input service. The constructor fills two grids, each indexed by action and by
 * (int)PlayerIndex. m_aInputs holds single-key inputs, and m_aCommands holds movement commands
 * that each pair an arrow key with a letter key. Once both grids are full, it fetches the input
 * service from CYellowPages and registers every input, then every command. GetInput and GetCommand
 * are plain lookups into those grids, so callers get the same objects that were registered.
 */
using SoulEngine.Game;
using SoulEngine.Services;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MadVolley
{
    /// <summary>
    /// Management des inputs utilisateurs
    /// </summary>
    public class CInputManager
    {
        /// <summary>
        /// Tableau contenant des input correspondant à chaque action possible du jeu
        /// </summary>
        protected CInput[,] m_aInputs = new CInput[15, 4];

        /// <summary>
        /// Tableaux contenant des commandes correspondant à chaque action possible du jeu.
        /// Les commandes de déplacement combinent deux inputs (flèche du clavier ou lettre)
        /// </summary>
        protected ICommand[,] m_aCommands = new ICommand[4, 4];

        /// <summary>
        /// Cosntructeur de la classe. va créer les différents inputs utilisées par le jeu.
        /// </summary>
        public CInputManager()
        {
            //---------------
            // Create Inputs
            //---------------

            // Player 0
            m_aInputs[(int)EInputVolley.UP, (int)PlayerIndex.One] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_UP, PlayerIndex.One);
            // The row is the underlying value of EInputVolley.DOWN and the column is
            // (int)PlayerIndex.One, which is 0. Any enum value at or above 15 would overflow the
            // first dimension of m_aInputs and throw IndexOutOfRangeException here.
            m_aInputs[(int)EInputVolley.DOWN, (int)PlayerIndex.One] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_DOWN, PlayerIndex.One);
            m_aInputs[(int)EInputVolley.LEFT, (int)PlayerIndex.One] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_LEFT, PlayerIndex.One);
            m_aInputs[(int)EInputVolley.RIGHT, (int)PlayerIndex.One] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_RIGHT, PlayerIndex.One);
            // The PAD_ rows bind W, S, A and D, the same letters the movement commands below pair
            // with the arrow keys. For player One these letters therefore exist both as standalone
            // inputs in this grid and inside m_aCommands.
            m_aInputs[(int)EInputVolley.PAD_UP, (int)PlayerIndex.One] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_W, PlayerIndex.One);
            m_aInputs[(int)EInputVolley.PAD_DOWN, (int)PlayerIndex.One] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_S, PlayerIndex.One);
            m_aInputs[(int)EInputVolley.PAD_LEFT, (int)PlayerIndex.One] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_A, PlayerIndex.One);
            m_aInputs[(int)EInputVolley.PAD_RIGHT, (int)PlayerIndex.One] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_D, PlayerIndex.One);
            // ACCEPT and JUMP both read Return, and BACK and POWER both read Escape. They are
            // distinct CInput objects in different rows, so a single press of Return shows up in
            // whichever of ACCEPT or JUMP the caller asks for.
            m_aInputs[(int)EInputVolley.ACCEPT, (int)PlayerIndex.One] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_RETURN, PlayerIndex.One);
            m_aInputs[(int)EInputVolley.BACK, (int)PlayerIndex.One] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_ESCAPE, PlayerIndex.One);
            m_aInputs[(int)EInputVolley.PAUSE, (int)PlayerIndex.One] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_P, PlayerIndex.One);
            // JUMP uses the same key as ACCEPT but is a separate CInput in its own row, so
            // changing one row's key in this constructor leaves the other row untouched.
            m_aInputs[(int)EInputVolley.JUMP, (int)PlayerIndex.One] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_RETURN, PlayerIndex.One);
            m_aInputs[(int)EInputVolley.POWER, (int)PlayerIndex.One] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_ESCAPE, PlayerIndex.One);
            // With CHANGE_TEAM and INVITATION, this player has fifteen assignments, UP through
            // INVITATION. That matches the first dimension of m_aInputs, so every row of column 0
            // is filled, provided the enum's values run from 0 to 14.
            m_aInputs[(int)EInputVolley.CHANGE_TEAM, (int)PlayerIndex.One] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_H, PlayerIndex.One);
            m_aInputs[(int)EInputVolley.INVITATION, (int)PlayerIndex.One] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_L, PlayerIndex.One);

            // Player 0
            m_aCommands[(int)ECommandVolley.UP, (int)PlayerIndex.One] =
                new CCommandOR(new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_UP, PlayerIndex.One)),
                               new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_W, PlayerIndex.One)));

            // Each movement command is built from fresh CInput objects rather than the ones stored
            // in m_aInputs. The command grid and the input grid thus hold separate instances for
            // the same key, and both sets go to the service at the end of the constructor.
            m_aCommands[(int)ECommandVolley.DOWN, (int)PlayerIndex.One] =
                new CCommandOR(new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_DOWN, PlayerIndex.One)),
                               new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_S, PlayerIndex.One)));

            // LEFT pairs the Left arrow with A. Its row is (int)ECommandVolley.LEFT, which must
            // stay below 4, the first dimension of m_aCommands.
            m_aCommands[(int)ECommandVolley.LEFT, (int)PlayerIndex.One] =
                new CCommandOR(new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_LEFT, PlayerIndex.One)),
                               new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_A, PlayerIndex.One)));

            // RIGHT completes player One's commands; with UP, DOWN and LEFT it fills the four rows
            // of column 0 in m_aCommands.
            m_aCommands[(int)ECommandVolley.RIGHT, (int)PlayerIndex.One] =
                new CCommandOR(new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_RIGHT, PlayerIndex.One)),
                               new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_D, PlayerIndex.One)));


            // Player 1
            m_aInputs[(int)EInputVolley.UP, (int)PlayerIndex.Two] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_UP, PlayerIndex.Two);
            // Player Two's block repeats player One's with PlayerIndex.Two (column 1) both in the
            // array index and in the CInput constructor. The two must agree, because GetInput
            // looks up by column while the CInput carries its own PlayerIndex.
            m_aInputs[(int)EInputVolley.DOWN, (int)PlayerIndex.Two] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_DOWN, PlayerIndex.Two);
            m_aInputs[(int)EInputVolley.LEFT, (int)PlayerIndex.Two] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_LEFT, PlayerIndex.Two);
            m_aInputs[(int)EInputVolley.RIGHT, (int)PlayerIndex.Two] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_RIGHT, PlayerIndex.Two);
            // The keys are identical across all four player blocks; only the PlayerIndex passed to
            // CInput differs. Any distinction between players therefore depends on how the input
            // service treats that index for keyboard hardware.
            m_aInputs[(int)EInputVolley.PAD_UP, (int)PlayerIndex.Two] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_W, PlayerIndex.Two);
            m_aInputs[(int)EInputVolley.PAD_DOWN, (int)PlayerIndex.Two] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_S, PlayerIndex.Two);
            m_aInputs[(int)EInputVolley.PAD_LEFT, (int)PlayerIndex.Two] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_A, PlayerIndex.Two);
            m_aInputs[(int)EInputVolley.PAD_RIGHT, (int)PlayerIndex.Two] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_D, PlayerIndex.Two);
            m_aInputs[(int)EInputVolley.ACCEPT, (int)PlayerIndex.Two] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_RETURN, PlayerIndex.Two);
            m_aInputs[(int)EInputVolley.BACK, (int)PlayerIndex.Two] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_ESCAPE, PlayerIndex.Two);
            m_aInputs[(int)EInputVolley.PAUSE, (int)PlayerIndex.Two] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_P, PlayerIndex.Two);
            m_aInputs[(int)EInputVolley.JUMP, (int)PlayerIndex.Two] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_RETURN, PlayerIndex.Two);
            m_aInputs[(int)EInputVolley.POWER, (int)PlayerIndex.Two] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_ESCAPE, PlayerIndex.Two);
            m_aInputs[(int)EInputVolley.CHANGE_TEAM, (int)PlayerIndex.Two] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_H, PlayerIndex.Two);
            // This completes player Two's fifteen inputs, all on the same keys as player One's.
            m_aInputs[(int)EInputVolley.INVITATION, (int)PlayerIndex.Two] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_L, PlayerIndex.Two);
            
            // Player 1
            m_aCommands[(int)ECommandVolley.UP, (int)PlayerIndex.Two] =
                new CCommandOR(new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_UP, PlayerIndex.Two)),
                               new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_W, PlayerIndex.Two)));

            // This is the same pairing of the Down arrow with S as for player One, with both inner
            // inputs tagged PlayerIndex.Two.
            m_aCommands[(int)ECommandVolley.DOWN, (int)PlayerIndex.Two] =
                new CCommandOR(new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_DOWN, PlayerIndex.Two)),
                               new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_S, PlayerIndex.Two)));

            m_aCommands[(int)ECommandVolley.LEFT, (int)PlayerIndex.Two] =
                new CCommandOR(new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_LEFT, PlayerIndex.Two)),
                               new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_A, PlayerIndex.Two)));

            m_aCommands[(int)ECommandVolley.RIGHT, (int)PlayerIndex.Two] =
                new CCommandOR(new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_RIGHT, PlayerIndex.Two)),
                               new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_D, PlayerIndex.Two)));

            // Player 2
            m_aInputs[(int)EInputVolley.UP, (int)PlayerIndex.Three] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_UP, PlayerIndex.Three);
            // Player Three uses column 2. For example, GetInput(EInputVolley.DOWN,
            // PlayerIndex.Three) returns m_aInputs[(int)EInputVolley.DOWN, 2], the object created
            // on this line.
            m_aInputs[(int)EInputVolley.DOWN, (int)PlayerIndex.Three] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_DOWN, PlayerIndex.Three);
            m_aInputs[(int)EInputVolley.LEFT, (int)PlayerIndex.Three] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_LEFT, PlayerIndex.Three);
            m_aInputs[(int)EInputVolley.RIGHT, (int)PlayerIndex.Three] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_RIGHT, PlayerIndex.Three);
            m_aInputs[(int)EInputVolley.PAD_UP, (int)PlayerIndex.Three] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_W, PlayerIndex.Three);
            m_aInputs[(int)EInputVolley.PAD_DOWN, (int)PlayerIndex.Three] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_S, PlayerIndex.Three);
            m_aInputs[(int)EInputVolley.PAD_LEFT, (int)PlayerIndex.Three] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_A, PlayerIndex.Three);
            m_aInputs[(int)EInputVolley.PAD_RIGHT, (int)PlayerIndex.Three] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_D, PlayerIndex.Three);
            m_aInputs[(int)EInputVolley.ACCEPT, (int)PlayerIndex.Three] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_RETURN, PlayerIndex.Three);
            m_aInputs[(int)EInputVolley.BACK, (int)PlayerIndex.Three] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_ESCAPE, PlayerIndex.Three);
            m_aInputs[(int)EInputVolley.PAUSE, (int)PlayerIndex.Three] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_P, PlayerIndex.Three);
            // As for the other players, JUMP shares Return with ACCEPT and POWER shares Escape
            // with BACK, each in its own row of column 2.
            m_aInputs[(int)EInputVolley.JUMP, (int)PlayerIndex.Three] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_RETURN, PlayerIndex.Three);
            m_aInputs[(int)EInputVolley.POWER, (int)PlayerIndex.Three] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_ESCAPE, PlayerIndex.Three);
            m_aInputs[(int)EInputVolley.CHANGE_TEAM, (int)PlayerIndex.Three] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_H, PlayerIndex.Three);
            m_aInputs[(int)EInputVolley.INVITATION, (int)PlayerIndex.Three] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_L, PlayerIndex.Three);
            
            // Player 2
            m_aCommands[(int)ECommandVolley.UP, (int)PlayerIndex.Three] =
                new CCommandOR(new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_UP, PlayerIndex.Three)),
                               new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_W, PlayerIndex.Three)));

            // Player Three's DOWN command pairs the Down arrow with S, with both inner inputs
            // tagged PlayerIndex.Three.
            m_aCommands[(int)ECommandVolley.DOWN, (int)PlayerIndex.Three] =
                new CCommandOR(new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_DOWN, PlayerIndex.Three)),
                               new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_S, PlayerIndex.Three)));

            m_aCommands[(int)ECommandVolley.LEFT, (int)PlayerIndex.Three] =
                new CCommandOR(new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_LEFT, PlayerIndex.Three)),
                               new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_A, PlayerIndex.Three)));

            m_aCommands[(int)ECommandVolley.RIGHT, (int)PlayerIndex.Three] =
                new CCommandOR(new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_RIGHT, PlayerIndex.Three)),
                               new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_D, PlayerIndex.Three)));

            // Player 3
            m_aInputs[(int)EInputVolley.UP, (int)PlayerIndex.Four] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_UP, PlayerIndex.Four);
            // PlayerIndex.Four has value 3, the last column in both grids. Any PlayerIndex value
            // above 3 cast to int would overflow the second dimension of m_aInputs and
            // m_aCommands.
            m_aInputs[(int)EInputVolley.DOWN, (int)PlayerIndex.Four] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_DOWN, PlayerIndex.Four);
            m_aInputs[(int)EInputVolley.LEFT, (int)PlayerIndex.Four] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_LEFT, PlayerIndex.Four);
            m_aInputs[(int)EInputVolley.RIGHT, (int)PlayerIndex.Four] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_RIGHT, PlayerIndex.Four);
            m_aInputs[(int)EInputVolley.PAD_UP, (int)PlayerIndex.Four] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_W, PlayerIndex.Four);
            m_aInputs[(int)EInputVolley.PAD_DOWN, (int)PlayerIndex.Four] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_S, PlayerIndex.Four);
            m_aInputs[(int)EInputVolley.PAD_LEFT, (int)PlayerIndex.Four] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_A, PlayerIndex.Four);
            m_aInputs[(int)EInputVolley.PAD_RIGHT, (int)PlayerIndex.Four] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_D, PlayerIndex.Four);
            m_aInputs[(int)EInputVolley.ACCEPT, (int)PlayerIndex.Four] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_RETURN, PlayerIndex.Four);
            m_aInputs[(int)EInputVolley.BACK, (int)PlayerIndex.Four] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_ESCAPE, PlayerIndex.Four);
            m_aInputs[(int)EInputVolley.PAUSE, (int)PlayerIndex.Four] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_P, PlayerIndex.Four);
            m_aInputs[(int)EInputVolley.JUMP, (int)PlayerIndex.Four] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_RETURN, PlayerIndex.Four);
            m_aInputs[(int)EInputVolley.POWER, (int)PlayerIndex.Four] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_ESCAPE, PlayerIndex.Four);
            m_aInputs[(int)EInputVolley.CHANGE_TEAM, (int)PlayerIndex.Four] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_H, PlayerIndex.Four);
            // This is the last input assignment, so all sixty cells of m_aInputs (15 actions by 4
            // players) are set, provided EInputVolley's values are 0 to 14.
            m_aInputs[(int)EInputVolley.INVITATION, (int)PlayerIndex.Four] = new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_L, PlayerIndex.Four);
            
            // Player 3
            m_aCommands[(int)ECommandVolley.UP, (int)PlayerIndex.Four] =
                new CCommandOR(new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_UP, PlayerIndex.Four)),
                               new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_W, PlayerIndex.Four)));

            m_aCommands[(int)ECommandVolley.DOWN, (int)PlayerIndex.Four] =
                new CCommandOR(new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_DOWN, PlayerIndex.Four)),
                               new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_S, PlayerIndex.Four)));

            m_aCommands[(int)ECommandVolley.LEFT, (int)PlayerIndex.Four] =
                new CCommandOR(new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_LEFT, PlayerIndex.Four)),
                               new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_A, PlayerIndex.Four)));

            // This fills the last command slot, so all sixteen cells of the 4 by 4 command grid
            // are assigned, provided ECommandVolley's four values are 0 to 3.
            m_aCommands[(int)ECommandVolley.RIGHT, (int)PlayerIndex.Four] =
                new CCommandOR(new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_RIGHT, PlayerIndex.Four)),
                               new CCommandPressed(new CInput(EHardwareType.KEYBOARD, EInputId.KEYBOARD_D, PlayerIndex.Four)));

            //---------------------
            // Register Controller
            //---------------------
            CServiceInput serviceInput = CYellowPages.GetServiceInput();
            // foreach over a rectangular array walks every slot with the last index varying
            // fastest. The order is action 0 for players One to Four, then action 1, and so on, so
            // inputs reach the service grouped by action rather than by player.
            foreach (CInput input in m_aInputs)
            {
                // serviceInput is used without a null check, so the input service must already be
                // reachable through CYellowPages when a CInputManager is constructed. Each of the
                // sixty inputs is registered once, including the duplicated Return and Escape
                // bindings, so the service receives two CInput objects per such key for each
                // player.
                serviceInput.RegisterInput(input);
            }
            // Commands are registered only after all inputs, in the same row-by-row order: UP for
            // the four players, then DOWN, LEFT and RIGHT.
            foreach (ICommand command in m_aCommands)
            {
                // This loop hands over the command objects themselves. The inner CInput instances
                // created for the commands are not passed to RegisterInput by this constructor.
                serviceInput.RegisterCommand(command);
            }
        }

        /// <summary>
        /// recupère la valeur d'un input
        /// </summary>
        /// <param name="a_eInput">identifiant de l'input attendu</param>
        /// <param name="a_ePlayer">utilisateur</param>
        /// <returns>Le pointeur vers l'input</returns>
        public CInput GetInput(EInputVolley a_eInput, PlayerIndex a_ePlayer)
        {
            // This is a direct index into the grid built by the constructor: the enum value picks
            // the row and (int)a_ePlayer picks the column. For example, PAUSE for PlayerIndex.Two
            // reads column 1 of that row. An input value of 15 or more, or a player value above 3,
            // throws IndexOutOfRangeException.
            return m_aInputs[(int)a_eInput, (int)a_ePlayer];
        }

        /// <summary>
        /// recupère la valeur d'une commande
        /// </summary>
        /// <param name="a_eCommand">identifiant de la commande attendue</param>
        /// <param name="a_ePlayer">utilisateur</param>
        /// <returns>Le pointeur vers la commande</returns>
        public ICommand GetCommand(ECommandVolley a_eCommand, PlayerIndex a_ePlayer)
        {
            // This is the same lookup for movement commands. Only four command rows exist, so the
            // ECommandVolley value must be below 4, and the returned ICommand is the object
            // registered with the input service in the constructor.
            return m_aCommands[(int)a_eCommand, (int)a_ePlayer];
        }
    }
}
