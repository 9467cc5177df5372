namespace MPO_Editor.Services.ServiceManager
{
    /// <summary>
    /// Marks a class as a service of the program.
    /// </summary>
    public interface IService
    {
    }
}
