/*
 * Base for appearance objects that serve one owner at a time: Attach stores the owner, mirrors it
 * as the element Parent and notifies it. Property callbacks route through the static RaiseChanged
 * helper, which ignores the old and new values, to the owner's OnAppearanceChanged(false). Detach
 * clears the link.
 */
namespace DevExpress.Maui.Core {
    using System;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;
    using DevExpress.Maui.Core.Internal;

    public abstract class AppearanceBase : Element, IAppearanceElement {
        protected static void RaiseChanged<T, TProperty>(T b, TProperty ov, TProperty nv) where T : AppearanceBase {
            b.RaiseChanged();
        }

        IAppearanceOwner owner;
        protected IAppearanceOwner Owner {
            get { return owner; }
            set {
                owner = value;
                // If the owner is not an Element, Parent becomes null.
                Parent = owner as Element;
            }
        }

        readonly object mergedStyle;
        protected AppearanceBase() {
            mergedStyle = MauiReflection.MergedStyle.Create(GetType(), this);
        }


        void RaiseChanged() {
            Owner?.OnAppearanceChanged(false);
        }

        void IAppearanceElement.Attach(IAppearanceOwner owner) {
            // A second Attach without a Detach first throws, so an instance cannot be shared
            // between owners.
            if(Owner != null)
                throw new InvalidOperationException("Don't use styles!");
            Owner = owner;
            RaiseChanged();
        }
        void IAppearanceElement.Detach() {
            Owner = null;
        }
        internal bool TestIsAttached => owner != null;
        
    }
}
