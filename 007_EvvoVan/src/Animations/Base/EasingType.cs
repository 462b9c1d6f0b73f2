/*
 * Lists easing curve choices (bounce, cubic, linear, sine, spring) with in, out or in-out
 * variants.
 */
namespace EvvoVan.Animations.Base
{
    public enum EasingType
    {
        BounceIn,
        BounceOut,
        CubicIn,
        CubicInOut,
        CubicOut,
        Linear,
        SinIn,
        SinInOut,
        SinOut,
        SpringIn,
        SpringOut,
    }
}
