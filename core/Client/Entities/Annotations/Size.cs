/*
 * A float width and height, with a shared zero-sized instance.
 */
namespace LannoDor.Client.Entities.Annotations
{
    public class Size
    {
        public static readonly Size Empty = new(0, 0);

        public Size()
        {
        }

        public Size(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; set; }
        public float Height { get; set; }

        /// <summary>
        /// Empty only when both sides are zero or less, so 0 × 5 is not empty.
        /// </summary>
        public bool IsEmpty => Width <= 0 && Height <= 0;
    }
}
