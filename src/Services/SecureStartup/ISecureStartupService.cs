using System;

namespace MPO_Editor.Services.SecureStartup
{
    /// <summary>
    /// Gives the start gates a time that the user cannot wind back.
    /// </summary>
    public interface ISecureStartupService
    {
        DateTime GetUTCDateTime();
    }
}
