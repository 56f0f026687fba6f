// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.GamerCollection<T> and
// SignedInGamerCollection: read-only lists of gamers (Count, this[int], IndexOf, foreach) that the
// stand-ins themselves fill. SignedInGamerCollection also finds a gamer by PlayerIndex.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        private readonly List<T> m_lGamers;

        internal GamerCollection(List<T> a_lGamers)
            : base(a_lGamers)
        {
            m_lGamers = a_lGamers;
        }

        /// <summary>
        /// The list this collection shows. Changes to it show through at once.
        /// </summary>
        internal List<T> Gamers
        {
            get { return m_lGamers; }
        }
    }

    public class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        private const int MAX_LOCAL_GAMERS = 4;

        /// <summary>
        /// Starts with the one profile signed in when the game starts: the user, on PlayerIndex.One.
        /// </summary>
        internal SignedInGamerCollection()
            : base(new List<SignedInGamer>())
        {
            string strGamertag = Environment.UserName;
            if (string.IsNullOrEmpty(strGamertag))
            {
                strGamertag = "Player1";
            }
            Gamers.Add(new SignedInGamer(strGamertag, PlayerIndex.One));
        }

        /// <summary>
        /// Declared again so that a literal 0 picks the position, not PlayerIndex.One.
        /// </summary>
        public new SignedInGamer this[int a_iIndex]
        {
            get { return base[a_iIndex]; }
        }

        /// <summary>
        /// The gamer signed in on that PlayerIndex, or null when there is none.
        /// </summary>
        public SignedInGamer this[PlayerIndex a_ePlayerIndex]
        {
            get
            {
                foreach (SignedInGamer gamer in Gamers)
                {
                    if (gamer.PlayerIndex == a_ePlayerIndex)
                    {
                        return gamer;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Signs a new profile in on the lowest free PlayerIndex, named "Player" + its number
        /// ("Player2" on PlayerIndex.Two). Returns it, or null when all four are taken.
        /// </summary>
        internal SignedInGamer SignInNextFreeIndex()
        {
            for (int i = 0; i < MAX_LOCAL_GAMERS; ++i)
            {
                PlayerIndex ePlayerIndex = (PlayerIndex)i;
                if (this[ePlayerIndex] == null)
                {
                    SignedInGamer gamer = new SignedInGamer("Player" + (i + 1), ePlayerIndex);

                    // Kept in PlayerIndex order.
                    int iPosition = 0;
                    while (iPosition < Gamers.Count && Gamers[iPosition].PlayerIndex < ePlayerIndex)
                    {
                        ++iPosition;
                    }
                    Gamers.Insert(iPosition, gamer);
                    return gamer;
                }
            }
            return null;
        }
    }
}
