namespace RaldeTro
{
    /// <summary>
    /// Closes the app; each platform registers its implementation with DependencyService.
    /// </summary>
    public interface ICloseApplication
    {
        void Close();
    }
}
