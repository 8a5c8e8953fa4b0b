/*
 * Behavior base that stores the element it is attached to and mirrors that element's
 * BindingContext onto the behavior, so bindings set on the behavior see the element's data.
 */
using Xamarin.Forms;

namespace BririTro.Behaviours
{
	public class BindableBehavior<T> : Behavior<T> where T : BindableObject
	{
		public T AssociatedObject { get; private set; }
		
		protected override void OnAttachedTo(T visualElement)
		{
			base.OnAttachedTo(visualElement);
			AssociatedObject = visualElement;
			if (visualElement.BindingContext != null)
				BindingContext = visualElement.BindingContext;

			// Each later context change on the element is copied over again through
			// OnBindingContextChanged.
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
