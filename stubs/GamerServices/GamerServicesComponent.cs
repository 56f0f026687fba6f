// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.GamerServicesComponent: the game
// component that pumped Xbox LIVE services each frame. Here it only raises
// SignedInGamer.SignedIn, on its first update, for the profile signed in when the game started,
// as XNA did.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game a_Game)
            : base(a_Game)
        {
        }

        public override void Update(GameTime a_GameTime)
        {
            SignedInGamer.AnnounceSignedInGamers();
            base.Update(a_GameTime);
        }
    }
}
