/*
 * Lifecycle contract covering start, a per-frame update driven by a CTimeManager, stop, pause and
 * resume.
 */
namespace SoulEngine.Core
{
    public interface IUpdatable
    {
        void Start();
        void Update(CTimeManager a_Time);
        void Stop();
        void Pause();
        void Resume();
    }
}
