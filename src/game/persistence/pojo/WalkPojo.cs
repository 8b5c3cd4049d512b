/*
 * Abstract common base for the walk pojos. It adds no entries, and CreatePojo has no branch for
 * it.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public abstract class WalkPojo : Pojo
    {
    }
}
