namespace ConsentModule.Managers
{
    /// <summary>
    /// The messages the pages show the user; the layout shows the latest.
    /// </summary>
    public class NotificationManager
    {
        public string? Text { get; private set; }
        public string ThemeColor { get; private set; } = "info";
        public event Action? OnChange;

        public void ShowSuccessNotification(string text) => Show(text, "success");

        public void ShowInfoNotification(string text) => Show(text, "info");

        public void Hide() => Show(null, ThemeColor);

        private void Show(string? text, string themeColor)
        {
            Text = text;
            ThemeColor = themeColor;
            OnChange?.Invoke();
        }
    }
}
