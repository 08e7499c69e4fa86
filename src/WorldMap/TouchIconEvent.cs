/*
 * Defines a callback for touched map icons, given the touched object, the icon kind and a numeric
 * id, and returning a bool.
 */
using UnityEngine;

namespace WorldMap
{
    public enum eIconEventType
    {
        TOUCH_FIELDICON,
        TOUCH_AREAICON,
        TOUCH_MOVEICON,
        TOUCH_LOCKICON,
        TOUCH_MAPEVENTICON,
        TOUCH_ROAD_CLOSE,
    }
    
    public delegate bool TouchIconEvent( GameObject touchObject, eIconEventType type, uint id );
}
