using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core.Internal {
    /// <summary>
    /// Position is relative to the view that raised the event.
    /// </summary>
    public class DXTapEventArgs : EventArgs {
        public Point Position { get; }
    }

    /// <summary>
    /// Translation is the distance moved since the gesture started; Position is the current point
    /// relative to the view.
    /// </summary>
    public class DXPanEventArgs : EventArgs {
        public GestureStatus StatusType { get; }
        public Point Translation { get; }
        public Point Position { get; }
    }
}
