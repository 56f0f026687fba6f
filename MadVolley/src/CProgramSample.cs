using Microsoft.Xna.Framework;

namespace MadVolley
{
    /// <summary>
    /// Entry point. The using block disposes the game singleton when Run returns.
    /// </summary>
    static class CProgramSample
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (CGame _oGame = CGame.GetInstance())
            {
                _oGame.Run();
            }
        }
    }
}
