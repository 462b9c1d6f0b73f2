#if ANDROID || IOS

using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Platform;
#if ANDROID
using PlatformView = global::Android.Views.ViewGroup;
#else
using PlatformView = global::UIKit.UIView;
#endif


namespace DevExpress.Maui.Core.Internal {
    readonly struct LayoutAnchor : IEquatable<LayoutAnchor> {
        public static LayoutAnchor Empty { get; } = new LayoutAnchor(-1, 0);

        public int Index { get; }
        public double Offset { get; }

        public LayoutAnchor(int index, double offset) {
            Index = index;
            Offset = offset;
        }

        public override bool Equals(object? obj) {
            if(obj is LayoutAnchor p) return Equals(p);
            return false;
        }
        public bool Equals(LayoutAnchor p) => Index == p.Index && Offset == p.Offset;
        public override int GetHashCode() => (Index, Offset).GetHashCode();
        public static bool operator ==(LayoutAnchor lhs, LayoutAnchor rhs) => lhs.Equals(rhs);
        public static bool operator !=(LayoutAnchor lhs, LayoutAnchor rhs) => !(lhs == rhs);
    }
}
#endif
