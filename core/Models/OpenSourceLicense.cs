namespace LannoDor.Core.Models
{
    /// <summary>
    /// An open-source library the app ships with, and its licence.
    /// </summary>
    public class OpenSourceLicense
    {
        public OpenSourceLicense(string name, string license)
        {
            Name = name;
            License = license;
        }

        public string Name { get; }

        public string License { get; }

        public string Url => "https://www.nuget.org/packages/" + Name;
    }
}
