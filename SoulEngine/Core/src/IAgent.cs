/*
 * Splits an agent's per-frame behaviour into perceive, decide and act steps, each given the
 * frame's GameTime.
 */
using Microsoft.Xna.Framework;

namespace SoulEngine.Core
{
    public interface IAgent
    {
        void Perceive(GameTime a_GameTime);

        void Decide(GameTime a_GameTime);

        void Act(GameTime a_GameTime);
    }
}
