/*
 * Builds a credits roll and scrolls it upward until its last line has passed the top of the
 * screen, then moves to another menu state. Enter loads the textures and stacks every label and
 * image into one container panel, walking a Y cursor downward, and stores in m_fFinalPos how far
 * the roll must travel. Update reads the first player's up and down commands to speed up, slow
 * down or reverse the roll. It then moves every attached object by the same step and fades each
 * one by its height on screen. Exit plays the back sound, unloads the panel and hides the back
 * prompt that Enter showed.
 */
using System.Collections.Generic;
using SoulEngine.Graphic;
using SoulEngine.Core;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoulEngine.Game;
using SoulEngine.Services;
using Microsoft.Xna.Framework.Content;

namespace MadVolley
{
	public class CMenuStateCredits : CMenuState
	{
		/// <summary>
		/// Vertical steps in screen units that Enter subtracts from its Y cursor; fTitleYOffset
		/// also sets where Update's top fade begins, and an image is drawn fImageYSize * 2 tall.
		/// </summary>
		protected const float fTitleYOffset = 0.7f;
		protected const float fUnderTitleOffset = 0.2f;
		protected const float fNormalTextOffset = 0.2f;
		protected const float fSmallTextOffset = 0.12f;
		protected const float fImageYSize = 0.3f;

		/// <summary>
		/// fYSpeed is the resting scroll speed in units per second, and four times it is the limit
		/// in either direction; fAcceleration is how much the speed changes per second, under input
		/// or while easing back.
		/// </summary>
		protected const float fYSpeed = 0.3f;
		protected const float fAcceleration = 1.0f;

		protected CUIPanel m_PanelCredits;

		private bool m_bPlayBackSound = false;
		/// <summary>
		/// m_fCurrentPos adds up each frame's scroll step, so it equals how far every object has
		/// moved from where Enter placed it; it is kept at zero or above.
		/// </summary>
		protected float m_fFinalPos;
        protected float m_fCurrentPos;
        /// <summary>
        /// Signed speed: positive moves the roll upward, negative back down.
        /// </summary>
        protected float m_fCurrentSpeed;

		/// <summary>
		/// Adds the label to m_PanelCredits, so it may only be called after Enter has created that
		/// panel; headings use font 3 and a 0.24 height.
		/// </summary>
		protected CUILabel CreateTitleLabel( string a_strName, float a_fYPos)
		{
			CUILabel pLabel = new CUILabel();
			pLabel.SetColor(Color.White);
			pLabel.SetPosition( new Vector2(0.0f, a_fYPos) );
			pLabel.SetSize( new Vector2(0.2f, 0.24f) );
			pLabel.SetFontIndex(3);
			pLabel.SetVisible(true);
			pLabel.SetText(a_strName);
			m_PanelCredits.AddObject(pLabel);
			return pLabel;
		}

		protected CUILabel CreateNormalLabel( string a_strName, float a_fYPos)
		{
			CUILabel pLabel = new CUILabel();
			pLabel.SetColor(Color.White);
			pLabel.SetPosition( new Vector2(0.0f, a_fYPos) );
			pLabel.SetSize( new Vector2(0.2f, 0.2f) );
			pLabel.SetFontIndex(0);
			pLabel.SetVisible(true);
			pLabel.SetText(a_strName);
			m_PanelCredits.AddObject(pLabel);
			return pLabel;
		}

		/// <summary>
		/// The height equals fSmallTextOffset (0.12), the same step Enter takes between a name and
		/// its caption.
		/// </summary>
		protected CUILabel CreateSmallLabel( string a_strName, float a_fYPos)
		{
			CUILabel pLabel = new CUILabel();
			pLabel.SetColor(Color.White);
			pLabel.SetPosition( new Vector2(0.0f, a_fYPos) );
			pLabel.SetSize( new Vector2(0.2f, fSmallTextOffset) );
			pLabel.SetFontIndex(0);
			pLabel.SetVisible(true);
			pLabel.SetText(a_strName);
			m_PanelCredits.AddObject(pLabel);
			return pLabel;
		}

		/// <summary>
		/// Width is 0.6 divided by the screen ratio and height is 0.6; layer depth 0.5 sets its
		/// draw order within the panel.
		/// </summary>
		protected CUIPanel CreateImage( Texture2D a_Texture, float a_fYPos)
		{
			CUIPanel pPanel = new CUIPanel(a_Texture);
			pPanel.SetPosition( new Vector2(0.0f, a_fYPos) );
			pPanel.SetSize( new Vector2(0.6f / CGame.GetScreenRatio(), fImageYSize * 2.0f));
			pPanel.SetVisible(true);
			pPanel.Get2DObject().GetRenderable().SetLayerDepth(0.5f);
			m_PanelCredits.AddObject(pPanel);
			return pPanel;
		}

