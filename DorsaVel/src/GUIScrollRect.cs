/*
 * A ScrollRect subclass that adds no behaviour of its own.
 */
using UnityEngine.UI;
using UnityEngine;

namespace DorsaVel
{
    public class GUIScrollRect : ScrollRect
    {
    }
}
