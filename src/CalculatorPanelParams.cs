/*
 * Carries the number the keypad panel starts with.
 */
using UnityEngine;

namespace FrameWatch
{
    public class CalculatorPanelParams : PanelParams
    {
        public int Number { get; set; }
    }
}
