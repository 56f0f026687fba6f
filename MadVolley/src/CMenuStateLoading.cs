/*
 * Shows a menu background panel over a black clear colour while this state is active. Enter builds
 * and shows the panel, Update advances it each frame and then lets the base state choose the next
 * state, and Exit hides it.
 */
using SoulEngine.Core;
using SoulEngine.Services;
using SoulEngine.Game;
using SoulEngine.Graphic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;

namespace MadVolley
{
    public class CMenuStateLoading : CState
    {
        protected CUIPanel m_Panel;

        public override void Enter()
        {
            base.Enter();

            CGame.m_GraphicManager.SetColorClear(Color.Black);

            Vector2 v2Position = new Vector2(0f, 0f);
            Vector2 v2Size = new Vector2(2f, 2f);
            // A new panel is built on every Enter, so each visit starts fresh; Exit only hides the
            // panel and does not unload it.
            m_Panel = new CUIPanel("Sprites/Menu/menu_background");
            m_Panel.SetPosition(v2Position);
            m_Panel.SetSize(v2Size);
            m_Panel.SetVisible(true);
        }

        public override CState Update(CTimeManager a_Time)
        {
            m_Panel.Update(a_Time.m_fDeltaTime);

            return base.Update(a_Time);
        }

        public override void Exit()
        {
            base.Exit();

            m_Panel.SetVisible(false);
        }
    }
}
