/*
 * A list of collisions that adds nothing to List<ICollision>.
 */
using System.Collections.Generic;

namespace SoulEngine.Services
{
    public class CCollisionList : List<ICollision>
    {

    }
}
