/*
 * Adds no fields; it is saved by type name only, which CreatePojo maps back to a new instance.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class WalkInputPojo : WalkPojo
    {
        
    }
}
