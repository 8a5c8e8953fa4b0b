namespace BririTro.Models
{
    /// <summary>
    /// Marks a server reply that can carry a refusal.
    /// </summary>
    public interface IServerResponseError
    {
    }
}
