namespace SyvoRio.Models.Data
{
    /// <summary>
    /// The link half of an MfPersonneLien pair.
    /// </summary>
    public class MfPersonneLienRow : Row
    {
    }
}
