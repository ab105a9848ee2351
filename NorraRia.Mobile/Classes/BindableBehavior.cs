/*
 * Makes a behavior share the binding context of the element it is attached to, so bindings set on
 * the behavior resolve against that element's data; the context is copied on attach and again on
 * every later context change.
 */
using Xamarin.Forms;

namespace NorraRia.Mobile.Classes
{
    public class BindableBehavior<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T visualElement)
        {
            base.OnAttachedTo(visualElement);
            AssociatedObject = visualElement;

            // A null context is skipped on attach; the change handler picks up the context once
            // the element receives one.
            if (visualElement.BindingContext != null)
            {
                BindingContext = visualElement.BindingContext;
            }

            visualElement.BindingContextChanged += OnBindingContextChanged;
        }

        void OnBindingContextChanged(object sender, System.EventArgs e)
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
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
