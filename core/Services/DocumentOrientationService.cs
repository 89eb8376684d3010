namespace LannoDor.Core.Services
{
    /// <summary>
    /// The rotation, in degrees, of the page open in the viewer.
    /// </summary>
    public class DocumentOrientationService
    {
        public int CurrentRotation { get; set; }

        public double GetCurrentDocumentRotation() => CurrentRotation;
    }
}
