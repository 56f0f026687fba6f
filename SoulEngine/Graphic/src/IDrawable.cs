/*
 * Contract for objects the graphic manager draws: the priority chooses which Render pass includes
 * the object. EMoveType lists movement modes.
 */
namespace SoulEngine.Graphic
{
    /// <summary>
    /// object that can be draw.
    /// </summary>
    public interface IDrawable
    {
        void Draw();

        EGraphicPriority GetPriority();

        void SetPriority(EGraphicPriority a_ePriority);
    }

    public enum EMoveType
    {
        Single = 0,
        Back_Forth = 1,
        Loop = 2,
        Loop_Back_Forth =3,
        MT_SINUS = 4
    }


}