		public override void Enter()
		{
			base.Enter();

			ContentManager pContentManager = CGraphicManager.GetInstance().GetContentManager();

            Texture2D pTextureHarry = pContentManager.Load<Texture2D>("Sprites/Menu/Credits/harry");
            Texture2D pTextureCloudy = pContentManager.Load<Texture2D>("Sprites/Menu/Credits/cloudy");
            Texture2D pTextureGreen = pContentManager.Load<Texture2D>("Sprites/Menu/Credits/glue");
            Texture2D pTexturePirate = pContentManager.Load<Texture2D>("Sprites/Menu/Credits/pirate");
            Texture2D pTextureBat = pContentManager.Load<Texture2D>("Sprites/Menu/Credits/bat");
            Texture2D pTextureSoup = pContentManager.Load<Texture2D>("Sprites/Menu/Start/GameName");

			// A textureless 2 by 2 panel at the origin that serves as the container whose children
			// Update scrolls.
			m_PanelCredits = new CUIPanel((Texture2D)null);
			m_PanelCredits.SetPosition( Vector2.Zero );
			m_PanelCredits.SetSize( new Vector2(2.0f, 2.0f));
			m_PanelCredits.SetVisible(true);

			// Each item is placed at fYLoc, and the cursor then steps down, so later items start
			// further below and scroll into view later.
			float fYLoc = 0.0f;

			// The heading image starts at Y 0, inside the fully opaque band, and its size is
			// overridden after CreateImage.
			CUIPanel pTitle = CreateImage(pTextureSoup, fYLoc);
			pTitle.SetSize(new Vector2(1.171875f, 0.60555553f));
			fYLoc -= 1.4f;

			//
			// PROGRAMMING
			//
			CreateTitleLabel("PROGRAMMING", fYLoc);
			// Every section follows one pattern: a heading, then fUnderTitleOffset below it and
			// between names, then fTitleYOffset before the next heading.
			fYLoc -= fUnderTitleOffset;

			CreateNormalLabel("Alex Renard", fYLoc);
			fYLoc -= fUnderTitleOffset;

			CreateNormalLabel("Sam Girard", fYLoc);
			fYLoc -= fTitleYOffset;

			//
			// GRAPHICS
			//
			CreateTitleLabel("GRAPHICS", fYLoc);
			fYLoc -= fUnderTitleOffset;

			CreateNormalLabel("Jordan Faure", fYLoc);
			fYLoc -= fUnderTitleOffset;

			CreateNormalLabel("Alex Renard", fYLoc);
			fYLoc -= fTitleYOffset;

			//
			// MUSIC & SOUNDS
			//
			CreateTitleLabel("MUSIC & SOUNDS", fYLoc);
			fYLoc -= fUnderTitleOffset;

			CreateNormalLabel("Robin Lambert", fYLoc);
			fYLoc -= fTitleYOffset;

			//
			// SPECIAL THANKS
			//
			CreateTitleLabel("SPECIAL THANKS", fYLoc);
			fYLoc -= fUnderTitleOffset;
			CreateNormalLabel("Hugo", fYLoc);
			fYLoc -= fUnderTitleOffset;

			CreateNormalLabel("Louis", fYLoc);
			fYLoc -= fTitleYOffset;

			//
			// NOT FORGETIING
			//
			CreateTitleLabel("NOT FORGETTING...", fYLoc);
			fYLoc -= fUnderTitleOffset;
			CreateNormalLabel("Bastien", fYLoc);
			fYLoc -= fUnderTitleOffset;

			CreateNormalLabel("Yann", fYLoc);
			fYLoc -= fUnderTitleOffset;

			CreateNormalLabel("Theo", fYLoc);
			fYLoc -= fUnderTitleOffset;

			CreateNormalLabel("Julien", fYLoc);
			fYLoc -= fUnderTitleOffset;

			CreateNormalLabel("Max", fYLoc);
			fYLoc -= fUnderTitleOffset;

			CreateNormalLabel("and all our friends from the studio", fYLoc);
			// 
			// POWAS THAT DIDN'T MAKE IT
			//
			fYLoc -= fTitleYOffset + 0.21f;
			// The cursor was lowered by fTitleYOffset plus 0.21 just above, which gives this
			// section a wider gap.
			CreateTitleLabel("Powas that didn't make it", fYLoc);
			fYLoc -= fUnderTitleOffset;

			CreateNormalLabel("Harry Powa", fYLoc);
			fYLoc -= fSmallTextOffset;

			CreateSmallLabel("(Vanished but never reappeared, got replaced by the Spy)", fYLoc);
			// Each entry is a name, a caption 0.12 below it and an image 0.5 below the caption;
			// the step after the image is 0.5 for the first entry and 0.7 for the next three.
			fYLoc -= fNormalTextOffset + fImageYSize;
			CreateImage(pTextureHarry, fYLoc);
			fYLoc -= fNormalTextOffset + fImageYSize;

			CreateNormalLabel("Cloudy", fYLoc);
			fYLoc -= fSmallTextOffset;

			CreateSmallLabel("(Got carried away after a tempest, replaced by Windy)", fYLoc);
			fYLoc -= fNormalTextOffset + fImageYSize;
			CreateImage(pTextureCloudy, fYLoc);
			fYLoc -= fImageYSize + 2.0f * fNormalTextOffset;

			CreateNormalLabel("Jelly Green", fYLoc);
			fYLoc -= fSmallTextOffset;

			CreateSmallLabel("(His teammate landed on him, flattening him dead, replaced by the Glue)", fYLoc);
			fYLoc -= fNormalTextOffset + fImageYSize;
			CreateImage(pTextureGreen, fYLoc);
			fYLoc -= fImageYSize + 2.0f * fNormalTextOffset;

			CreateNormalLabel("Pirate", fYLoc);
			fYLoc -= fSmallTextOffset;

			CreateSmallLabel("(His ship hurt an iceberg while he was going to the snowy field, replaced by Jumpy)", fYLoc);
			fYLoc -= fNormalTextOffset + fImageYSize;
			CreateImage(pTexturePirate, fYLoc);
			fYLoc -= fImageYSize + 2.0f * fNormalTextOffset;

			CreateNormalLabel("Mr Bat", fYLoc);
			fYLoc -= fSmallTextOffset;

			CreateSmallLabel("(Burn alive after his mustache went in flame during a smash, replaced by his son BatMan)", fYLoc);
			fYLoc -= fNormalTextOffset + fImageYSize;
			CreateImage(pTextureBat, fYLoc);
			fYLoc -= fTitleYOffset + 0.21f;

			CreateNormalLabel("THE END...", fYLoc);

			// The roll must travel far enough to lift the last line from fYLoc to Y 1.3, past the
			// 1.0 limit where objects are fully transparent; with this layout fYLoc ends near
			// -14.52, so m_fFinalPos is about 15.82, roughly 53 s at resting speed.
			m_fFinalPos = -fYLoc + 1.3f;
            m_fCurrentPos = 0.0f;
            m_fCurrentSpeed = fYSpeed;

			CGame.m_GraphicManager.SetColorClear(Color.Black);

			CMenuStateMachine.DisplayBack();
 
		    CProfileManager.UpdatePresenceMode(PresenceMode.WatchingCredits);

			m_bPlayBackSound = true;
		}

