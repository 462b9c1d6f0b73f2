/*
 * Lets a behavior take part in data binding by mirroring the binding context of the element it is
 * attached to. Attaching stores the element and copies its current context. A handler on the
 * element's context-changed event then copies it again on each change until detaching removes the
 * handler.
 */
using System;
using Microsoft.Maui.Controls;

namespace EvvoVan.Behaviors.Base
{
    public class BindableBehavior<T>: Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T visualElement)
        {
            base.OnAttachedTo(visualElement);
            AssociatedObject = visualElement;

            // Skipped when null, so an element with no context yet does not overwrite a context
            // set on the behavior itself.
            if (visualElement.BindingContext != null)
                BindingContext = visualElement.BindingContext;

            visualElement.BindingContextChanged += OnBindingContextChanged;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnDetachingFrom(T view)
        {
            view.BindingContextChanged -= OnBindingContextChanged;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Reads AssociatedObject, so this relies on OnAttachedTo having run first.
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
