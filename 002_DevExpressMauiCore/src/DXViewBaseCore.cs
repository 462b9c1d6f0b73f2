using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core {
    /// <summary>
    /// A view that builds what it shows from child views of its own: the visual children are also
    /// logical children (so they get the binding context), and other logical children (such as
    /// appearance objects) take part in the element tree without being shown.
    /// </summary>
    public abstract class DXViewBaseCore : View, IVisualTreeElement {
        readonly List<Element> ownChildren = new List<Element>();

        protected DXViewBaseCore() {
            VisualChildrenCore = new ObservableCollection<VisualElement>();
            VisualChildrenCore.CollectionChanged += OnVisualChildrenCoreChanged;
            LogicalChildrenCore = new ObservableCollection<Element>();
            LogicalChildrenCore.CollectionChanged += OnLogicalChildrenCoreChanged;
        }

        /// <summary>
        /// The views shown, in drawing order.
        /// </summary>
        protected internal ObservableCollection<VisualElement> VisualChildrenCore { get; }
        protected internal ObservableCollection<Element> LogicalChildrenCore { get; }

        /// <summary>
        /// Gestures come from the platform view; plain net10.0 has none, so these are raised only
        /// where a platform handler exists.
        /// </summary>
#pragma warning disable CS0067
        public event EventHandler<DXTapEventArgs> TapPressed;
        public event EventHandler<DXTapEventArgs> TapReleased;
        public event EventHandler<DXPanEventArgs> Pan;
#pragma warning restore CS0067

        /// <summary>
        /// Whether the platform view takes touches itself; views that handle gestures turn it on.
        /// </summary>
        protected internal virtual bool UserInteractionEnabled => false;

        IReadOnlyList<IVisualTreeElement> IVisualTreeElement.GetVisualChildren() {
            return VisualChildrenCore.ToArray();
        }

        void OnVisualChildrenCoreChanged(object sender, NotifyCollectionChangedEventArgs e) {
            UpdateOwnChildren(e);
            InvalidateMeasure();
        }
        void OnLogicalChildrenCoreChanged(object sender, NotifyCollectionChangedEventArgs e) {
            UpdateOwnChildren(e);
        }
        /// <summary>
        /// A Clear reports no removed items, so after a reset every own child that is in neither
        /// collection any more is removed.
        /// </summary>
        void UpdateOwnChildren(NotifyCollectionChangedEventArgs e) {
            if(e.Action == NotifyCollectionChangedAction.Reset) {
                foreach(Element child in ownChildren.Where(x => !VisualChildrenCore.Contains(x) && !LogicalChildrenCore.Contains(x)).ToList())
                    RemoveOwnChild(child);
            }
            if(e.OldItems != null) {
                foreach(Element child in e.OldItems)
                    RemoveOwnChild(child);
            }
            if(e.NewItems != null) {
                foreach(Element child in e.NewItems) {
                    ownChildren.Add(child);
                    AddLogicalChild(child);
                }
            }
        }
        void RemoveOwnChild(Element child) {
            ownChildren.Remove(child);
            RemoveLogicalChild(child);
        }

        /// <summary>
        /// The resolved look of the view: the properties the user set, else the defaults the view
        /// computes from the theme.
        /// </summary>
        public class Appearance {
            public Appearance(DXViewBaseCore owner) {
                Owner = owner;
            }
            protected DXViewBaseCore Owner { get; }

            public Color DefaultBackgroundColor { get; set; }
            public Color BackgroundColor => Owner.BackgroundColor ?? DefaultBackgroundColor;
        }
    }
}
