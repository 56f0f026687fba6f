/*
 * A static access point that hands out the engine's shared singletons (game manager, scene tree,
 * and the camera, collision, input and audio services) and a single CPrimitiveBatch. The batch is
 * the one object created here: GetPrimitiveBatch returns null until CreatePrimitveBatch has run
 * with a graphics device.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Core;
using SoulEngine.Graphic;
using SoulEngine.Services;

namespace SoulEngine.Game 
{
    // MAKE SURE all the services are initialized in the overriden Initialize of the game (CGameApp) 
    public static class CYellowPages
    {
        // Easy singleton and settings initializations
        public static CGameManager GetGameManager()
        {
            return CGameManager.GetInstance();
        }

        public static CSceneTree GetSceneTree()
        {
	        return CSceneTree.GetInstance();
        }

        public static CServiceCamera GetServiceCamera()
        {
            return CServiceCamera.GetInstance();
        }

        public static CServiceCollision GetServiceCollision()
        {
            return CServiceCollision.GetInstance();
        }

        public static CServiceInput GetServiceInput()
        {
            return CServiceInput.GetInstance();
        }

        public static CServiceAudio GetServiceAudio()
        {
            return CServiceAudio.GetInstance();
        }


        static CPrimitiveBatch            m_PrimitiveBatch = null;

        public static CPrimitiveBatch GetPrimitiveBatch()
        {
            return m_PrimitiveBatch;
        }

        public static void CreatePrimitveBatch(GraphicsDevice a_GraphicDevice)
        {
            // A second creation throws InvalidOperationException, so the batch stays bound to the
            // first device passed in.
            if (m_PrimitiveBatch != null)
            {
                throw new InvalidOperationException("Primitive Batch Is Allready Created.");
            }

            m_PrimitiveBatch = new CPrimitiveBatch(a_GraphicDevice);
        }
    };
}