		public override CState Update(CTimeManager Time)
		{
            CInputManager InputManager = CGame.m_InputManager;
            // Only the first player's profile steers the roll; both commands are cast to OR
            // commands so that their two parts can be read separately.
            CCommandOR lUpCommand = (CCommandOR)InputManager.GetCommand(ECommandVolley.UP, CProfileManager.GetPlayerIndex(0));
            CCommandOR lDownCommand = (CCommandOR)InputManager.GetCommand(ECommandVolley.DOWN, CProfileManager.GetPlayerIndex(0));
            float fSpeedModifier = 0.0f;
            {
                // Any non-zero value from the second part counts as full strength, while the first
                // part's value is used as it is; up is read only when down gives zero, so down
                // wins when both are held.
                if (((CCommandPressed)lDownCommand.GetCommandSecond()).GetInput().GetValue() != 0.0f)
                {
                    fSpeedModifier = 1.0f;
                }
                else
                {
                    CInput pInput = ((CCommandPressed)lDownCommand.GetCommandFirst()).GetInput();
                    fSpeedModifier = pInput.GetValue();
                }
            }
            if (fSpeedModifier == 0.0f)
            {
                if (((CCommandPressed)lUpCommand.GetCommandSecond()).GetInput().GetValue() != 0.0f)
                {
                    fSpeedModifier = -1.0f;
                }
                else
                {
                    CInput pInput = ((CCommandPressed)lUpCommand.GetCommandFirst()).GetInput();
                    fSpeedModifier = -pInput.GetValue();
                }
            }

            // With input the speed changes by the modifier per second and is clamped to ±1.2;
            // holding down fully for 0.5 s from rest takes it from 0.3 to 0.8.
            if (fSpeedModifier != 0.0f)
            {
                m_fCurrentSpeed += fAcceleration * fSpeedModifier * Time.m_fDeltaTime;
                if (m_fCurrentSpeed > fYSpeed * 4.0f)
                {
                    m_fCurrentSpeed = fYSpeed * 4.0f;
                }
                else if (m_fCurrentSpeed < -fYSpeed * 4.0f)
                {
                    m_fCurrentSpeed = -fYSpeed * 4.0f;
                }
            }
            else
            {
                // Without input the speed eases toward fYSpeed from either side and is clamped so
                // that it stops exactly there; from -1.2 it takes 1.5 s to return to 0.3.
                if (m_fCurrentSpeed > fYSpeed)
                {
                    m_fCurrentSpeed -= fAcceleration * Time.m_fDeltaTime;
                    if (m_fCurrentSpeed < fYSpeed)
                    {
                        m_fCurrentSpeed = fYSpeed;
                    }
                }
                else
                {
                    m_fCurrentSpeed += fAcceleration * Time.m_fDeltaTime;
                    if (m_fCurrentSpeed > fYSpeed)
                    {
                        m_fCurrentSpeed = fYSpeed;
                    }
                }
            }

            {
                float fYSpeedToAdd = m_fCurrentSpeed * Time.m_fDeltaTime;
            
                m_fCurrentPos += fYSpeedToAdd;
                // A step back past the start is cut off: the step is shortened by the overshoot,
                // so objects land exactly where Enter placed them, and the speed is zeroed so the
                // roll restarts from rest. For example, at position 0.05 a step of -0.1 gives
                // -0.05, the step becomes -0.05 and the position becomes 0.
                if (m_fCurrentPos < 0.0f)
                {
                    fYSpeedToAdd -= m_fCurrentPos;
                    m_fCurrentPos = 0.0f;
                    m_fCurrentSpeed = 0.0f;
                }

                List<CUIObject> pObjects = m_PanelCredits.GetUIObjectsAttached();
                foreach(CUIObject pObject in pObjects)
                {
                    Vector2 vOffset = pObject.GetPosition();
                    vOffset.Y += fYSpeedToAdd;
                    pObject.SetPosition(vOffset);

                    // Alpha is 0 at or above Y 1.0 and at or below -0.8, ramps up from -0.8 to
                    // -0.5 and down from 0.7 to 1.0, and is opaque in between; at Y -0.65 it is
                    // 127.5, which the byte cast makes 127.
                    float alpha = 255.0f;
                    if (vOffset.Y >= 1.0f || vOffset.Y <= -0.8f)
                    {
                        alpha = 0.0f;

                    }
                    else if (vOffset.Y < -fTitleYOffset + 0.2f)
                    {
                        alpha = 255.0f * (vOffset.Y + 0.8f) / 0.3f;
                    }
                    else if (vOffset.Y > fTitleYOffset)
                    {
                        alpha = 255.0f - 255.0f * (vOffset.Y - fTitleYOffset) / 0.3f;
                    }
                    // The colour is rebuilt from white every frame, so only alpha varies and any
                    // earlier tint is replaced.
                    Color vColor = Color.White;
                    vColor.A = (byte)alpha;
                    pObject.SetColor(vColor);
                }

                // The check comes after the move so the last frame's fades are applied; returning
                // here skips this frame's panel update and base update.
                if (m_fCurrentPos > m_fFinalPos)
                {
                    m_bPlayBackSound = false;
                    return CMenuStateMachine.m_aStates[1];
                }
            }

            m_PanelCredits.Update(Time.m_fRealDeltaTime);

			return base.Update(Time);
		}

		public override void Exit()
		{
			// The back sound plays on every exit; only the container panel is unloaded directly,
			// and HideBack pairs with DisplayBack in Enter.
			base.Exit();
			CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_BACK);
			m_PanelCredits.Unload();
			CMenuStateMachine.HideBack();
		}
	}
}
