/*
 * Orders MAUI points by comparing both coordinates together.
 */
using System.Collections.Generic;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Editors.Internal {
    class PointComparer : IComparer<global::Microsoft.Maui.Graphics.Point> {
        /// <summary>
        /// Equal points give 0. A point gives 1 only when neither X nor Y is smaller, so (3,4)
        /// against (1,2) gives 1. Every other pair gives -1.
        /// </summary>
        public int Compare(Microsoft.Maui.Graphics.Point p1, Microsoft.Maui.Graphics.Point p2) {
            if(p1.X == p2.X && p1.Y == p2.Y)
                return 0;
            if(p1.X >= p2.X && p1.Y >= p2.Y)
                return 1;
            return -1;
        }
    }
}
