/*
 * Exposes an object's world-space transform as a matrix, along with its world position, direction
 * and orientation, plus separate operations to compute and update that matrix.
 */
using Microsoft.Xna.Framework;

namespace SoulEngine.Core
{
    public interface IObjectRelative
    {
        Matrix GetMatrixWorld();
        void SetMatrixWorld(Matrix a_Matrix);

        Vector3 GetPositionWorld();

        Vector3 GetDirectionWorld();

        Quaternion GetOrientationWorld();

        Matrix ComputeMatrixWorld();

        void UpdateMatrixWorld(Matrix a_Matrix);

        
    }
}
