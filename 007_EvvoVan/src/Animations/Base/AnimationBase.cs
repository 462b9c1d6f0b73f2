namespace EvvoVan.Animations.Base
{
    /// <summary>
    /// An animation over Target: Begin runs it and Reset puts the element back. Derived
    /// animations say what each does.
    /// </summary>
    public abstract class AnimationBase : BindableObject
    {
        public static readonly BindableProperty TargetProperty =
            BindableProperty.Create(nameof(Target), typeof(VisualElement), typeof(AnimationBase));

        public VisualElement Target
        {
            get => (VisualElement)GetValue(TargetProperty);
            set => SetValue(TargetProperty, value);
        }

        protected abstract Task BeginAnimation();

        protected abstract Task ResetAnimation();

        public Task Begin()
        {
            return BeginAnimation();
        }

        public Task Reset()
        {
            return ResetAnimation();
        }
    }
}
