/*
 * Gets and sets an object's placement either as one whole matrix or as separate position,
 * direction and orientation values.
 */
using Microsoft.Xna.Framework;

namespace SoulEngine.Core
{
    public interface IObjectSituated
    {
        Matrix GetMatrix();
        void SetMatrix(Matrix a_Matrix);

        Vector3 GetPosition();
        void SetPosition( Vector3 a_v3Position );

        Vector3 GetDirection();
        void SetDirection(Vector3 a_v3Direction);

        Quaternion GetOrientation();
        void SetOrientation(Quaternion a_Orientation);
    }
}
