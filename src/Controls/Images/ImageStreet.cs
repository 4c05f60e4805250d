namespace BingleMaps.Controls.Images
{
	public class ImageStreet : ImageBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ImageStreet"/> class.
		/// </summary>
		public ImageStreet()
		{
			// Picks up the default style declared for ImageStreet rather than the base type.
			DefaultStyleKey = typeof( ImageStreet );
		}
	}
}
