namespace WeldezoManagerDll
{
    /// <summary>
    /// Carries the error text to ErrorOccured handlers; WeldezoManager passes the WeldezoManagerError name
    /// as the text.
    /// </summary>
    public class WeldezoManagerErrorEventArgs
    {
        public WeldezoManagerErrorEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }
}
