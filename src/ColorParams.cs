/*
 * Carries the picker's starting color and the callback told of each change.
 */
using UnityEngine;
using System;

namespace FrameWatch
{
    public class ColorParams : PanelParams
    {
        public Color StartColor { get; set; }
        public Action<Color> ColorChanged { get; set; }
    }
}
