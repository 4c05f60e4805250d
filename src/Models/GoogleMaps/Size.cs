/*
 * Pixel size whose string form, such as 640x480, goes into static map URLs.
 */
namespace BingleMaps.Models.GoogleMaps
{
    public struct Size
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public override string ToString()
        {
            return Width + "x" + Height;
        }
    }
}
