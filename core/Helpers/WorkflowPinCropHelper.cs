namespace LannoDor.Core.Helpers
{
    public static class WorkflowPinCropHelper
    {
        /// <summary>
        /// The part of the page image, at most a frame in size, centred on the pin as far as the
        /// image allows. The pin is given in document units of a document of the given size.
        /// </summary>
        public static WorkflowPinCrop CalculateCropRect(double pinX, double pinY, double pinDocumentWidth, double pinDocumentHeight,
            int imagePixelWidth, int imagePixelHeight, int frameWidth, int frameHeight)
        {
            if (pinDocumentWidth <= 0 || pinDocumentHeight <= 0 || imagePixelWidth <= 0 || imagePixelHeight <= 0
                || pinX < 0 || pinY < 0 || pinX > pinDocumentWidth || pinY > pinDocumentHeight)
            {
                return default;
            }

            var imageX = pinX * imagePixelWidth / pinDocumentWidth;
            var imageY = pinY * imagePixelHeight / pinDocumentHeight;
            double width = Math.Min(frameWidth, imagePixelWidth);
            double height = Math.Min(frameHeight, imagePixelHeight);
            var x = Math.Clamp(imageX - width / 2, 0, imagePixelWidth - width);
            var y = Math.Clamp(imageY - height / 2, 0, imagePixelHeight - height);
            return new WorkflowPinCrop(x, y, width, height, imageX - x, imageY - y);
        }
    }
}
