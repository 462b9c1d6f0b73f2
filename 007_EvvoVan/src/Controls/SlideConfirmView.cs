namespace EvvoVan.Controls
{
    /// <summary>
    /// A "slide to confirm" bar: the user drags it to the end to confirm and SlideCompleted is
    /// raised. A tap (IButton.Clicked) completes the slide. Once completed it stays at the end
    /// until ResetBar brings it back to the start.
    /// </summary>
    public class SlideConfirmView : ContentView, IButton
    {
        private bool completado;

        public event EventHandler SlideCompleted;

        public Task ResetBar()
        {
            completado = false;
            return Task.CompletedTask;
        }

        void IButton.Clicked()
        {
            if (IsEnabled && !completado)
            {
                completado = true;
                SlideCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        void IButton.Pressed()
        {
        }

        void IButton.Released()
        {
        }

        Color IButtonStroke.StrokeColor => null;

        double IButtonStroke.StrokeThickness => 0;

        int IButtonStroke.CornerRadius => -1;
    }
}
