/*
 * Enumerations for the collection view's settings; FullSwipeMode is a bit-flag set.
 */
using System;

namespace DevExpress.Maui.CollectionView {
    public enum LayoutOrientation {
        Vertical,
        Horizontal
    }

    /// <summary>
    /// Start and End use separate bits, so Both equals 3 and matches either edge.
    /// </summary>
    [Flags]
    public enum FullSwipeMode {
        None = 0,
        Start = 1 << 0,
        End = 1 << 1,
        Both = Start | End
    }

    public enum CollectionViewStringId {
        OutlookIntervals,
        GroupIntervalMonthDisplayFormat,
        GroupIntervalYearDisplayFormat,
        GroupCaptionDisplayFormat
    }

    public enum CollectionViewScrollLocation {
        Start
    }
}
