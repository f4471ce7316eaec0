namespace RaldeTro
{
    /// <summary>
    /// A toast; each platform registers its implementation with DependencyService.
    /// </summary>
    public interface IMessage
    {
        void LongAlert(string message);
    }
}
