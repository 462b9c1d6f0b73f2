namespace DevExpress.Maui.Core {
    /// <summary>
    /// The colour roles of a theme's scheme; each maps to one tone of one palette.
    /// </summary>
    public enum ThemeColor {
        Primary, OnPrimary, PrimaryContainer, OnPrimaryContainer,
        PrimaryFixed, OnPrimaryFixed, PrimaryFixedDim, OnPrimaryFixedVariant,
        Secondary, OnSecondary, SecondaryContainer, OnSecondaryContainer,
        SecondaryFixed, OnSecondaryFixed, SecondaryFixedDim, OnSecondaryFixedVariant,
        Tertiary, OnTertiary, TertiaryContainer, OnTertiaryContainer,
        TertiaryFixed, OnTertiaryFixed, TertiaryFixedDim, OnTertiaryFixedVariant,
        Error, OnError, ErrorContainer, OnErrorContainer,
        Outline, OutlineVariant,
        Background, OnBackground,
        Surface, OnSurface, SurfaceVariant, OnSurfaceVariant,
        InverseSurface, InverseOnSurface, InversePrimary,
        Shadow, Scrim, SurfaceTint,
        SurfaceContainerHighest, SurfaceContainerHigh, SurfaceContainer, SurfaceContainerLow, SurfaceContainerLowest,
        SurfaceBright, SurfaceDim
    }

    /// <summary>
    /// Each value is the seed colour packed as 0xRRGGBB.
    /// </summary>
    public enum ThemeSeedColor {
        Purple = 0x6750A4
    }
}
